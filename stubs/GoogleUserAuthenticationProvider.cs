// Stand-in for the Google sign-in provider plug-in: it only lists Google on the login page; Google's service is not rebuilt.
using GALREVAN.PortalModules.UserAuth;

namespace GALREVAN.Stubs;

public class GoogleUserAuthenticationProvider : IUiUserAuthenticationProvider
{
    public string ProviderName => "Google";
    public string ImageUrl => null;
    public string HandleUrl => "#";
    public string Title => "Đăng nhập bằng Google";
    public string LogoClass => "logo-google";
}
