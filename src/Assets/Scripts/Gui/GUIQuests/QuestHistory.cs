/*
 * Tracks one round of quests and when the next completed slot becomes available again, packing
 * selection and completion into one byte. Bits 0 and 1 hold the selected index, bit 2 flags that a
 * quest is in progress, and bits 3 through 7 flag completed quests, so indices 0 to 4 fit.
 * Completed slots free up one per period of NEXT_QUEST_AVAILABLE_HOURS, counted from
 * nextAvaliableCt.
 */
using System;
using UnityEngine;

public class QuestHistory {

	public const byte NONE = 0;

	private QuestModel[] questRound;

	private int nextAvaliableCt;

	private byte questInfo;

	public QuestHistory(QuestModel[] questRound, byte questInfo, int nextQuestAvaliable) {
		this.questInfo = questInfo;
		this.nextAvaliableCt = nextQuestAvaliable;
		this.questRound = questRound;
	}

	public int getSelected() {
		const byte TRUE = 4;
		bool hasAnyQuest = (questInfo & TRUE) == TRUE;
		if (hasAnyQuest) {
			const byte FALSE = 3;
			return questInfo & FALSE;
		}
		return -1;
	}

	public void setSelected(int indx) {
		const byte CLEAR_TO_EXCEPT = 248;
		// 248 clears bits 0 to 2, dropping the old index and the in-progress flag while keeping
		// the completion bits. For indx 2 the byte gains 2 | 4, which is 6, and getSelected then
		// returns 6 & 3 = 2.
		questInfo = (byte)(questInfo & CLEAR_TO_EXCEPT);
		if (indx >= 0) {
			byte e = (byte)indx;
			const byte TRUE = 4;
			e |= TRUE;
			questInfo |= e;
		}
	}

	public void completeCurrentQuest() {
		int indx = getSelected();
		const byte FIRST = 3;
		// Addition binds tighter than the shift, so this is 1 << (3 + indx); indx 1 sets bit 4,
		// value 16.
		byte e = (byte) (1 << FIRST + indx);
		questInfo |= e;
	}

	public void setupNextTimeAvaliable() {
		nextAvaliableCt = (int)SingletonEntity<GlobalTimePlanner>.Instance.nowSec() + getAvailableFreqSec();
	}

	public void cancelCurrentQuest() {
		const byte CLEAR_TO_EXCEPT = 248;
		questInfo = (byte)(questInfo & CLEAR_TO_EXCEPT);
	}

	public bool isDoingAQuest() {
		const byte CURRENT = 4;
		return (questInfo & CURRENT) == CURRENT;
	}

	public bool isComplete(int indx) {
		if (indx >= questRound.Length) {
			throw new UnityException("Index cannot be greater than len!");
		}
		const byte FIRST = 3;
		byte e = (byte) (1 << FIRST + indx);
		return (questInfo & e) == e;
	}

	public void setComplete(int indx, bool complete) {
		if (indx >= questRound.Length) {
			throw new UnityException("Index cannot be greater than len!");
		}
		byte single = (byte) (1 << indx + 3);
		if (complete) {
			questInfo |= single;	
		} else {
			byte nSingle = (byte)~single;
			questInfo &= nSingle;
		}
	}

	public int getAvailableCount() {
		int max = getMaxCount();
		return max - getCompleteCount();
	}

	public int getCompleteCount() {
		int c = 0;
		for (int i = 0; i < questRound.Length; ++i) {
			if (isComplete(i)) {
				c++;
			}
		}
		return c;
	}

	public int getMaxCount() {
		return questRound.Length;
	}

    public bool resetQuestsComplete() {
		int numComplete = getCompleteCount();
		bool removedComplete = false;
		if (numComplete > 0) {
			int availableFreqSec = getAvailableFreqSec();
			double now = SingletonEntity<GlobalTimePlanner>.Instance.nowSec();
			int selected = getSelected();
			int i = 0;
			// Each period that has passed clears one completed quest and pushes the next time
			// forward by one period. The inner scan resumes from i and wraps, so slots are freed
			// in rotating order.
			while (now - getNextAvailableQuestCt() > 0 && numComplete > 0) {
				addSecToNextAvailableQuest(availableFreqSec);
				int j = questRound.Length;
				while (j-- > 0) {
					if (isComplete(i)) {
						bool isSelected = isComplete(selected);
						removedComplete = true;
						setComplete(i, false);
						numComplete--;
						break;
					}
					i = (i + 1) % questRound.Length;
				} 
			}
			if (numComplete == 0) {
				setSecToNextAvailableQuest(0);
			}
		}
		return removedComplete;
	}

	public int calculateAvailableCount() {
		int max = getMaxCount();
		int available = max - getCompleteCount();
		if (available == max) {	
			return available;
		}
		int available_freq = getAvailableFreqSec();
		int now = (int)SingletonEntity<GlobalTimePlanner>.Instance.nowSec();
		int next_ts = getNextAvailableQuestCt();
		// Counts started periods past the next time, rounding up. With 1 of 3 complete, a 3600
		// second period and diff 4000, rest is 2, and available 2 + 2 is capped at 3.
		int diff = now - next_ts;
		if (diff > 0) {
			int rest = diff / available_freq;
			rest = (diff % available_freq == 0 ? rest : rest + 1);
			available += rest;
			available = (available > max ? max : available);
		}
		return available;
	}

	public void addSecToNextAvailableQuest(int sec) {
		this.nextAvaliableCt += sec;
	}

	public void setSecToNextAvailableQuest(int ct) {
		this.nextAvaliableCt = ct;
	}

	public int getNextAvailableQuestCt() {
		return nextAvaliableCt;
	}

	public static int getAvailableFreqSec() {
		const string NEXT_QUEST_AVAILABLE_HOURS = "NEXT_QUEST_AVAILABLE_HOURS";
		var gm = GlobalsModel.FindByName(NEXT_QUEST_AVAILABLE_HOURS);
		return gm.NumberValue * 3600;
	}

	public void setQuestRound(QuestModel[] questR) {
		this.questRound = questR;
	}

	public QuestModel[] getQuestRound() {
		return questRound;
	}

	public byte getQuestInfo() {
		return questInfo;
	}
}
