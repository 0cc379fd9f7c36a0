using Mapping.Abstractions.PluginModel;

namespace Mapping.Core.Tests
{
    /// <summary>
    /// Found by PluginService in a copy of this assembly under Plugins.
    /// </summary>
    public class FolderPlugin : TestPlugin
    {
        public FolderPlugin() : base("folder", PluginType.Import, false, "fld")
        {
        }
    }
}
