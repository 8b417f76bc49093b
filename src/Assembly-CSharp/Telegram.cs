/*
 * Value-type message with sender and receiver IDs, a type, an optional payload and a dispatch
 * time. Its nested comparer orders telegrams by dispatch time for the dispatcher's priority
 * queues.
 */
using System.Collections.Generic;

public struct Telegram {
    private const double smallestDelay = 0.25f;
    public int          sender;
    public int          receiver;
    public MessageType  msg;
    /// <summary>
    /// message time in seconds
    /// </summary>
    public double       dispatchTime;
    public object       extraInfo;
	public bool 		reciverExtensMonoBeh;

    public Telegram(double time, int sender, int receiver, MessageType msg, object info, bool reciverExtensMonoBeh) {
        this.dispatchTime = time;
        this.sender = sender;
        this.receiver = receiver;
        this.msg = msg;
        this.extraInfo = info;
		this.reciverExtensMonoBeh = reciverExtensMonoBeh;
    }
	
	/// <summary>
	/// Leaves reciverExtensMonoBeh unchanged.
	/// </summary>
	public void init(double time, int sender, int receiver, MessageType msg, object info = null) {
        this.dispatchTime = time;
        this.sender = sender;
        this.receiver = receiver;
        this.msg = msg;
        this.extraInfo = info;
	}

	public override string ToString() {
		// extraInfo is printed as an empty string, not its value.
		return string.Format("[Telegram: smallestDelay={0}, sender={1}, receiver={2}, msg={3}, dispatchTime={4}, extraInfo={5}]", smallestDelay, sender, receiver, msg, dispatchTime, string.Empty);
	}
	
	 internal class CompareTelegram : IComparer<Telegram> {
	  	public int Compare(Telegram x, Telegram y) {
	    	// Never returns 0. A tie counts as greater in both directions, so telegrams with equal
	    	// times have no fixed order.
	    	return (x.dispatchTime >= y.dispatchTime) ? 1: -1;
		}
	}
}
