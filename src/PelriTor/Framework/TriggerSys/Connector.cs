// The game's trigger framework (PelriTor.Framework.TriggerSys): how a trigger joins its conditions.
namespace PelriTor.Framework.TriggerSys
{
    public enum Connector
    {
        AND,
        OR
    }
}
