/*
 * Handles the form posts for login, reader registration and password change. Each action validates
 * the posted model. Problems are reported by redirecting back to a form URL with an error query
 * value (read by the view components) or by setting TempData["statusLogin"]. On success each
 * action redirects to the home page or a notification page. Login and Register also require a
 * reCAPTCHA v2 token, checked by VerifyRecaptchaAsyncV2 against Google's siteverify endpoint with
 * the secret from configuration key ReCaptchaKeyV2:SecretKey.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Security.Claims;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Http;
using System.Text;
using GALREVAN.Framework.Common;
using GALREVAN.Framework.MvcModules;
using GALREVAN.Identity.Authentication;
using GALREVAN.Identity.Business;
using GALREVAN.Identity.Models.UserModels;
using GALREVAN.PortalModules.UserAuth.Models.UserAuthentication;
using GALREVAN.PortalMVC.Controller;
using GALREVAN.OPACModules.LibraryUserAuth.Models;
using System.Web;
using GALREVAN.PortalMng.Business.Models;
using GALREVAN.Identity.Common;

namespace GALREVAN.PortalModules.UserAuth.Controllers;

public class LibraryAuthenticationController : BaseMvcController
{
    private readonly IIdentityEmail _emailIdentity;
    private readonly ILogger<LibraryAuthenticationController> _logger;
    private readonly IPortalSettingService _portalSettingService;
    private readonly ISignInManager _signInManager;
    private readonly IUserService _userService;
    private readonly IConfiguration _configuration;
    private readonly IHttpClientFactory _httpClientFactory;

    public LibraryAuthenticationController(ISignInManager signInManager,
        IUserService userService,
        IIdentityEmail emailIdentity,
        IPortalSettingService portalSettingService,
        TenantSettings tenantSetting,
        ILogger<LibraryAuthenticationController> logger,
        IConfiguration configuration,
        IHttpClientFactory httpClientFactory)
        : base(tenantSetting)
    {
        _portalSettingService = portalSettingService;
        _signInManager = signInManager;
        _userService = userService;
        _emailIdentity = emailIdentity;
        _logger = logger;
        _configuration = configuration;
        _httpClientFactory = httpClientFactory;
    }

    /// <summary>
    /// Validates, checks reCAPTCHA, then signs in. Each failing check replaces the message, so only
    /// the last one is kept: an empty password overrides a too-short username.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> Login(UserLoginViewModel viewModel, string returnUrl, string gRecaptchaResponse)
    {
        // Get App Id
        var appId = GetApplicationId();
        // Leading '/' and '\' are removed because every redirect below prefixes '~/':
        // '/opac/search' becomes 'opac/search' and then '~/opac/search'. A null returnUrl stays
        // null and yields '~/'.
        returnUrl = returnUrl?.TrimStart('/', '\\');

        try
        {
            // Validate data
            var error = "";
            if (string.IsNullOrEmpty(viewModel.Username))
            {
                error = "Tên tài khoản không được để trống!";
            }
            else
            {
                if (viewModel.Username.Length < 5)
                {
                    error = "Tên tài khoản tối thiểu 5 ký tự!";
                }
            }

            if (string.IsNullOrEmpty(viewModel.Password))
            {
                error = "Mật khẩu không được để trống!";
            }
            else
            {
                // Requires at least six characters, at least one of them not a letter or digit,
                // where an underscore also counts: 'abc12!' passes, 'abcdef1' fails.
                if (!Regex.IsMatch(viewModel.Password, @"^(?=.*[\W_]).{6,}$"))
                {
                    error = "Mật khẩu phải có ít nhất 6 ký tự, bao gồm ít nhất 1 ký tự đặc biệt";
                }
            }

            // The captcha is checked before the validation result is used. A failed captcha
            // therefore wins over any validation error and is reported through TempData, not the
            // query.
            if (!await VerifyRecaptchaAsyncV2(gRecaptchaResponse))
            {
                TempData["statusLogin"] = "recaptcha_failed";
                return Redirect($"~/{returnUrl}");
            }
            if (string.IsNullOrEmpty(error))
            {
                await _signInManager.SignOutAsync();
                var result = await _signInManager.PasswordSignInAsync(appId, viewModel.Username, viewModel.Password);
                if (result.Succeeded)
                {
                    //Ghi nhớ đăng nhập
                    if (viewModel.RememberMe)
                    {
                        //Save username, expires 1 year; the password is not kept
                        HttpContext.Response.Cookies.Append("username", Convert.ToBase64String(Encoding.UTF8.GetBytes(viewModel.Username)), new CookieOptions
                        {
                            Expires = DateTime.Now.AddYears(1),
                            HttpOnly = true,
                            Secure = HttpContext.Request.IsHttps,
                            SameSite = SameSiteMode.Lax
                        });
                        // Removes any cookie named password from the browser, so only the username
                        // is remembered.
                        HttpContext.Response.Cookies.Delete("password");
                    }

                    //Login success
                    TempData["statusLogin"] = "success";
                    // A successful login always goes to the site root, not to returnUrl.
                    return Redirect("~/");
                }
                else
                {
                    // Wrong credentials are reported through TempData only; no error query is
                    // added.
                    TempData["statusLogin"] = "incorrect";
                }
            }
            else
            {
                // Example: returnUrl 'login' with an empty username gives 'login?error=' followed
                // by the URL-encoded message, which the login component shows as ErrorMessage.
                returnUrl += $"?error={HttpUtility.UrlEncode(error)}";
            }

            return Redirect($"~/{returnUrl}");
        }
        catch (Exception ex)
        {
            // Any exception, including one from the captcha call, is logged and turned into a
            // TempData 'error' status on the same redirect.
            _logger.LogError(ex, "");
            TempData["statusLogin"] = "error";
            return Redirect($"~/{returnUrl}");
        }
    }

    /// <summary>
    /// Checks run in order and each failing one replaces the message, so only the last failure is
    /// shown: an empty UserName plus an empty PhoneNumber reports the phone message. Password and
    /// confirmation that are both null, or both empty, count as matching.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> Register(LibraryUserRegisterViewModel viewModel, string returnUrl, string gRecaptchaResponse)
    {
        // Get App Id
        var appId = GetApplicationId();
        // Loaded before the try block because both error paths need RegisterUrl. A failure here
        // escapes the action.
        var portalSetting = (WebPortalSetting)await _portalSettingService.GetPortalSetting(appId);

        try
        {
            // Validate data
            var error = "";
            if (string.IsNullOrEmpty(viewModel.UserName))
            {
                error = "Tên tài khoản không được để trống!";
            }
            if (string.IsNullOrEmpty(viewModel.Name))
            {
                error = "Tài khoản không được để trống!";
            }
            if (string.IsNullOrEmpty(viewModel.Password))
            {
                error = "Mật khẩu không được để trống!";
            }
            if (string.IsNullOrEmpty(viewModel.PasswordConfirm))
            {
                error = "Mật khẩu xác nhận không được để trống!";
            }
            if (viewModel.Password != viewModel.PasswordConfirm)
            {
                error = "Mật khẩu xác nhận không trùng khớp!";
            }
            if (string.IsNullOrEmpty(viewModel.GroupSelected))
            {
                error = "Kiểu bạn đọc không được để trống!";
            }
            if (string.IsNullOrEmpty(viewModel.PhoneNumber))
            {
                error = "Số điện thoại không được để trống!";
            }

            if (string.IsNullOrEmpty(error))
            {
                // GroupSelected has the 'Id|Code|Name' form built by
                // LibraryUserRegisterViewComponent. A first part that is not a Guid, or fewer than
                // three parts, throws and reaches the outer catch.
                if (viewModel.GroupSelected != null)
                {
                    var listGroup = viewModel.GroupSelected.Split("|");
                    viewModel.GroupId = new Guid(listGroup[0]); // Group Id
                    viewModel.GroupType = listGroup[1]; // Group Type
                    viewModel.GroupName = listGroup[2]; // Group Name
                }

                viewModel.TypeObj = Identity.Entities.Enums.UserTypeEnum.Reader;
                // Without a returnUrl, both the captcha-failure redirect and the error redirect
                // carry the login page as the return target.
                if (string.IsNullOrEmpty(returnUrl))
                {
                    returnUrl = Url.Content(portalSetting.LoginPageUrl);
                }

                // Unlike Login, the captcha is checked only after the form passes validation.
                if (!await VerifyRecaptchaAsyncV2(gRecaptchaResponse))
                {
                    TempData["statusLogin"] = "recaptcha_failed";
                    return Redirect($"~/{returnUrl?.TrimStart('/', '\\')}");
                }
                var userCreateModel = AutoMapperUtils.AutoMap<LibraryUserRegisterViewModel, UserCreateModel>(viewModel);
                userCreateModel.IsActive = true;
                try
                {
                    var user = await _userService.CreateAsync(appId, userCreateModel, RequestUserUtils.CreateRequestUser(appId, Guid.Empty));
                    if (user != null)
                    {
                        var notificationViewModel = new UiNotificationViewModel
                        {
                            Title = "Đăng ký thành công!",
                            Content = "(Click vào tiếp tục nếu bạn không muốn đợi lâu)",
                            PrimaryLinkUrl = portalSetting.HomePageUrl,
                            PrimaryLinkText = "Tiếp tục",
                            SecondaryLinkUrl = portalSetting.HomePageUrl,
                            SecondaryLinkText = "Hủy bỏ"
                        };
                        var url = NotificationHelpers.BuildNotificationUrl(portalSetting.NotificationPageUrl,
                            notificationViewModel);
                        return LocalRedirect(url);
                    }

                    // Reached when CreateAsync returns null instead of throwing.
                    error = "Thông tin đăng ký chưa chính xác!";
                }
                catch (Exception e)
                {
                    // Two exception messages from user creation are turned into form errors. Any
                    // other exception is rethrown to the outer catch, which logs it and shows its
                    // message.
                    if (e.Message == "PhoneNumberUsed")
                    {
                        error = "Số điện thoại đã được sử dụng.";
                    }

                    if (e.Message == "EmailUsed")
                    {
                        error = "Email đã được sử dụng.";
                    }

                    if (string.IsNullOrEmpty(error))
                    {
                        throw;
                    }
                }
            }

            // Validation errors and known creation errors go back to the register page with
            // returnUrl and the message in the query, where LibraryUserRegisterViewComponent reads
            // them.
            var path =
                $"{portalSetting.RegisterUrl}?returnUrl={HttpUtility.UrlEncode(returnUrl)}&error={HttpUtility.UrlEncode(error)}";
            return LocalRedirect(path);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "");
            var errorpath = $"{portalSetting.RegisterUrl}?returnUrl={HttpUtility.UrlEncode(returnUrl)}&error={HttpUtility.UrlEncode("Có lỗi xảy ra: " + ex.Message)}";
            return LocalRedirect(errorpath);
        }
    }

    /// <summary>
    /// Validates the three password fields with the same last-failure-wins rule, then changes the
    /// password of the signed-in user named by User.Identity.Name. This action has no try/catch and
    /// no captcha check.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> ChangePassword(UserChangePasswordViewModel viewModel, string returnUrl)
    {
        // Get App Id
        var appId = GetApplicationId();
        var portalSetting = (WebPortalSetting)await _portalSettingService.GetPortalSetting(appId);

        // Validate data
        var error = "";
        if (string.IsNullOrEmpty(viewModel.Password))
        {
            error = "Mật khẩu hiện tại không được để trống!";
        }
        if (string.IsNullOrEmpty(viewModel.NewPassword))
        {
            error = "Mật khẩu mới không được để trống!";
        }
        if (viewModel.NewPassword != viewModel.PasswordConfirm)
        {
            error = "Mật khẩu xác nhận không trùng khớp!";
        }

        if (string.IsNullOrEmpty(error))
        {
            // A false result is treated as a wrong current password. With no identity, the name
            // passed is null.
            if (await _userService.ChangePasswordAsync(appId, User.Identity?.Name, viewModel.Password, viewModel.NewPassword))
            {
                var notificationViewModel = new UiNotificationViewModel
                {
                    Title = "Đổi mật khẩu thành công!",
                    PrimaryLinkUrl = portalSetting.HomePageUrl,
                    PrimaryLinkText = "Tiếp tục"
                };
                return LocalRedirect(NotificationHelpers.BuildNotificationUrl(portalSetting.NotificationPageUrl, notificationViewModel));
            }

            error = "Mật khẩu hiện tại không chính xác!";
        }

        // Every failure returns to the change-password page with returnUrl and error in the query,
        // as read by LibraryUserChangePasswordViewComponent.
        return LocalRedirect($"{portalSetting.ChangePasswordUrl}?returnUrl={HttpUtility.UrlEncode(returnUrl)}&error={HttpUtility.UrlEncode(error)}");
    }

    /// <summary>
    /// Returns false for an empty token without any network call. Otherwise it posts the secret and
    /// the token as query parameters to the siteverify endpoint. The token is accepted only when
    /// the JSON reply deserializes with Success true; score, action and hostname are not checked.
    /// The HTTP status is not tested separately, so an error body is parsed like any other.
    /// </summary>
    private async Task<bool> VerifyRecaptchaAsyncV2(string recaptchaResponse)
    {
        if (string.IsNullOrEmpty(recaptchaResponse))
        {
            return false;
        }
        var secretKey = _configuration["ReCaptchaKeyV2:SecretKey"];
        var verificationUrl = $"https://www.google.com/recaptcha/api/siteverify?secret={secretKey}&response={recaptchaResponse}";
        var httpClient = _httpClientFactory.CreateClient();
        var response = await httpClient.PostAsync(verificationUrl, null);
        var jsonResponse = await response.Content.ReadAsStringAsync();
        var result = JsonConvert.DeserializeObject<RecaptchaResponse>(jsonResponse);

        return result != null && result.Success;
    }

}

/// <summary>
/// Shape of the siteverify JSON reply. Newtonsoft matches 'success' to Success by name, ignoring
/// case, and only Success is read by the controller.
/// </summary>
public class RecaptchaResponse
{
    public bool Success { get; set; }
    public float Score { get; set; }
    public string Action { get; set; }
    public DateTime ChallengeTs { get; set; }
    public string Hostname { get; set; }
    public string[] ErrorCodes { get; set; }
}
