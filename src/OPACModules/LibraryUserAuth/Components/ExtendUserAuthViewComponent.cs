/*
 * Renders the login form. It runs the base module processing and maps the result into a
 * UserLoginViewModel. It then fills in the error and returnUrl query values, the portal setting, a
 * username remembered in a cookie and the list of external sign-in providers. The username cookie
 * holds the Base64 of the UTF-8 text that LibraryAuthenticationController.Login writes when
 * RememberMe is ticked, so both sides must keep the same encoding.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using GALREVAN.Framework.Common;
using GALREVAN.PortalModules.Base.Business;
using GALREVAN.PortalModules.UserAuth.Models.UserAuthentication;
using GALREVAN.PortalModules.UserAuth.Components;
using GALREVAN.PortalMng.Business.Models;
using Weikio.PluginFramework.Abstractions;

namespace GALREVAN.OPACModules.LibraryUserAuth.Components;

using Framework.MvcModules;
using Framework.MvcModules.StaticInstance;
using System;
using System.Linq;
using Microsoft.Extensions.Primitives;
using GALREVAN.PortalModules.UserAuth;

public class ExtendUserAuthViewComponent : UserLoginViewComponent
{
    /// <summary>
    /// The same provider set that is passed to the base class, kept here to build the provider
    /// buttons of the form.
    /// </summary>
    private readonly IEnumerable<IUiUserAuthenticationProvider> _userAuthenticationProviders;

    public ExtendUserAuthViewComponent(IServiceProvider serviceProvider, IPluginCatalog pluginCatalog, IPortalSettingService portalSettingService, TenantSettings tenantSetting, IEnumerable<IUiUserAuthenticationProvider> userAuthenticationProviders) : base(serviceProvider, pluginCatalog, portalSettingService, tenantSetting, userAuthenticationProviders)
    {
        _userAuthenticationProviders = userAuthenticationProviders;
    }
    public override async Task<IViewComponentResult> InvokeAsync(string moduleViewModel)
    {
        var errorMessage = HttpContext.Request.Query["error"];
        var returnUrl = HttpContext.Request.Query["returnUrl"];

        //Base
        var viewModel = await Process(moduleViewModel);

        var webPortalSetting = (WebPortalSetting)await GetPortalSetting(GetApplicationId());
        //Extend
        var dataViewModel = AutoMapperUtils.AutoMap<ModuleViewModel, UserLoginViewModel>(viewModel);
        var username = HttpContext.Request.Cookies["username"];
        if (!string.IsNullOrEmpty(username))
        {
            // Reverses the encoding used by Login: 'reader01' is stored as 'cmVhZGVyMDE=' and
            // decoded back here. A value that is not valid Base64 makes FromBase64String throw a
            // FormatException. RememberMe is set so the box shows as ticked.
            dataViewModel.Username = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(username));
            dataViewModel.RememberMe = true;
        }

        // These are assigned after mapping so the mapper cannot overwrite them.
        dataViewModel.ErrorMessage = errorMessage;
        dataViewModel.ReturnUrl = returnUrl;
        dataViewModel.PortalSetting = webPortalSetting;
        //Có Tài khoản bên thu 3 (Google,Facebook)
        if (_userAuthenticationProviders!= null && _userAuthenticationProviders.Any())
        {
            // Copies each provider's display fields into a view model. With no providers the list
            // keeps whatever the mapping gave it.
            dataViewModel.UiUserAuthenticationProviders = _userAuthenticationProviders.Select(x => new UiUserAuthenticationProviderViewModel
            {
                ProviderName = x.ProviderName,
                ImageUrl = x.ImageUrl,
                HandleUrl = x.HandleUrl,
                Title = x.Title,
                LogoClass = x.LogoClass,
            }).ToList();
        }

        var fallBackViewPath = GetViewPath(viewModel, "UserLogin", "UserLogin.cshtml");
        return View(fallBackViewPath, dataViewModel);
    }
}
