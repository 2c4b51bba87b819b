/*
 * Event form of a detail, identical to StretchDetailDto.
 */
using Zalvotia.Ics.Stretch.Records.Dtos;

namespace Zalvotia.Ics.Stretch.Records.Etos;

public class StretchDetailEto : StretchDetailDto;
