// What a FloatingElement shows: a text, a critical-hit text or an image.
public enum FloatingElementType
{
    TEXT,
    CRITICAL_TEXT,
    IMAGE
}
