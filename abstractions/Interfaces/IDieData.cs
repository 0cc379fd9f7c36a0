/*
 * Declares the per-die fields a wafer map holds: grid row and column, X/Y coordinates, two
 * validity flags, a chip flag and a bin code.
 */
namespace Mapping.Abstractions.Interfaces
{
    /// <summary>
    /// 单个 die 的数据
    /// </summary>
    public interface IDieData
    {
        int Row { get; set; }
        int Col { get; set; }
        int X { get; set; }
        int Y { get; set; }
        bool IsValid { get; set; }
        bool IsInsideWafer { get; set; }
        bool NotHasChip { get; set; }
        string BinCode { get; set; }
    }
}
