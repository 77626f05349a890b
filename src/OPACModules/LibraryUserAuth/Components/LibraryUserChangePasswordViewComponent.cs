/*
 * Renders the change-password form by running the base module processing, mapping its result into
 * a UserChangePasswordViewModel and adding the error and returnUrl query values. These values come
 * from the redirect that LibraryAuthenticationController.ChangePassword issues after a failed
 * attempt, so the form can show the message and keep the return target.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using GALREVAN.Framework.Common;
using GALREVAN.PortalModules.UserAuth.Models.UserAuthentication;
using GALREVAN.PortalModules.UserAuth.Components;
using Weikio.PluginFramework.Abstractions;

namespace GALREVAN.OPACModules.LibraryUserAuth.Components;

using Framework.MvcModules;
using Framework.MvcModules.StaticInstance;
using Microsoft.Extensions.Primitives;

public class LibraryUserChangePasswordViewComponent : UserChangePasswordViewComponent
{
    public LibraryUserChangePasswordViewComponent(IServiceProvider serviceProvider, IPluginCatalog pluginCatalog, IPortalSettingService portalSettingService, TenantSettings tenantSetting) : base(serviceProvider, pluginCatalog, portalSettingService, tenantSetting)
    {
    }

    public override async Task<IViewComponentResult> InvokeAsync(string moduleViewModel)
    {
        var errorMessage = HttpContext.Request.Query["error"];
        var returnUrl = HttpContext.Request.Query["returnUrl"];
        //Base
        var viewModel = await Process(moduleViewModel);

        //Extend
        var dataViewModel = AutoMapperUtils.AutoMap<ModuleViewModel, UserChangePasswordViewModel>(viewModel);
        // Set after mapping so the mapper cannot overwrite them.
        dataViewModel.ErrorMessage = errorMessage;
        dataViewModel.ReturnUrl = returnUrl;
        var fallBackViewPath = GetViewPath(viewModel, "LibraryUserChangePassword", "LibraryUserChangePassword.cshtml");
        return View(fallBackViewPath, dataViewModel);
    }
}
