/*
 * Adds nothing to CreateUpdateStretchDetailDto; it is the same shape under another name.
 */
namespace Zalvotia.Ics.Stretch.Records.Dtos;

public class CreateStretchDetailDto : CreateUpdateStretchDetailDto;
