namespace GALREVAN.BaseService.Entities;

/// <summary>
/// Filled by configuration binding, so property names act as config keys.
/// </summary>
public class BaseCategoryEntity
{
    public Guid Id { get; set; }
    public string Code { get; set; }
    public string Name { get; set; }
}
