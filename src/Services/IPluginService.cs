/*
 * Lookup side of a plugin registry: it lists available plugins' metadata and finds an import or
 * export plugin for a format.
 */
using System.Collections.Generic;
using Mapping.Abstractions.PluginModel;

namespace Mapping.Core.Services
{
    /// <summary>
    /// 插件服务接口
    /// </summary>
    public interface IPluginService
    {
        IEnumerable<PluginMetadata> GetAvailablePlugins();

        IImportPlugin GetImportPluginForExtension(string extension);

        IExportPlugin GetExportPluginForFormat(string format);
    }
}
