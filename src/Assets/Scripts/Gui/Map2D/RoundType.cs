// How a shown value is rounded.
public enum RoundType
{
    UP,
    DOWN
}
