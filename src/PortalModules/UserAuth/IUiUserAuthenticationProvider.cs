namespace GALREVAN.PortalModules.UserAuth;

/// <summary>
/// Login components receive every registered implementation as a sequence.
/// </summary>
public interface IUiUserAuthenticationProvider
{
    string ProviderName { get; }
    string ImageUrl { get; }
    string HandleUrl { get; }
    string Title { get; }
    string LogoClass { get; }
}
