/*
 * Carries an import's outcome: a success flag, the data typed as T, and an error list that starts
 * empty.
 */
using System.Collections.Generic;

namespace Mapping.Abstractions.PluginModel
{
    /// <summary>
    /// 导入结果
    /// </summary>
    public class ImportResult<T>
    {
        public bool Success { get; set; }
        public T Data { get; set; }
        public List<string> Errors { get; } = new List<string>();
    }
}
