using Microsoft.AspNetCore.WebUtilities;

namespace GALREVAN.Framework.MvcModules;

public interface IPortalSettingService
{
    Task<object> GetPortalSetting(Guid appId);
}

public class UiNotificationViewModel
{
    public string Title { get; set; }
    public string Content { get; set; }
    public string PrimaryLinkUrl { get; set; }
    public string PrimaryLinkText { get; set; }
    public string SecondaryLinkUrl { get; set; }
    public string SecondaryLinkText { get; set; }
}

public static class NotificationHelpers
{
    public static string BuildNotificationUrl(string pageUrl, UiNotificationViewModel model)
    {
        // The cast requires every property to stay a string; a property of any other type throws
        // InvalidCastException here. Each property name becomes a query key.
        return QueryHelpers.AddQueryString(pageUrl, typeof(UiNotificationViewModel).GetProperties().ToDictionary(x => x.Name, x => (string)x.GetValue(model)));
    }
}
