namespace GALREVAN.Identity.Entities.Enums;

public enum UserTypeEnum
{
    /// <summary>
    /// Reader is value 0, so it is also the default for unset fields.
    /// </summary>
    Reader
}
