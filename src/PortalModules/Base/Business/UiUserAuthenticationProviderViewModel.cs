namespace GALREVAN.PortalModules.Base.Business;

/// <summary>
/// View-side copy of an IUiUserAuthenticationProvider, with the same five properties.
/// </summary>
public class UiUserAuthenticationProviderViewModel
{
    public string ProviderName { get; set; }
    public string ImageUrl { get; set; }
    public string HandleUrl { get; set; }
    public string Title { get; set; }
    public string LogoClass { get; set; }
}
