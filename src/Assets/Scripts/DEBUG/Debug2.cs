// Debug log channel that the debug tools import as Debug2.
namespace CoreLog
{
    public static class Debug2
    {
    }
}
