namespace GALREVAN.Identity.DB.Entities;

public class UserProfile
{
}

public class UserDetail
{
    /// <summary>
    /// Kept as a raw int, not an enum.
    /// </summary>
    public int Gender { get; set; }
}
