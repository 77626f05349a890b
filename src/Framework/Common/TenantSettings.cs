namespace GALREVAN.Framework.Common;

public class TenantSettings
{
    /// <summary>
    /// Tenant identity; controllers and view components read the app id from here.
    /// </summary>
    public Guid ApplicationId { get; set; }
}
