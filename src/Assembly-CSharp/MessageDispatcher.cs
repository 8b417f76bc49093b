/*
 * Routes telegrams to entities by ID, either at once or after a delay. Delayed telegrams wait in
 * one of two priority queues ordered by dispatch time, one on the global clock and one on the
 * battle clock. Update drains each queue against its own clock every frame. Start must run before
 * any dispatch, because it creates the queues.
 */
using UnityEngine;
using C5;

public class MessageDispatcher : Singleton<MessageDispatcher> {

	public const double SEND_MSG_IMMEDIATELY = 0;
	public const int NO_ADDITIONAL_INFO = 0;
	public const int SENDER_ID_IRRELEVANT = 0;
	
	private IPriorityQueue<Telegram> priorityQ;
	private IPriorityQueue<Telegram> priorityQBattle;
	private GlobalTimePlanner golbalTime;
	
	public MessageDispatcher() {
	}

	void Start() {
		this.priorityQ = new IntervalHeap<Telegram>(10, new Telegram.CompareTelegram());
		this.priorityQBattle =  new IntervalHeap<Telegram>(10, new Telegram.CompareTelegram());
		this.golbalTime = SingletonEntity<GlobalTimePlanner>.Instance;
	}

	void Update() {
		this.dispatchDelayedMessages(this.priorityQ, this.golbalTime.nowSec());
		this.dispatchDelayedMessages(this.priorityQBattle, this.golbalTime.battleNowSec());
	}

	/// <summary>
	/// A delay of 0 or less delivers now and returns null. Otherwise the telegram is queued and its
	/// handle is returned for FindMsg or DeleteMsg. A receiver missing at send time drops the
	/// message and returns null.
	/// </summary>
	public IPriorityQueueHandle<Telegram> DispatchMsg(double delay, int sender, int receiver, MessageType msg, object additionalInfo, bool battleMsg = true, bool reciverExtensMonoBeh = true, bool shouldLog = false, bool force = false) {
		if (shouldLog) Debug.Log("DispatchMsg " + msg + " to " + receiver + " in " + delay + "s");
	  	bool sendImmediately = delay <= SEND_MSG_IMMEDIATELY;
		Telegram telegram;
		
		if (reciverExtensMonoBeh) {
			// reciverExtensMonoBeh picks the lookup, getEntityFromID or getEntityFromID2, both
			// here and again at dispatch.
			BaseGameEntity entity = Singleton<EntityManager>.Instance.getEntityFromID(receiver);
			// if ther reciver is null, there is no reason to send a message
			if (entity == null) {
				return null;
			}
			
	  		telegram = new Telegram(SEND_MSG_IMMEDIATELY, sender, receiver, msg, additionalInfo, reciverExtensMonoBeh);
	    	
	  		if (sendImmediately) {
	      		this.Discharge(entity, telegram);
	  		}
		} else {
			Entity entity = Singleton<EntityManager>.Instance.getEntityFromID2(receiver);
	  		telegram = new Telegram(SEND_MSG_IMMEDIATELY, sender, receiver, msg, additionalInfo, reciverExtensMonoBeh);
			
	  		// if ther reciver is null, there is no reason to send a message
			if (entity == null) {
				return null;
			}
			
	  		if (sendImmediately) {
	      		this.Discharge(entity, telegram);
	  		}
		}
		
		if (!sendImmediately) {
			IPriorityQueueHandle<Telegram> handler = null;
			if (battleMsg) {
	  			// Example: a delay of 2 at battle time 10 gives dispatchTime 12, delivered on the
	  			// first Update where battleNowSec() exceeds 12.
	  			telegram.dispatchTime = this.golbalTime.battleNowSec() + delay;
		  		priorityQBattle.Add(ref handler, telegram);
			} else {
	  			telegram.dispatchTime = this.golbalTime.nowSec() + delay;
				priorityQ.Add(ref handler, telegram);
			}
			return handler;
		}
		return null;
	}

	public void dispatchDelayedMessages(C5.IPriorityQueue<Telegram> queue, double currentTime) {
	  // Stops at the first telegram not yet due, or at one whose dispatchTime is 0 or less. The
	  // receiver is looked up again, and the telegram is removed even if the receiver is gone.
	  while (queue.Count != 0 && queue.FindMin().dispatchTime < currentTime && queue.FindMin().dispatchTime > 0) {
	      	Telegram telegram = queue.FindMin();
				
			if (telegram.reciverExtensMonoBeh) {
	      		BaseGameEntity entity = Singleton<EntityManager>.Instance.getEntityFromID(telegram.receiver);
				if (entity != null) {
					this.Discharge(entity, telegram);
				}
			} else {
	      		Entity entity = Singleton<EntityManager>.Instance.getEntityFromID2(telegram.receiver);
				if (entity != null) {
					this.Discharge(entity, telegram);
				}
			}
			queue.DeleteMin();
		}
    }

	private void Discharge(BaseGameEntity receiver, Telegram telegram) {
		// The result of handleMessage is not acted on.
		if (!receiver.handleMessage(telegram)) {
	   	}
	}
	
	private void Discharge(Entity receiver, Telegram telegram) {
		if (!receiver.handleMessage(telegram)) {
	   	}
	}

	public bool FindMsg(IPriorityQueueHandle<Telegram> telegramHandler, ref Telegram t) {
		// The battle queue is searched first.
		if (this.priorityQBattle.Find(telegramHandler, out t)) return true;
		return this.priorityQ.Find(telegramHandler, out t);
	}
	
	public Telegram DeleteMsg(IPriorityQueueHandle<Telegram> telegramHandler, bool battleMsg) {
		// battleMsg must name the queue the telegram was added to.
		if (battleMsg) {
	  		return this.priorityQBattle.Delete(telegramHandler);
		} else {
	  		return this.priorityQ.Delete(telegramHandler);
		}
	}
}
