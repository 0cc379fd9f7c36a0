/*
 * Base plugin contract: metadata, a Boolean Initialize step, and disposal through IDisposable.
 */
using System;

namespace Mapping.Abstractions.PluginModel
{
    /// <summary>
    /// 插件基础接口
    /// </summary>
    public interface IPlugin : IDisposable
    {
        PluginMetadata Metadata { get; }

        bool Initialize();
    }
}
