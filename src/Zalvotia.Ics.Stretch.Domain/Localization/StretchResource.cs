/*
 * Empty class with no members; only its type is usable.
 */
namespace Zalvotia.Ics.Stretch.Localization;

public class StretchResource;
