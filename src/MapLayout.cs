/*
 * Inputs for generating a wafer map: die size and spacing, wafer diameter, edge clearance and
 * where the coordinate origin lies.
 */
namespace Mapping.Core;

/// <summary>
/// 晶圆图布局参数
/// </summary>
public class MapLayout
{
    public double DieHeight { get; set; }
    public double DieWidth { get; set; }
    public double Diameter { get; set; }
    public double EdgeClearance { get; set; }
    public double HorizontalSpacing { get; set; }
    public double VerticalSpacing { get; set; }
    public OriginLocation OriginLocation { get; set; }
}
