namespace Mapping.Abstractions.PluginModel
{
    /// <summary>
    /// 导出选项
    /// </summary>
    public class ExportOptions
    {
    }
}
