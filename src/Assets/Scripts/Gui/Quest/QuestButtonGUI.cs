/*
 * Shows one quest node as a map button. init places and reveals it, subscribes to the node's
 * selection and state events, then calls both handlers once to match the node's current values.
 * The background sprite follows the node's state, the icon and title are hidden once the quest is
 * complete, and a click asks the chapter to select the node by index. OnDestroy removes the
 * subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestButtonGUI : MonoBehaviour {

	public Button button;

	public TMPro.TextMeshProUGUI text;

	public Image bgImage;

	public Image selImage;

	public Image iconImage;

	private QuestGraphNode questGraphNode;

	private Chapter chapter;

	void Awake() {
		Transform c = transform;
		// Hidden until init supplies a node.
		reset();
	}

	public void reset() {
		SwapVisibilityHelper.setVisibleRecursive(transform, false);
	}

	public void init(QuestGraphNode questGraphNode, Chapter chapter, Vector2 pos) {
		CSTransform.setPosition(transform, pos);
		SwapVisibilityHelper.setVisibleRecursive(transform, true);
		this.questGraphNode = questGraphNode;
		this.chapter = chapter;
		this.questGraphNode.OnSelectionChanged += onSelectedChangedHandler;
		this.questGraphNode.OnStateChanged += onStateChangedHandler;
		// The handler ignores its index argument, so 0 is passed.
		onSelectedChangedHandler(0, this.questGraphNode.isSelected());
		onStateChangedHandler(this.questGraphNode.getState());
		initBgImage(questGraphNode);
		iniIconImage(questGraphNode);
		initText(questGraphNode);
	}

	private void initBgImage(QuestGraphNode questGraphNode) {
		// States without a branch here, such as DoneOrEmpty and NotDoing, leave the previous
		// sprite in place.
		if (questGraphNode.isAvailable()) {
			bgImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_quest_orange_button");
		} else if (questGraphNode.isNotAvaliable()) {
			bgImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_quest_grey_button");
		} else if (questGraphNode.isDoing()) {
			bgImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_quest_dark_green_button");
		} else if (questGraphNode.isComplete()) {
			bgImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_quest_green_button");
		}
	}

	private void iniIconImage(QuestGraphNode questGraphNode) {
		QuestModel qm = questGraphNode.getQuest().getQuestModel();
		iconImage.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(qm.IconExportName);
		SwapVisibilityHelper.setVisibleRecursive(iconImage.transform, !questGraphNode.isComplete());
	}

	private void initText(QuestGraphNode questGraphNode) {
		// The assignment both sets enabled and tests it, so the title is looked up only when the
		// text is visible.
		if ((text.enabled = !questGraphNode.isComplete())) {
			Quest q = questGraphNode.getQuest();
			QuestModel qm = q.getQuestModel();
			text.text = TextModel.findByNameAndReplaceLbs(qm.TitleTID);
		}
	}

	public void onClick() {
		chapter.selectNodeIndx(questGraphNode.getIndex());
	}

	public void onSelectedChangedHandler(int indx, bool sel) {
		SwapVisibilityHelper.setVisibleRecursive((selImage.transform), sel);
	}

	public void onStateChangedHandler(QuestGraphNode.State state) {
		initBgImage(questGraphNode);
	}

	void OnDestroy() {
		// Null when init never ran, in which case there is nothing to unsubscribe.
		if (questGraphNode != null) {
			questGraphNode.OnSelectionChanged -= onSelectedChangedHandler;
			questGraphNode.OnStateChanged -= onStateChangedHandler;
		}
	}

	public QuestGraphNode getQuestGraphNode() {
		return questGraphNode;
	}
}
