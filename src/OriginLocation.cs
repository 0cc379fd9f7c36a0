/*
 * Lists where an origin may sit: the centre or a corner.
 */
namespace Mapping.Core;

/// <summary>
/// 坐标原点位置
/// </summary>
public enum OriginLocation
{
    /// <summary>
    /// Being first, Center is the enum's default value.
    /// </summary>
    Center,
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight
}
