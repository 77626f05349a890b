// Stand-in for the plug-in framework's package (Weikio.PluginFramework), which is not served here:
// the modules only hand the catalog on, so it has no members and holds no plug-ins.
namespace Weikio.PluginFramework.Abstractions;

public interface IPluginCatalog
{
}

public class PluginCatalog : IPluginCatalog
{
}
