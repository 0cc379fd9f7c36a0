/*
 * Extends the plugin contract with the formats a plugin can read and a generic Import returning
 * data typed as T.
 */
using System.Collections.Generic;

namespace Mapping.Abstractions.PluginModel
{
    /// <summary>
    /// 导入插件接口
    /// </summary>
    public interface IImportPlugin : IPlugin
    {
        IEnumerable<string> SupportedImportFormats { get; }

        ImportResult<T> Import<T>(string filePath, ImportOptions options) where T : class;
    }
}
