/*
 * Same fields as CreateStretchTemporaryDetailDto; it adds nothing.
 */
namespace Zalvotia.Ics.Stretch.Records.Dtos;

public class UpdateStretchTemporaryDetailDto : CreateStretchTemporaryDetailDto;
