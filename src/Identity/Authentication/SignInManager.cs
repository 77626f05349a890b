using System.Security.Claims;
using GALREVAN.Identity.Business;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Identity;

namespace GALREVAN.Identity.Authentication;

public interface ISignInManager
{
    Task SignOutAsync();
    Task<SignInResult> PasswordSignInAsync(Guid appId, string userName, string password);
}

public class SignInManager : ISignInManager
{
    private readonly UserService _userService;
    private readonly IHttpContextAccessor _httpContextAccessor;

    public SignInManager(UserService userService, IHttpContextAccessor httpContextAccessor)
    {
        _userService = userService;
        _httpContextAccessor = httpContextAccessor;
    }

    /// <summary>
    /// Signs out of the default scheme of the current request.
    /// </summary>
    public Task SignOutAsync() => _httpContextAccessor.HttpContext.SignOutAsync();

    /// <summary>
    /// Failed covers unknown, inactive and wrong-password cases alike, so callers cannot tell them
    /// apart.
    /// </summary>
    public async Task<SignInResult> PasswordSignInAsync(Guid appId, string userName, string password)
    {
        var user = _userService.FindActiveUser(appId, userName, password);
        if (user == null)
        {
            return SignInResult.Failed;
        }

        // The cookie principal carries only the user name claim.
        var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, user.UserName) }, CookieAuthenticationDefaults.AuthenticationScheme);
        await _httpContextAccessor.HttpContext.SignInAsync(new ClaimsPrincipal(identity));
        return SignInResult.Success;
    }
}
