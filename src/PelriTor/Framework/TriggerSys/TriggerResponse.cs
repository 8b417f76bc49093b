// The game's trigger framework (PelriTor.Framework.TriggerSys): what a trigger does once its conditions are met.
namespace PelriTor.Framework.TriggerSys
{
    public abstract class TriggerResponse
    {
        public abstract void fire();

        // A condition counted the fired action: its count so far.
        public virtual void progress(int value)
        {
        }
    }
}
