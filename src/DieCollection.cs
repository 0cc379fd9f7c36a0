/*
 * Indexes dies by their (X, Y) coordinate and also keeps them in a snaking visiting order that a
 * single cursor walks through. The dictionary members answer lookups and neighbour queries.
 * MoveNext, MovePrev and SetCursor all go through SetCursorIndex, which alone changes the cursor
 * and raises CursorMoved. Both containers hold the same Die instances, so a die found by
 * coordinate can be located in the sorted list by reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Mapping.Core
{
    public class DieCollection<TData> : IReadOnlyDictionary<(int X, int Y), Die<TData>>
    {
        private readonly Dictionary<(int X, int Y), Die<TData>> _diesByCoordinate;
        private readonly List<Die<TData>> _sortedDies;
        /// <summary>
        /// This is an index into _sortedDies. It stays -1 only when the collection is empty, which
        /// makes Current null.
        /// </summary>
        private int _currentIndex = -1;

        /// <summary>
        /// 是否允许光标在首尾之间循环移动
        /// </summary>
        public bool AllowCircularMovement { get; set; } = false;

        public event Action<Die<TData>> CursorMoved;

        public DieCollection(IEnumerable<Die<TData>> dies, SortMode sortMode = SortMode.ZDirection)
        {
            if (dies == null) throw new ArgumentNullException(nameof(dies));
            // Enumerated once, so a deferred query gives both containers the same Die instances.
            dies = dies.ToList();

            // Duplicate coordinates make ToDictionary throw an ArgumentException, so each (X, Y)
            // must be unique.
            _diesByCoordinate = dies.ToDictionary(d => (d.X, d.Y), d => d);

            SortMode = sortMode;
            _sortedDies = CalculateSortedList(dies, sortMode);

            if (_sortedDies.Count > 0)
            {
                _currentIndex = 0;
                CursorMoved?.Invoke(Current);
            }
        }

        public Die<TData> Current => (_currentIndex >= 0 && _currentIndex < _sortedDies.Count)
                                     ? _sortedDies[_currentIndex]
                                     : null;

        public SortMode SortMode { get; }

        // 向前移动一位
        public bool MoveNext()
        {
            if (_sortedDies.Count == 0) return false;
            int nextIndex = _currentIndex + 1;
            
            if (nextIndex >= _sortedDies.Count)
            {
                if (AllowCircularMovement) nextIndex = 0; 
                else return false; 
            }
            // With AllowCircularMovement on a one-die collection, the index wraps back to itself,
            // so SetCursorIndex sees no change and this returns false.
            return SetCursorIndex(nextIndex);
        }

        // 向后移动一位
        public bool MovePrev()
        {
            if (_sortedDies.Count == 0) return false;
            int prevIndex = _currentIndex - 1;
            
            if (prevIndex < 0)
            {
                if (AllowCircularMovement) prevIndex = _sortedDies.Count - 1; 
                else return false;
            }
            return SetCursorIndex(prevIndex);
        }

        public bool SetCursor(int x, int y)
        {
            var die = GetDie(x, y);
            if (die == null) return false;
            
            // IndexOf compares by reference because Die does not override Equals, so this relies
            // on the same instance being stored in both containers.
            int index = _sortedDies.IndexOf(die);
            return index >= 0 && SetCursorIndex(index);
        }

        private bool SetCursorIndex(int index)
        {
            if (index < 0 || index >= _sortedDies.Count) return false;

            // 只有当索引确实发生变化时才触发事件
            if (_currentIndex != index)
            {
                _currentIndex = index;
                CursorMoved?.Invoke(Current); // 触发事件
                return true;
            }
            // Asking for the current index also lands here, for example SetCursor on the die
            // already under the cursor, so no event fires and false is returned.
            return false;
        }

        /// <summary>
        /// Y - 1 counts as Top, so rows grow downward. A side with no die at that coordinate comes
        /// back null.
        /// </summary>
        public (Die<TData> Top, Die<TData> Bottom, Die<TData> Left, Die<TData> Right) GetNeighbors(Die<TData> die)
        {
            _diesByCoordinate.TryGetValue((die.X, die.Y - 1), out Die<TData> top);
            _diesByCoordinate.TryGetValue((die.X, die.Y + 1), out Die<TData> bottom);
            _diesByCoordinate.TryGetValue((die.X - 1, die.Y), out Die<TData> left);
            _diesByCoordinate.TryGetValue((die.X + 1, die.Y), out Die<TData> right);
            return (top, bottom, left, right);
        }

        public Die<TData> this[(int X, int Y) key] => _diesByCoordinate[key];
        public IEnumerable<(int X, int Y)> Keys => _diesByCoordinate.Keys;
        public IEnumerable<Die<TData>> Values => _diesByCoordinate.Values;
        public int Count => _diesByCoordinate.Count;
        public bool ContainsKey((int X, int Y) key) => _diesByCoordinate.ContainsKey(key);
        public bool TryGetValue((int X, int Y) key, out Die<TData> value) => _diesByCoordinate.TryGetValue(key, out value);
        /// <summary>
        /// Enumeration follows the dictionary, not the cursor order; GetAllDies gives the sorted
        /// sequence.
        /// </summary>
        public IEnumerator<KeyValuePair<(int X, int Y), Die<TData>>> GetEnumerator() => _diesByCoordinate.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public Die<TData> GetDie(int x, int y) => _diesByCoordinate.TryGetValue((x, y), out var die) ? die : null;
        public IReadOnlyList<Die<TData>> GetAllDies() => _sortedDies.AsReadOnly();
        /// <summary>
        /// Copies the payloads in sorted order at call time, so later reassignment of a die's Data
        /// does not show up in the returned list.
        /// </summary>
        public IReadOnlyList<TData> GetData() => _sortedDies.Select(d => d.Data).ToList().AsReadOnly();
        /// <summary>
        /// This requires a die at (x, y); when absence is possible, use GetDie or TryGetValue
        /// instead.
        /// </summary>
        public TData this[int x, int y] => GetDie(x, y).Data;

        private List<Die<TData>> CalculateSortedList(IEnumerable<Die<TData>> dies, SortMode mode)
        {
            var diesList = dies.ToList();
            if (mode == SortMode.ZDirection)
            {
                // Rows are ordered by Y, and the row's position in that order, not its Y value,
                // decides direction: even positions run by rising X and odd ones by falling X. For
                // dies at (0,0), (1,0), (0,1), (1,1) the order is (0,0), (1,0), (1,1), (0,1). Rows
                // with Y = 0, 2, 5 would run left, right, left.
                return diesList.GroupBy(d => d.Y)
                               .OrderBy(g => g.Key)
                               .SelectMany((g, idx) => idx % 2 == 0 ? g.OrderBy(d => d.X) : g.OrderByDescending(d => d.X))
                               .ToList();
            }
            else
            {
                // Any mode other than ZDirection snakes the same way by columns: X groups are
                // taken in ascending order, with Y rising in even-positioned columns and falling
                // in odd ones.
                return diesList.GroupBy(d => d.X)
                               .OrderBy(g => g.Key)
                               .SelectMany((g, idx) => idx % 2 == 0 ? g.OrderBy(d => d.Y) : g.OrderByDescending(d => d.Y))
                               .ToList();
            }
        }
    }
}
