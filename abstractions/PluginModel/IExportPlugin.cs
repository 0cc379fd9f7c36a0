/*
 * Extends the plugin contract with the formats a plugin can write and a generic Export taking a
 * path, data and options.
 */
using System.Collections.Generic;

namespace Mapping.Abstractions.PluginModel
{
    /// <summary>
    /// 导出插件接口
    /// </summary>
    public interface IExportPlugin : IPlugin
    {
        IEnumerable<string> SupportedExportFormats { get; }

        ExportResult Export<T>(string filePath, T data, ExportOptions options) where T : class;
    }
}
