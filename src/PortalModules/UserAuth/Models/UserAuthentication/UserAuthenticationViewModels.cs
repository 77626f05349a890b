using GALREVAN.Framework.MvcModules.StaticInstance;
using GALREVAN.Identity.DB.Entities;
using GALREVAN.Identity.Entities.Enums;
using GALREVAN.Identity.Models.UserModels.UserInfo;
using GALREVAN.PortalModules.Base.Business;
using GALREVAN.PortalMng.Business.Models;

namespace GALREVAN.PortalModules.UserAuth.Models.UserAuthentication;

/// <summary>
/// Username differs in case from UserCreateModel.UserName, and AutoMapperUtils.AutoMap matches
/// names case-sensitively.
/// </summary>
public class UserLoginViewModel : ModuleViewModel
{
    public string Username { get; set; }
    public string Password { get; set; }
    public bool RememberMe { get; set; }
    public string ErrorMessage { get; set; }
    public string ReturnUrl { get; set; }
    public WebPortalSetting PortalSetting { get; set; }
    public List<UiUserAuthenticationProviderViewModel> UiUserAuthenticationProviders { get; set; }
}

/// <summary>
/// Fields shared with UserCreateModel keep the same names and types so AutoMapperUtils.AutoMap can
/// copy them. Renaming one stops it being copied.
/// </summary>
public class UserRegisterViewModel : ModuleViewModel
{
    public string UserName { get; set; }
    public string Name { get; set; }
    public string Email { get; set; }
    public string PhoneNumber { get; set; }
    public string Password { get; set; }
    public string PasswordConfirm { get; set; }
    public Guid GroupId { get; set; }
    public string GroupType { get; set; }
    public string GroupName { get; set; }
    public UserTypeEnum TypeObj { get; set; }
    public UserProfile2 UserProfile2 { get; set; }
    public UserProfile UserProfile { get; set; }
    public UserDetail UserDetail { get; set; }
    public string ErrorMessage { get; set; }
    public string ReturnUrl { get; set; }
    public WebPortalSetting PortalSetting { get; set; }
}

public class UserChangePasswordViewModel : ModuleViewModel
{
    /// <summary>
    /// Password is the current one; NewPassword and PasswordConfirm hold the replacement.
    /// </summary>
    public string Password { get; set; }
    public string NewPassword { get; set; }
    public string PasswordConfirm { get; set; }
    public string ErrorMessage { get; set; }
    public string ReturnUrl { get; set; }
}
