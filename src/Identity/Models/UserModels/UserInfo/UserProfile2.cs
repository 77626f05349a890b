namespace GALREVAN.Identity.Models.UserModels.UserInfo;

/// <summary>
/// Declares no members; UserRegisterViewModel carries it as a property.
/// </summary>
public class UserProfile2
{
}
