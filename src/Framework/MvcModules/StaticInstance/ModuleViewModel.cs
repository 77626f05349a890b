namespace GALREVAN.Framework.MvcModules.StaticInstance;

/// <summary>
/// Base for module view models; an empty ViewPath selects the shared default view.
/// </summary>
public class ModuleViewModel
{
    public string Title { get; set; }
    public string ViewPath { get; set; }
}
