namespace GALREVAN.PortalMng.Business.Models;

/// <summary>
/// Bound from the WebPortalSetting configuration section by PortalSettingService.
/// </summary>
public class WebPortalSetting
{
    public string HomePageUrl { get; set; }
    public string LoginPageUrl { get; set; }
    public string RegisterUrl { get; set; }
    public string NotificationPageUrl { get; set; }
    public string ChangePasswordUrl { get; set; }
}
