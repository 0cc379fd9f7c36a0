/*
 * Tests Generic<DieData>.BuildingMap, which lays a grid of dies over a wafer from a MapLayout. The
 * shared layout puts 10 x 10 dies with no spacing on a 50-wide wafer, which gives a 5 x 5 grid.
 * The tests cover circle trimming, flags and bin codes on a square grid, X/Y for each origin, the
 * origin after clearance trimming, and zero pitch.
 */
using System.Linq;
using Mapping.Core.Maths;
using Mapping.Example;
using Xunit;

namespace Mapping.Core.Tests
{
    public class GenericTests
    {
        // 10 x 10 dies on a 50 wide wafer: a 5 x 5 grid whose four corner dies lie outside.
        private static MapLayout Layout(OriginLocation origin, double diameter = 50, double edgeClearance = 0) => new MapLayout
        {
            DieHeight = 10,
            DieWidth = 10,
            Diameter = diameter,
            EdgeClearance = edgeClearance,
            OriginLocation = origin
        };

        [Fact]
        public void BuildingMap_CircleKeepsDiesInsideAndCentresTheMiddleDie()
        {
            var dies = Generic<DieData>.BuildingMap(Layout(OriginLocation.Center));

            // 25 grid places minus the four corners gives 21.
            Assert.Equal(21, dies.Count);
            Assert.DoesNotContain(dies, d => d.Row == 1 && d.Col == 1);
            var middle = dies.Single(d => d.Row == 3 && d.Col == 3);
            // Row 3, column 3 is the middle of the 5 x 5 grid, so a centred origin gives it (0,
            // 0); row 1 lies two rows above it and gets Y = 2, so rows above the centre have
            // positive Y.
            Assert.Equal((0, 0), (middle.X, middle.Y));
            var top = dies.Single(d => d.Row == 1 && d.Col == 3);
            Assert.Equal((0, 2), (top.X, top.Y));
            var right = dies.Single(d => d.Row == 3 && d.Col == 5);
            Assert.Equal((2, 0), (right.X, right.Y));
            Assert.All(dies, d => Assert.Equal("W", d.BinCode));
        }

        [Fact]
        public void BuildingMap_WithoutCircleKeepsAnOddGridAndFlagsTheOutsideDies()
        {
            // 60 / 10 gives 6 columns and rows, cut to 5; the clearance puts the corners outside.
            var dies = Generic<DieData>.BuildingMap(Layout(OriginLocation.TopLeft, 60, 5), isCircle: false);

            // Without circle trimming all 25 places are kept, including those outside the usable
            // area.
            Assert.Equal(25, dies.Count);
            var corner = dies.Single(d => d.Row == 1 && d.Col == 1);
            Assert.False(corner.IsValid);
            Assert.False(corner.IsInsideWafer);
            Assert.Equal("F", corner.BinCode);
            var middle = dies.Single(d => d.Row == 3 && d.Col == 3);
            Assert.True(middle.IsValid && middle.IsInsideWafer);
            Assert.Equal("W", middle.BinCode);
        }

        [Theory]
        [InlineData(OriginLocation.Center, -1, 2)]
        [InlineData(OriginLocation.TopLeft, 1, 0)]
        [InlineData(OriginLocation.TopRight, -3, 0)]
        [InlineData(OriginLocation.BottomLeft, 1, -4)]
        [InlineData(OriginLocation.BottomRight, -3, -4)]
        public void BuildingMap_SetsXYForTheOrigin(OriginLocation origin, int x, int y)
        {
            // For row 1, column 2, a centred origin at row 3, column 3 gives X = 2 - 3 = -1 and Y
            // = 3 - 1 = 2; TopLeft counts from row 1, column 1, and TopRight from column 5, so X =
            // 2 - 5 = -3.
            var die = Generic<DieData>.BuildingMap(Layout(origin), isCircle: false).Single(d => d.Row == 1 && d.Col == 2);

            Assert.Equal((x, y), (die.X, die.Y));
        }

        [Theory]
        [InlineData(OriginLocation.Center, 3, 3)]
        [InlineData(OriginLocation.TopLeft, 2, 2)]
        [InlineData(OriginLocation.TopRight, 2, 4)]
        [InlineData(OriginLocation.BottomLeft, 4, 2)]
        public void BuildingMap_OriginStaysOnItsDieWhenTheClearanceDropsTheOuterRing(OriginLocation origin, int row, int col)
        {
            // A limit radius of 19 keeps only the 3 x 3 block around the wafer centre.
            var dies = Generic<DieData>.BuildingMap(Layout(origin, edgeClearance: 6));

            // The origin follows the surviving block rows and columns 2 to 4, for example row 2,
            // column 4 for TopRight, not the full grid's corner.
            Assert.Equal(9, dies.Count);
            var originDie = dies.Single(d => d.Row == row && d.Col == col);
            Assert.Equal((0, 0), (originDie.X, originDie.Y));
        }

        [Fact]
        public void BuildingMap_ZeroPitchGivesNoDies()
        {
            var layout = Layout(OriginLocation.Center);
            layout.DieWidth = 0;
            layout.DieHeight = 0;

            // Zero die width and height must yield an empty list.
            Assert.Empty(Generic<DieData>.BuildingMap(layout));
        }
    }
}
