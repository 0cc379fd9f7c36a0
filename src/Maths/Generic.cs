/*
 * Builds a wafer die map. BuildingMap lays a grid over the diameter with
 * GenerateTopLeftOriginMapping, then ApplyLogicXY rewrites each die's X and Y relative to the
 * chosen origin. The grid uses the largest odd column and row counts whose pitch fits the
 * diameter. A die counts as inside when its center lies within the radius less the edge clearance.
 * Row and Col are 1-based and are what ApplyLogicXY works from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mapping.Abstractions.Interfaces;

namespace Mapping.Core.Maths;

public static class Generic<TDieData> where TDieData : IDieData, new()
{
    /// <summary>
    /// Returns an empty list when there is no positive odd row or column count, or when the pitch
    /// or diameter is not positive. With isCircle false the full rectangle is kept, and dies past
    /// the limit are marked invalid with bin "F".
    /// </summary>
    public static IList<TDieData> BuildingMap(MapLayout MapLayout, bool isCircle = true)
    {
        var dies = GenerateTopLeftOriginMapping(
            dieHeight: MapLayout.DieHeight,
            dieWidth: MapLayout.DieWidth,
            diameter: MapLayout.Diameter,
            edgeClearance: MapLayout.EdgeClearance,
            horizontalSpacing: MapLayout.HorizontalSpacing,
            verticalSpacing: MapLayout.VerticalSpacing,
            isCircle: isCircle
        );
        // Must follow generation: it overwrites the X = column index and Y = row index set there.
        // It measures the extent of the dies actually kept, so clipped corners shift the
        // reference.
        ApplyLogicXY(dies, MapLayout.OriginLocation);

        return dies;
    }
    private static void ApplyLogicXY(List<TDieData> dies, OriginLocation origin)
    {
        // Guards Max and Min below, which throw InvalidOperationException on an empty sequence.
        if (dies == null || dies.Count == 0) return;

        int maxRow = dies.Max(d => d.Row);
        int maxCol = dies.Max(d => d.Col);
        int minRow = dies.Min(d => d.Row);
        int minCol = dies.Min(d => d.Col);

        // Integer midpoint of the 1-based row range the dies span, as a 0-based index: rows 1 to
        // 5 give 2, rows 1 to 4 give 1, so even counts lean toward the top.
        int centerRow = (minRow + maxRow) / 2 - 1;
        int centerCol = (minCol + maxCol) / 2 - 1;

        foreach (var die in dies)
        {
            var indexCol = die.Col - 1;
            var indexRow = die.Row - 1;
            // An origin with no case here keeps the generator's 0-based column and row as X and Y.
            switch (origin)
            {
                // X grows right and Y grows up from the middle die. Example with rows and columns
                // 1 to 5: both centers are 2, so row 1, column 1 gives X = 0 - 2 = -2 and Y = -(0
                // - 2) = 2.
                case OriginLocation.Center:
                    die.X = indexCol - centerCol;
                    die.Y = -(indexRow - centerRow);
                    break;
                // The topmost row and leftmost column of the kept dies become 0, with X growing
                // right and Y growing down, so neither goes negative.
                case OriginLocation.TopLeft:
                    die.X = indexCol - (minCol - 1);
                    die.Y = indexRow - (minRow - 1);
                    break;
                // The rightmost kept column becomes X = 0 and columns to its left go negative; Y
                // works as in TopLeft.
                case OriginLocation.TopRight:
                    die.X = -((maxCol - 1) - indexCol);
                    die.Y = indexRow - (minRow - 1);
                    break;
                // The bottom row becomes Y = 0 and the rows above it go negative.
                case OriginLocation.BottomLeft:
                    die.X = indexCol - (minCol - 1);
                    die.Y = -((maxRow - 1) - indexRow);
                    break;
                case OriginLocation.BottomRight:
                    die.X = -((maxCol - 1) - indexCol);
                    die.Y = -((maxRow - 1) - indexRow);
                    break;
            }
        }
    }
    /// <summary>
    /// Lays out the same odd-sized grid, but tests pitch before dividing, takes X and Y from
    /// RowColToLogic, sets NotHasChip to false and leaves BinCode unset.
    /// </summary>
    private static List<TDieData> GenerateCenterOriginMapping(
    double dieHeight,
    double dieWidth,
    double diameter,
    double edgeClearance,
    double horizontalSpacing,
    double verticalSpacing,
    bool isCircle,
    Func<TDieData> createDieDataFunc = null)
    {
        var dies = new List<TDieData>();

        double pitchX = dieWidth + horizontalSpacing;
        double pitchY = dieHeight + verticalSpacing;

        if (pitchX <= 0 || pitchY <= 0)
            return dies;

        int colAll = (int)Math.Floor(diameter / pitchX);
        int rowAll = (int)Math.Floor(diameter / pitchY);

        // Odd counts give the grid a single middle cell. Example: diameter 100 over pitch 10 gives
        // 10 columns, reduced to 9.
        if (colAll % 2 == 0) colAll -= 1;
        if (rowAll % 2 == 0) rowAll -= 1;

        if (rowAll <= 0 || colAll <= 0)
            return dies;

        double radius = diameter / 2.0;
        double limitRadius = radius - edgeClearance;
        double limitRadiusSq = limitRadius * limitRadius;

        // The last die has no gap after it, so the spacing is subtracted once. Example: 3 columns
        // of width 8 with spacing 2 give pitch 10 and total 28, so centerX is 14, and the middle
        // die's center at 10 + 4 = 14 sits at offset 0.
        double gridTotalWidth = colAll * pitchX - horizontalSpacing;
        double gridTotalHeight = rowAll * pitchY - verticalSpacing;

        double centerX = gridTotalWidth / 2.0;
        double centerY = gridTotalHeight / 2.0;

        for (int currentRow = 1; currentRow <= rowAll; currentRow++)
        {
            for (int currentCol = 1; currentCol <= colAll; currentCol++)
            {
                var (logicX, logicY) = RowColToLogic(currentRow, currentCol, rowAll, colAll);

                double dieStartX = (currentCol - 1) * pitchX;
                double dieStartY = (currentRow - 1) * pitchY;

                double dieCenterX = dieStartX + dieWidth / 2.0;
                double dieCenterY = dieStartY + dieHeight / 2.0;

                double relativeX = dieCenterX - centerX;
                double relativeY = dieCenterY - centerY;

                double distSq = relativeX * relativeX + relativeY * relativeY;

                // Only the die center is tested, so a kept die's corners can reach past the limit.
                // Comparing squared distances avoids a square root.
                bool isInsideWafer = distSq <= limitRadiusSq;

                if (isCircle && !isInsideWafer)
                    continue;

                var die = createDieDataFunc != null ? createDieDataFunc() : new TDieData();
                die.Row = currentRow;
                die.Col = currentCol;
                die.X = logicX - 1;
                die.Y = logicY - 1;
                die.IsValid = isInsideWafer;
                die.IsInsideWafer = isInsideWafer;
                die.NotHasChip = false;
                dies.Add(die);
            }
        }

        return dies;
    }
    private static List<TDieData> GenerateTopLeftOriginMapping(
    double dieHeight,
    double dieWidth,
    double diameter,
    double edgeClearance,
    double horizontalSpacing,
    double verticalSpacing,
    bool isCircle,
    Func<TDieData> createDieDataFunc = null)
    {
        var dies = new List<TDieData>();

        double pitchX = dieWidth + horizontalSpacing;
        double pitchY = dieHeight + verticalSpacing;

        int colAll = (int)Math.Floor(diameter / pitchX);
        int rowAll = (int)Math.Floor(diameter / pitchY);

        // The > 0 check keeps a zero count at zero, so the guard below rejects it instead of
        // turning it into -1.
        if (colAll % 2 == 0 && colAll > 0) colAll -= 1;
        if (rowAll % 2 == 0 && rowAll > 0) rowAll -= 1;

        if (rowAll <= 0 || colAll <= 0 || pitchX <= 0 || pitchY <= 0 || diameter <= 0)
            return dies;

        double radius = diameter / 2.0;
        double limitRadius = radius - edgeClearance;
        double limitRadiusSq = limitRadius * limitRadius;

        double gridTotalWidth = colAll * pitchX - horizontalSpacing;
        double gridTotalHeight = rowAll * pitchY - verticalSpacing;

        double centerX = gridTotalWidth / 2.0;
        double centerY = gridTotalHeight / 2.0;

        for (int r = 0; r < rowAll; r++)
        {
            for (int c = 0; c < colAll; c++)
            {
                double dieStartX = c * pitchX;
                double dieStartY = r * pitchY;
                double dieCenterX = dieStartX + dieWidth / 2.0;
                double dieCenterY = dieStartY + dieHeight / 2.0;

                double relativeX = dieCenterX - centerX;
                double relativeY = dieCenterY - centerY;
                double distSq = relativeX * relativeX + relativeY * relativeY;

                bool isInsideWafer = distSq <= limitRadiusSq;

                if (isCircle && !isInsideWafer)
                    continue;

                var die = createDieDataFunc != null ? createDieDataFunc() : new TDieData();
                die.Row = r + 1;
                die.Col = c + 1;
                die.X = c;
                die.Y = r;
                die.IsValid = isInsideWafer;
                die.IsInsideWafer = isInsideWafer;
                // With isCircle true, every die that reaches here is inside, so "F" appears only
                // when isCircle is false.
                die.BinCode = isInsideWafer ? "W" : "F";
                dies.Add(die);
            }
        }

        return dies;
    }
    /// <summary>
    /// Gives a 1-based row and column as offsets from the grid's middle cell, with Y growing down.
    /// Example with 5 columns: centerCol = 2, so column 3 gives 0 and column 1 gives -2. With an
    /// even count, the middle falls on the higher index.
    /// </summary>
    private static (int logicX, int logicY) RowColToLogic(int row, int col, int totalRows, int totalCols)
    {
        int centerCol = totalCols / 2;
        int centerRow = totalRows / 2;

        int logicX = col - 1 - centerCol;
        int logicY = row - 1 - centerRow;

        return (logicX, logicY);
    }

    /// <summary>
    /// Inverse of RowColToLogic for the same totals: logic 0 with 5 columns gives column 0 + 2 + 1
    /// = 3.
    /// </summary>
    private static (int row, int col) LogicToRowCol(int logicX, int logicY, int totalRows, int totalCols)
    {
        int centerCol = totalCols / 2;
        int centerRow = totalRows / 2;

        int col = logicX + centerCol + 1;
        int row = logicY + centerRow + 1;

        return (row, col);
    }

    /// <summary>
    /// Scales logic steps by pitch. Example: logic (2, 1) with pitch 10 by 5 gives (20, -5).
    /// </summary>
    private static (double physX, double physY) LogicToPhysical(
    int logicX, int logicY,
    double pitchX, double pitchY)
    {
        double physX = logicX * pitchX;        // 物理 X
        double physY = -logicY * pitchY;       // 物理 Y 向上为正
        return (physX, physY);
    }

}
