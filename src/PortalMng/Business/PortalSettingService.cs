using GALREVAN.Framework.MvcModules;
using GALREVAN.PortalMng.Business.Models;

namespace GALREVAN.PortalMng.Business;

public class PortalSettingService : IPortalSettingService
{
    private readonly IConfiguration _configuration;

    public PortalSettingService(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    public Task<object> GetPortalSetting(Guid appId)
    {
        // Null when the section is absent; it is boxed as object to fit the interface.
        return Task.FromResult<object>(_configuration.GetSection("WebPortalSetting").Get<WebPortalSetting>());
    }
}
