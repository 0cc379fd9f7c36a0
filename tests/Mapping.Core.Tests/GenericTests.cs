using System.Linq;
using Mapping.Core.Maths;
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
            var dies = Generic<TestDie>.BuildingMap(Layout(OriginLocation.Center));

            Assert.Equal(21, dies.Count);
            Assert.DoesNotContain(dies, d => d.Row == 1 && d.Col == 1);
            var middle = dies.Single(d => d.Row == 3 && d.Col == 3);
            Assert.Equal((0, 0), (middle.X, middle.Y));
            var top = dies.Single(d => d.Row == 1 && d.Col == 3);
            Assert.Equal((0, 2), (top.X, top.Y));
            var right = dies.Single(d => d.Row == 3 && d.Col == 5);
            Assert.Equal((2, 0), (right.X, right.Y));
            Assert.All(dies, d => Assert.Equal("W", d.BinCode));
        }
    }
}
