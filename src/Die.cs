/*
 * Holds a die's grid position, fixed at construction, and a payload of type TData that can be
 * replaced.
 */
namespace Mapping.Core
{
    public class Die<TData>
    {
        public int X { get; }
        public int Y { get; }
        public TData Data { get; set; }

        public Die(int x, int y, TData data = default)
        {
            X = x;
            Y = y;
            Data = data;
        }
    }
}
