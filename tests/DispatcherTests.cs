/*
 * Checks that a telegram sent through the MessageDispatcher with a one-second delay reaches its
 * registered entity only after that much frame time. One bare GameObject carries the time planner,
 * the entity manager and the dispatcher. A small Entity subclass records the message type of each
 * telegram it is handed.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Entity messages: a delayed telegram waits in the dispatcher's queue until its time has come.
public class DispatcherTests
{
    /// <summary>
    /// Keeps every handled telegram's message type in arrival order, so the test can check both
    /// whether it arrived and when.
    /// </summary>
    class Listener : Entity
    {
        public List<MessageType> received = new List<MessageType>();
        public Listener(int id) : base(id) { }
        public override bool handleMessage(Telegram telegram)
        {
            received.Add(telegram.msg);
            return true;
        }
    }

    [Fact]
    public void DelayedMessageArrivesOnlyAfterItsDelay()
    {
        Host.Reset();
        var game = new GameObject("Game");
        game.AddComponent<GlobalTimePlanner>();
        game.AddComponent<EntityManager>();
        game.AddComponent<MessageDispatcher>();
        Host.RunFrames(1, 0.1f);
        var listener = new Listener(42);
        Singleton<EntityManager>.Instance.registerEntity(listener);

        // The delay is 1.0 and the receiver id 42 matches the listener. Five 0.1 s frames then
        // total 0.5 s, under the delay, so nothing has arrived yet.
        Singleton<MessageDispatcher>.Instance.DispatchMsg(1.0, 0, 42, MessageType.Msg_PathReady, null, false, false);
        Host.RunFrames(5, 0.1f);
        Assert.Empty(listener.received);

        // Ten more frames bring the time since sending to 1.5 s, past the delay, so exactly one
        // Msg_PathReady arrives.
        Host.RunFrames(10, 0.1f);
        Assert.Equal(new[] { MessageType.Msg_PathReady }, listener.received);
    }
}
