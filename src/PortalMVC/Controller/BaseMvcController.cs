using GALREVAN.Framework.Common;

namespace GALREVAN.PortalMVC.Controller;

public abstract class BaseMvcController : Microsoft.AspNetCore.Mvc.Controller
{
    private readonly TenantSettings _tenantSetting;

    protected BaseMvcController(TenantSettings tenantSetting)
    {
        _tenantSetting = tenantSetting;
    }

    /// <summary>
    /// Derived controllers read the tenant from the injected settings, not from the request.
    /// </summary>
    protected Guid GetApplicationId() => _tenantSetting.ApplicationId;
}
