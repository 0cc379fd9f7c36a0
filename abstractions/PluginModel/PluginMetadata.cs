/*
 * Describes a plugin to callers: its identifier, display name, import/export type and the formats
 * it claims.
 */
using System.Collections.Generic;

namespace Mapping.Abstractions.PluginModel
{
    /// <summary>
    /// 插件元数据
    /// </summary>
    public class PluginMetadata
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public PluginType Type { get; set; }
        public IEnumerable<string> SupportedFormats { get; set; }
    }
}
