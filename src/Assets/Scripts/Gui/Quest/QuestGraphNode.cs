/*
 * Holds a quest, its display state, a selection flag and a level for one node of the quest graph,
 * and raises an event whenever state or selection is set, even when the value is unchanged.
 */
using UnityEngine;

public class QuestGraphNode : GraphNode {

    public enum State {
        DoneOrEmpty,
        NotDoing,
        Doing,
        Complete,
        Available,
        NotAvaliable
    }

	private Quest quest;

	/// <summary>
	/// The constructor does not set this, so a new node starts as DoneOrEmpty, the enum's first
	/// value.
	/// </summary>
	private State state;

	private bool selected;

	public delegate void SelectionChanged(int indx, bool selected);
	public event SelectionChanged OnSelectionChanged;

	public delegate void StateChanged(State state);
	public event StateChanged OnStateChanged;

	private int level;

	public QuestGraphNode(Quest q, int indx)
		: base(indx) {
		this.quest = q;
		this.selected = false;
	}

	public bool isDone() {
		return state == State.DoneOrEmpty;
	}

	public bool isDoing() {
		return state == State.Doing;
	}

	public bool isComplete() {
		return state == State.Complete;
	}

	public bool isAvailable() {
		return state == State.Available;
	}

	public bool isNotAvaliable() {
		return state == State.NotAvaliable;
	}

	public bool isSelected() {
		return selected;
	}

	public State getState() {
		return state;
	}

	public int getLevel() {
		return level;
	}

	public void setLevel(int level) {
		this.level = level;
	}

	public void setState(State state) {
		this.state = state;
		if (OnStateChanged != null) {
			OnStateChanged(state);
		}
	}

	public Quest getQuest() {
		return quest;
	}

	public void setSelected(bool selected) {
		this.selected = selected;
		if (OnSelectionChanged != null) {
			// index is inherited from GraphNode and set through the base constructor.
			OnSelectionChanged(index, selected);
		}
	}
}
