namespace Mapping.Core;

public enum SortMode
{
    //先同y 再x
    ZDirection,

    //先同x 再y
    NDirection
}
