namespace GALREVAN.BaseContact.Business.ResPartners;

/// <summary>
/// Empty contract; it declares no members for callers to use.
/// </summary>
public interface IResPartnerService
{
}
