/*
 * Tells whether a plugin imports, exports or does both.
 */
namespace Mapping.Abstractions.PluginModel
{
    /// <summary>
    /// 插件类型
    /// </summary>
    public enum PluginType
    {
        Import,
        Export,
        Both
    }
}
