/*
 * Draws a chapter's quest graph from pre-placed QuestButtonGUI children joined by stretched
 * connector images. It also shows a next-chapter button or, on the last chapter, a message
 * instead. Awake caches the child references and hides the edge template, and init must supply the
 * owning dialog before refreshFields runs. refreshFields sets the title and button sprite, lays
 * out buttons level by level through SpaceDistribution, then builds edges from the positions those
 * buttons received. nextChapter asks for confirmation while a quest is in progress, then tries to
 * advance and has the dialog refresh everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PelriTor.Framework.TriggerSys;

public class GUIChapterInfo : MonoBehaviour
{
	/// <summary>
	/// NUM_COLS * NUM_ROWS (15) only sets the list's initial capacity; the real button count is the
	/// number of children under "Buttons".
	/// </summary>
	private const int NUM_COLS = 3;
	private const int NUM_ROWS = 5;

	private Transform windowBottomRight;
	private Transform windowTopLeft;
	private Button nextChapterButton;
	private IList<QuestButtonGUI> avaliableBtns;
	/// <summary>
	/// Index of the next unused button. resetBtns sets it to 0 and setupButtons advances it, so
	/// after refreshButtons it equals the number of nodes on levels 0 to 3.
	/// </summary>
	private int nextAvalible;
	private GameObject edgeRef;
	private SpaceDistribution gridDistribution;
	private GUIChapterInfoDialog dialog;
	private GameObject nextChapterMessageText;

	private void Awake()
	{
		Transform tr = this.transform;

		this.nextChapterButton = tr.Search<Button>("NextChapterButton");
		this.nextChapterMessageText = tr.Search("NextChapterMessageText").gameObject;

		this.edgeRef = tr.Search("EdgeImage").gameObject;
		// Only the template is hidden; each clone is made visible in setupEdges.
		this.edgeRef.transform.setVisibleRecursive(false);
		getBtnReferences();

		Transform corner01 = tr.Search("BottomLeft"); 
		Transform corner02 = tr.Search("TopRight"); 
		// Initial grid from the corners; refreshButtons replaces it on every refresh.
		gridDistribution = new SpaceDistribution(corner01.getPosition(), corner02.getPosition());
	}

	public void init(GUIChapterInfoDialog dialog)
	{
		this.dialog = dialog;
	}

	public void refreshFields(ChapterPerArea chapterPerArea)
	{
		Chapter chapter = chapterPerArea.getChapter();
		QuestChapterModel chModel = chapter.getChModel();
		dialog.setTitle(TextModel.findByNameAndReplaceLbs(chModel.TitleTID));
		
		string btnSpriteName = chapter.canAdvanceChapter() ?
			"gui_big_green_button" : "gui_big_grey_button";
		// Green when the chapter can advance, grey otherwise; only the sprite is set here.
		nextChapterButton.GetComponent<Image>().sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(btnSpriteName);

		// Buttons must be laid out before edges, because setupEdges reads button positions and
		// nextAvalible.
		refreshButtons(chapter);
		setupEdges(chapter);
	}

	/// <summary>
	/// Sets the content width to 880. When the viewport is taller than the content, it pins the
	/// scroll to the top and disables vertical scrolling; otherwise it enables it.
	/// </summary>
	private void setupScroll()
	{
		RectTransform viewport = transform.Find("Scroll").GetComponent<RectTransform>();
		RectTransform scroll = transform.Find("Scroll/Scrolleable").GetComponent<RectTransform>();

		scroll.GetComponent<UISize>().resize(880f, 0);

		if (viewport.sizeDelta.y > scroll.sizeDelta.y)
		{
			viewport.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
			viewport.GetComponent<ScrollRect>().vertical = false;
		}
		else
		{
			viewport.GetComponent<ScrollRect>().vertical = true;
		}
	}

	/// <summary>
	/// Walks the children backwards, so avaliableBtns[0] is the last child under "Buttons" and
	/// buttons are used in reverse child order.
	/// </summary>
	private void getBtnReferences()
	{
		this.avaliableBtns = new List<QuestButtonGUI>(NUM_COLS * NUM_ROWS);
		Transform btns = this.transform.Search("Buttons");
		int numBtns = btns.childCount;
		while (numBtns-- > 0)
		{
			Transform btnTr = btns.GetChild(numBtns);
			this.avaliableBtns.Add(btnTr.GetComponent<QuestButtonGUI>());
		}
	}

	/// <summary>
	/// Only levels 0 to 3 are fetched, so nodes on any deeper level get no button.
	/// </summary>
	private void refreshButtons(Chapter chapter)
	{
		IList<QuestGraphNode> lvl0 = chapter.getNodesAtLevel(0);
		IList<QuestGraphNode> lvl1 = chapter.getNodesAtLevel(1);
		IList<QuestGraphNode> lvl2 = chapter.getNodesAtLevel(2);
		IList<QuestGraphNode> lvl3 = chapter.getNodesAtLevel(3);

		int maxVertLevels = chapter.getMaxLevels() + 1;
		Transform corner01 = transform.Search("BottomLeft"); 
		Transform corner02 = transform.Search("TopRight"); 

		// Calculate new position with 1st row pushed down
		float widthRemaining = ((corner02.getPosition().y - corner01.getPosition().y) / 4 * 1);
		Vector2 vec2 = corner01.getPosition();
		// widthRemaining is a quarter of the corner height, and the bottom corner moves down by it
		// once per level beyond four. Example: corner y values 0 and 400 give 100; getMaxLevels 4
		// gives maxVertLevels 5 and a bottom of -100. getMaxLevels 3 leaves it at 0, and
		// getMaxLevels 2 moves it up to 100.
		vec2 -= new Vector2(0, widthRemaining* (maxVertLevels - 4));
		gridDistribution = new SpaceDistribution(vec2, corner02.getPosition());
		bool onLastChapter = chapter.isLastChapter();
		// Resetting first restarts nextAvalible and clears buttons left over from the previous
		// chapter.
		resetBtns();
		setupButtons(0, maxVertLevels, lvl0.Count, lvl0, chapter);
		setupButtons(1, maxVertLevels, lvl1.Count, lvl1, chapter);
		setupButtons(2, maxVertLevels, lvl2.Count, lvl2, chapter);
		setupButtons(3, maxVertLevels, lvl3.Count, lvl3, chapter);

		// Setup next chapter button or message
		Vector2 tr;
		GameObject lastChapterObj = onLastChapter ? nextChapterMessageText : nextChapterButton.gameObject;
		nextChapterButton.gameObject.SetActive(!onLastChapter);
		nextChapterMessageText.SetActive(onLastChapter);
		// setupButtons maps level L to row maxVertLevels-(L+1), so row 0 is the deepest level's
		// row. A chapter with exactly 3 levels uses a fixed 5-row grid here; any other uses
		// maxVertLevels rows.
		if (chapter.getMaxLevels() == 3)
		{
			tr = this.gridDistribution.getPos(1, 3, 0, 5); // Position center
		}
		else 
		{
			tr = gridDistribution.getPos (2, 3, 1, maxVertLevels);
		}
		lastChapterObj.transform.setPosition(tr);
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so old edges remain children briefly while the
	/// new ones are added beside them.
	/// </summary>
	private void resetEdges()
	{
		Transform edges = this.transform.Search("EdgeInstances");
		int numEdges = edges.childCount;
		while (numEdges-- > 0)
		{
			GameObject.Destroy(edges.GetChild(numEdges).gameObject);
		}
	}

	/// <summary>
	/// For each used button it collects target positions. A last-level node points to the
	/// next-chapter button, and gets none on the last chapter. Any other node points to the button
	/// of each outgoing edge's destination, found by a linear search over the used buttons. A
	/// destination with no button is skipped.
	/// </summary>
	private void setupEdges(Chapter chapter)
	{
		this.resetEdges();
		SparseGraph<QuestGraphNode, GraphEdge> graph = chapter.getGraph();
		Transform edgesParent = this.transform.Search("EdgeInstances");
		bool onLastChapter = chapter.isLastChapter();

		for (int i = 0; i < this.nextAvalible; i++)
		{
			QuestButtonGUI qb = this.avaliableBtns[i];
			QuestGraphNode qBtnNode = qb.getQuestGraphNode();
			int qBtnNodeId = qBtnNode.getIndex();

			LinkedList<GraphEdge> qBtnNodeAdjs = graph.getEdgesFrom(qBtnNodeId);

			IList<Vector2> posEdgeBtnNode = new List<Vector2>();
			bool isLastLevel = qBtnNode.getLevel() == chapter.getMaxLevels() - 1;
			if (isLastLevel)
			{
				if (!onLastChapter)
				{
					posEdgeBtnNode.Add(this.nextChapterButton.transform.getPosition());
				}
			}
			else
			{
				foreach (GraphEdge ge in qBtnNodeAdjs)
				{
					int destId = ge.getTo();
					for (int j = 0; j < this.nextAvalible; j++)
					{
						int destinationId = avaliableBtns[j].getQuestGraphNode().getIndex();
						if (destinationId == destId)
						{
							posEdgeBtnNode.Add(this.avaliableBtns[j].transform.getPosition());
							break;
						}
					}
				}
			}

			Vector2 posOrigin = qb.transform.getPosition();
			Vector3 upVector3 = new Vector3(0, 0, 1);
			for (int k = 0; k < posEdgeBtnNode.Count; k++)
			{
				var destPos = posEdgeBtnNode[k];
				Vector2 posRelativeToOrigin = destPos - posOrigin;
				float distanceToColocate = posRelativeToOrigin.magnitude;
				// Vector2.Angle is unsigned (0 to 180) against (-1,0): a target straight right
				// gives 180, and straight up or down both give 90.
				float angle = Vector2.Angle (new Vector2 (-1, 0), posRelativeToOrigin.normalized);

				// Add 1 edge
				GameObject go = Object.Instantiate(edgeRef);
				Transform tEdge = go.transform;

				// Each edge is centred on the midpoint and scaled on x by distance / 100, so
				// buttons 250 apart give a scale of 2.5.
				tEdge.setPosition(posOrigin + posRelativeToOrigin / 2);
				tEdge.setScale(distanceToColocate / 100, tEdge.getLocalScaleY(), 1);
				tEdge.Rotate(upVector3, angle);

				// SetParent with one argument keeps the world transform, so the placement above
				// survives reparenting.
				tEdge.SetParent(edgesParent);
				tEdge.setVisibleRecursive(true);

				Image im = tEdge.GetComponent<Image>();
				// The connector is green when the source node is complete, grey otherwise.
				Sprite edgeSprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(qBtnNode.isComplete() ? "gui_quest_green_connector" : "gui_quest_grey_connector");
				im.sprite = edgeSprite;
			}
		}

	}

	private void resetBtns()
	{
		this.nextAvalible = 0;
		for (int i = 0; i < this.avaliableBtns.Count; i++)
		{
			this.avaliableBtns[i].reset();
		}
	}

	/// <summary>
	/// The row is maxVertLevels - (verLevel + 1); with maxVertLevels 5, level 0 lands in row 4 and
	/// level 3 in row 1. If there are more nodes than button children, the indexer throws.
	/// </summary>
	private void setupButtons(int verLevel, int maxVertLevels, int numHNodes, IList<QuestGraphNode> levelNodes, Chapter chapter)
	{
		for (int i = 0; i < levelNodes.Count; i++)
		{
			Vector2 pos = this.gridDistribution.getPos(i, numHNodes, maxVertLevels - (verLevel +1), maxVertLevels);
			QuestButtonGUI qbtn = this.avaliableBtns[this.nextAvalible];
			qbtn.init(levelNodes[i], chapter, pos);
			this.nextAvalible++;
		}
	}
    /// <summary>
    /// While the chapter has a quest in progress, confirmNextChapter runs only as the confirmation
    /// dialog's accept callback; otherwise it runs directly.
    /// </summary>
    public void nextChapter()
	{
		var playerChapter = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea();
		Chapter chapter = playerChapter.getChapter ();
		bool hasQuestInProgress = chapter.isDoingAQuest ();
		if (hasQuestInProgress) {
			GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
			info.oneButton = false;
			info.headerText = TID.TID_TEXT_CONFIRMATION_NEXT_CHAPTER_QUEST_IN_PROGRESS_HEADER;
			info.mainText = TID.TID_TEXT_CONFIRMATION_NEXT_CHAPTER_QUEST_IN_PROGRESS_BODY;
			info.acceptMethod = confirmNextChapter;
			Singleton<BothGUIManager>.Instance.showConfirmationDialog(info);
		}
		else 
		{
			confirmNextChapter ();
		}
	}
	/// <summary>
	/// Redraws through the dialog only when tryAdvanceChapter reports a change; otherwise nothing
	/// is refreshed.
	/// </summary>
	void confirmNextChapter()
	{
		bool chapterChanged = Singleton<DataPersistent>.Instance.getMainPlayer().getChapterPerArea().tryAdvanceChapter();
		if (chapterChanged)
		{
			this.dialog.updateData();
		}
	}
}
