using GALREVAN.Identity.DB.Entities;
using GALREVAN.Identity.Entities.Enums;

namespace GALREVAN.Identity.Models.UserModels;

public class UserCreateModel
{
    public string UserName { get; set; }
    public string Name { get; set; }
    public string Email { get; set; }
    public string PhoneNumber { get; set; }
    /// <summary>
    /// Holds the plain password on input; UserService replaces it with the hash before storing.
    /// </summary>
    public string Password { get; set; }
    public Guid GroupId { get; set; }
    public string GroupType { get; set; }
    public string GroupName { get; set; }
    public UserTypeEnum TypeObj { get; set; }
    public UserDetail UserDetail { get; set; }
    public bool IsActive { get; set; }
}
