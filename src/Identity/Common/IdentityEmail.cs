namespace GALREVAN.Identity.Common;

/// <summary>
/// Empty contract and implementation; neither declares any members.
/// </summary>
public interface IIdentityEmail
{
}

public class IdentityEmail : IIdentityEmail
{
}
