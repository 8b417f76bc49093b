// Priority given to addCanBuildListener: the index the listener is inserted at; higher indexes are asked first.
public enum EListenerConflictLevel
{
    BELOW_NORMAL = 0,
    NORMAL = 1
}
