/*
 * Renders the reader registration form. After the base module processing it maps the result into a
 * LibraryUserRegisterViewModel and attaches the query error, returnUrl and the portal setting. It
 * also seeds empty profile objects with defaults and loads the 'user-group' categories of the
 * current application as the reader types to pick from. The chosen group travels as one
 * 'Id|Code|Name' string, which LibraryAuthenticationController.Register splits back into its
 * parts.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using GALREVAN.BaseCategory.Business;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Common;
using GALREVAN.Identity.Business;
using GALREVAN.OPACModules.LibraryUserAuth.Models;
using GALREVAN.PortalModules.UserAuth.Models.UserAuthentication;
using GALREVAN.PortalModules.UserAuth.Components;
using GALREVAN.PortalMng.Business.Models;
using Weikio.PluginFramework.Abstractions;

namespace GALREVAN.OPACModules.LibraryUserAuth.Components;

using Framework.MvcModules;
using Framework.MvcModules.StaticInstance;
using BaseContact.Business.ResPartners;
using Identity.DB.Entities;
using Identity.Entities.Enums;
using Identity.Models.UserModels;
using Identity.Models.UserModels.UserInfo;
using Microsoft.Extensions.Primitives;

public class LibraryUserRegisterViewComponent : UserRegisterViewComponent
{
    private readonly IUserService _userService;
    private readonly IBaseCategoryService _baseCategoryService;
    private readonly IResPartnerService _resPartnerService;

    public LibraryUserRegisterViewComponent(
        IBaseCategoryService baseCategoryService, 
        IServiceProvider serviceProvider, 
        IPluginCatalog pluginCatalog, 
        IPortalSettingService portalSettingService, 
        TenantSettings tenantSetting) : base(serviceProvider, pluginCatalog, portalSettingService, tenantSetting)
    {
        _baseCategoryService = baseCategoryService;
    }

    public override async Task<IViewComponentResult> InvokeAsync(string moduleViewModel)
    {
        var errorMessage = HttpContext.Request.Query["error"];
        var returnUrl = HttpContext.Request.Query["returnUrl"];

        //Base
        var viewModel = await Process(moduleViewModel);

        // Fetched without an application id, unlike the login component, which passes
        // GetApplicationId().
        var portalSetting = (WebPortalSetting) await GetPortalSetting();

        //Extend
        var dataViewModel = AutoMapperUtils.AutoMap<ModuleViewModel, LibraryUserRegisterViewModel>(viewModel);
        dataViewModel.ErrorMessage = errorMessage;
        dataViewModel.ReturnUrl = returnUrl;

        // Fresh profile objects give the form non-null models to bind to. UserDetail starts with
        // Gender 1, and the account type is fixed to Reader.
        dataViewModel.UserProfile2 = new UserProfile2();
        dataViewModel.UserProfile = new UserProfile();
        dataViewModel.UserDetail = new UserDetail()
            { Gender = 1 };
        dataViewModel.TypeObj = UserTypeEnum.Reader;
        
        // Get List Group
        var groups = await _baseCategoryService.ListAllAsync(GetApplicationId(), "user-group");
        dataViewModel.ListGroups = groups.ToList();
        // Preselects the first group. With no groups, GroupSelected stays unset and Register
        // rejects the post with the reader-type message, unless a later check also fails.
        if (dataViewModel.ListGroups.Count > 0)
        {
            var first = dataViewModel.ListGroups.First();
            // Example: Id 3f2a…, Code 'ST', Name 'Students' gives '3f2a…|ST|Students'. Register
            // reads parts 0, 1 and 2, so none of the three parts may itself contain '|'.
            dataViewModel.GroupSelected = $"{first.Id}|{first.Code}|{first.Name}";
        }
        dataViewModel.PortalSetting = portalSetting;

        var fallBackViewPath = GetViewPath(viewModel, "LibraryUserRegister", "LibraryUserRegister.cshtml");
        return View(fallBackViewPath, dataViewModel);
    }
}
