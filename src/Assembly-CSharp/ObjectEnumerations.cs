/// <summary>
/// Declares a single enumeration value, type_health, whose underlying integer is 0.
/// </summary>
public enum ObjectEnumerations
{
    type_health
}
