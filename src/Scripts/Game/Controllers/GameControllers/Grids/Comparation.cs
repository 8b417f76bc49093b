// How a measured value is compared with a limit.
public enum Comparation
{
    equal,
    greater,
    lessOrEqual
}
