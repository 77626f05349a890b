using GALREVAN.Framework.Common;
using GALREVAN.Framework.MvcModules;
using GALREVAN.Framework.MvcModules.StaticInstance;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Weikio.PluginFramework.Abstractions;

namespace GALREVAN.PortalModules.UserAuth.Components;

/// <summary>
/// Base for the login, register and change-password components. The tenant's app id selects the
/// portal settings.
/// </summary>
public abstract class UserAuthViewComponent : ViewComponent
{
    private readonly IPortalSettingService _portalSettingService;
    private readonly TenantSettings _tenantSetting;

    protected UserAuthViewComponent(IPortalSettingService portalSettingService, TenantSettings tenantSetting)
    {
        _portalSettingService = portalSettingService;
        _tenantSetting = tenantSetting;
    }

    /// <summary>
    /// Receives the module's settings as a JSON string.
    /// </summary>
    public abstract Task<IViewComponentResult> InvokeAsync(string moduleViewModel);

    protected Task<ModuleViewModel> Process(string moduleViewModel)
    {
        // A JSON "null" yields a null model, and malformed JSON throws.
        return Task.FromResult(JsonConvert.DeserializeObject<ModuleViewModel>(moduleViewModel));
    }

    protected Guid GetApplicationId() => _tenantSetting.ApplicationId;

    /// <summary>
    /// Uses the current tenant's app id.
    /// </summary>
    protected Task<object> GetPortalSetting() => GetPortalSetting(GetApplicationId());

    protected Task<object> GetPortalSetting(Guid appId) => _portalSettingService.GetPortalSetting(appId);

    protected static string GetViewPath(ModuleViewModel viewModel, string folderName, string fileName)
    {
        // An empty ViewPath falls back to the shared folder. For example, Login and Default.cshtml
        // give ~/Views/Shared/Components/Login/Default.cshtml.
        return string.IsNullOrEmpty(viewModel.ViewPath) ? $"~/Views/Shared/Components/{folderName}/{fileName}" : viewModel.ViewPath;
    }
}

public abstract class UserLoginViewComponent : UserAuthViewComponent
{
    protected UserLoginViewComponent(IServiceProvider serviceProvider, IPluginCatalog pluginCatalog, IPortalSettingService portalSettingService, TenantSettings tenantSetting, IEnumerable<IUiUserAuthenticationProvider> userAuthenticationProviders) : base(portalSettingService, tenantSetting)
    {
    }
}

public abstract class UserRegisterViewComponent : UserAuthViewComponent
{
    protected UserRegisterViewComponent(IServiceProvider serviceProvider, IPluginCatalog pluginCatalog, IPortalSettingService portalSettingService, TenantSettings tenantSetting) : base(portalSettingService, tenantSetting)
    {
    }
}

public abstract class UserChangePasswordViewComponent : UserAuthViewComponent
{
    protected UserChangePasswordViewComponent(IServiceProvider serviceProvider, IPluginCatalog pluginCatalog, IPortalSettingService portalSettingService, TenantSettings tenantSetting) : base(portalSettingService, tenantSetting)
    {
    }
}
