using Mapping.Abstractions.PluginModel;

namespace Mapping.Core.Tests
{
    /// <summary>
    /// Found beside FolderPlugin, but its Initialize refuses, so it is not kept.
    /// </summary>
    public class RefusingPlugin : TestPlugin
    {
        public RefusingPlugin() : base("refusing", PluginType.Import, false, "ref")
        {
        }

        public override bool Initialize() => false;
    }
}
