/*
 * Base for the module's services, pointing localization at StretchResource and object mapping at
 * this module's mapper context.
 */
using Zalvotia.Ics.Stretch.Localization;
using Volo.Abp.Application.Services;

namespace Zalvotia.Ics.Stretch;

/* Inherit your application services from this class.
 */
public abstract class StretchAppService : ApplicationService
{
    protected StretchAppService()
    {
        LocalizationResource = typeof(StretchResource);
        ObjectMapperContext = typeof(StretchApplicationModule);
    }
}
