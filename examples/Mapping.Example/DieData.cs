/*
 * Implements IDieData with plain auto-properties. The example builds its maps from it, and the CSV
 * plugin creates it on import.
 */
using Mapping.Abstractions.Interfaces;

namespace Mapping.Example
{
    /// <summary>
    /// 调用方的 die 数据
    /// </summary>
    public class DieData : IDieData
    {
        public int Row { get; set; }
        public int Col { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public bool IsValid { get; set; }
        public bool IsInsideWafer { get; set; }
        public bool NotHasChip { get; set; }
        public string BinCode { get; set; }
    }
}
