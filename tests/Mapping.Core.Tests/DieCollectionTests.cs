/*
 * Exercises DieCollection, which keys dies by (X, Y), orders them by a serpentine scan and keeps a
 * cursor over that order. The tests mostly use a 2 x 2 square to check lookup, duplicate
 * rejection, neighbours, both scan orders, cursor limits with and without wrap-around, and the
 * empty case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Mapping.Core.Tests
{
    public class DieCollectionTests
    {
        // The 2 x 2 set of the SortMode comments, with its coordinates as data.
        private static DieCollection<string> Square(SortMode mode = SortMode.ZDirection) => new DieCollection<string>(
            new List<Die<string>>
            {
                new Die<string>(0, 0, "0,0"),
                new Die<string>(1, 0, "1,0"),
                new Die<string>(0, 1, "0,1"),
                new Die<string>(1, 1, "1,1")
            }, mode);

        [Fact]
        public void LooksDiesUpByCoordinate()
        {
            var dies = Square();

            Assert.Equal(4, dies.Count);
            Assert.True(dies.ContainsKey((1, 0)));
            Assert.Equal("1,0", dies.GetDie(1, 0).Data);
            // The indexer gives the die's Data, not the die itself.
            Assert.Equal("0,1", dies[0, 1]);
            Assert.Null(dies.GetDie(5, 5));
            // Unlike GetDie, the indexer throws for an absent coordinate.
            Assert.Throws<NullReferenceException>(() => dies[5, 5]);

            dies.GetDie(1, 1).Data = "changed";
            Assert.Equal("changed", dies[1, 1]);
            // GetData follows scan order, not insertion order: in Z order the second row runs
            // right to left, so (1,1) comes before (0,1).
            Assert.Equal(new[] { "0,0", "1,0", "changed", "0,1" }, dies.GetData());
        }

        [Fact]
        public void TwoDiesOnOneCoordinateAreRefused()
        {
            Assert.Throws<ArgumentException>(() => new DieCollection<string>(
                new[] { new Die<string>(1, 1, "a"), new Die<string>(1, 1, "b") }));
        }

        [Fact]
        public void GetNeighbors_GivesNullAtTheEdgeAndTopIsYMinusOne()
        {
            var dies = Square();

            // (0,1) is the lower-left die; with top meaning Y - 1, its top neighbour is (0,0) and
            // nothing lies below it or to its left.
            var (top, bottom, left, right) = dies.GetNeighbors(dies.GetDie(0, 1));

            Assert.Same(dies.GetDie(0, 0), top);
            Assert.Null(bottom);
            Assert.Null(left);
            Assert.Same(dies.GetDie(1, 1), right);
        }

        /// <summary>
        /// Z order runs along X and reverses every other row; N order runs along Y and reverses
        /// every other column.
        /// </summary>
        [Theory]
        [InlineData(SortMode.ZDirection, "0,0", "1,0", "1,1", "0,1")]
        [InlineData(SortMode.NDirection, "0,0", "0,1", "1,1", "1,0")]
        public void ScanOrderIsSerpentine(SortMode mode, params string[] expected)
        {
            var dies = Square(mode);

            Assert.Equal(expected, dies.GetAllDies().Select(d => d.Data));
        }

        [Fact]
        public void Cursor_WalksStopsAtTheEndsAndRaisesCursorMovedOnlyOnARealMove()
        {
            var dies = Square();
            var moves = new List<string>();
            dies.CursorMoved += d => moves.Add(d.Data);

            Assert.Equal("0,0", dies.Current.Data);
            Assert.False(dies.MovePrev());
            Assert.True(dies.MoveNext());
            Assert.True(dies.SetCursor(0, 1));
            Assert.False(dies.MoveNext());
            // Setting the cursor to the die it is already on returns false and records no move; an
            // absent coordinate fails the same way.
            Assert.False(dies.SetCursor(0, 1));
            Assert.False(dies.SetCursor(7, 7));
            Assert.True(dies.MovePrev());

            Assert.Equal(new[] { "1,0", "0,1", "1,1" }, moves);
        }

        [Fact]
        public void Cursor_WrapsWithCircularMovement()
        {
            var dies = Square();
            dies.AllowCircularMovement = true;

            // With wrapping on, stepping back from the first die lands on the last, (0,1), and
            // stepping forward again returns to (0,0).
            Assert.True(dies.MovePrev());
            Assert.Equal("0,1", dies.Current.Data);
            Assert.True(dies.MoveNext());
            Assert.Equal("0,0", dies.Current.Data);
        }

        [Fact]
        public void BuiltFromAQuery_CursorAndLookupShareTheSameDies()
        {
            var points = new[] { (X: 0, Y: 0), (X: 1, Y: 0), (X: 0, Y: 1), (X: 1, Y: 1), (X: 2, Y: 1) };
            // Select makes new Die objects on every enumeration, so this checks that the cursor
            // and the coordinate lookup read the same instances.
            var dies = new DieCollection<string>(points.Select(p => new Die<string>(p.X, p.Y, "d")), SortMode.ZDirection);
            dies.MoveNext();

            Assert.True(dies.SetCursor(0, 0));
            dies.Current.Data = "changed";
            Assert.Equal("changed", dies[0, 0]);
        }

        [Fact]
        public void EmptyCollectionHasNoCurrentAndCannotMove()
        {
            var dies = new DieCollection<string>(new List<Die<string>>());
            dies.AllowCircularMovement = true;

            Assert.Null(dies.Current);
            Assert.False(dies.MoveNext());
            Assert.False(dies.MovePrev());
        }
    }
}
