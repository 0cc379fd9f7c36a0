/*
 * Carries an export's outcome: a success flag, the written path, the file size in bytes and an
 * error list that starts empty.
 */
using System.Collections.Generic;

namespace Mapping.Abstractions.PluginModel
{
    /// <summary>
    /// 导出结果
    /// </summary>
    public class ExportResult
    {
        public bool Success { get; set; }
        public string FilePath { get; set; }
        public long FileSize { get; set; }
        public List<string> Errors { get; } = new List<string>();
    }
}
