/*
 * Abstract base for quest buttons tied to the main player's per-area chapter quests. It listens
 * for scene loads and for the main player's load. On that load it caches the ChapterPerArea and
 * routes every quest start, cancel, claim, progress and completion event into the subclass's
 * setupButton. It can also play a one-shot drop-in animation the next time the map scene loads.
 */
using UnityEngine;
using Logic;
using Cocos2D;

public abstract class GUIQuestBtn : GUISceneActivation
{
	/// <summary>
	/// One-shot flag set through setAnimateWhenShow and cleared by the next map scene load.
	/// </summary>
	private bool animateWhenShow;

	/// <summary>
	/// Stays null until the main player's load event fires; subclasses read it in checkVisibility
	/// and setupButton.
	/// </summary>
	protected ChapterPerArea chPerArea;

	protected override void Awake()
	{
		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoadedHandler;
		Singleton<SceneManager>.Instance.OnMapSceneWasLoaded += onMapSceneWasLoaded;
		Singleton<SceneManager>.Instance.OnQuestGuySceneWasLoaded += onQuestGuySceneWasLoadedHandler;

		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerWasLoaded;
	}

	protected void onQuestClaimed(Quest q)
	{
		setupButton();
	}

	protected void onQuestCancel(Quest q)
	{
		setupButton();
	}

	protected void onQuestStart(Quest q)
	{
		setupButton();
	}

	private void onQuestGuySceneWasLoadedHandler()
	{
		SwapVisibilityHelper.setVisibleRecursive(this.transform,false);
	}

	private void onPlayerWasLoaded(Player p, bool isMainP)
	{
		if(isMainP)
		{
			this.chPerArea = p.getChapterPerArea();
			QuestSys qSys = this.chPerArea.getQuestSys();
			qSys.OnQuestClaimed += onQuestClaimed;
			qSys.OnQuestCancel += onQuestCancel;
			qSys.OnQuestStart += onQuestStart;
			qSys.OnQuestProgressChanged += refreshHandler;
			qSys.OnQuestCompleted += refreshHandler;
		}
	}

	private void refreshHandler (Quest quest)
	{
		setupButton();
	}

	private void onBattleMapSceneWasLoadedHandler()
	{
		// The battle map load event is used only to refresh while in the village.
		if(Singleton<SceneManager>.Instance.isVillage())
		{
			setupButton();
		}
	}

	protected override void OnDestroy()
	{
		if(GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
		{
			return;
		}

		Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoadedHandler;
		Singleton<SceneManager>.Instance.OnMapSceneWasLoaded -= onMapSceneWasLoaded;
		Singleton<SceneManager>.Instance.OnQuestGuySceneWasLoaded -= onQuestGuySceneWasLoadedHandler ;

		// Quest listeners are removed only when a main player exists, since they were attached
		// only for the main player.
		if( Singleton<DataPersistent>.Instance.getMainPlayer() != null )
		{
			QuestSys qSys = chPerArea.getQuestSys();
			qSys.OnQuestProgressChanged -= refreshHandler;
			qSys.OnQuestCompleted -= refreshHandler;
			qSys.OnQuestStart -= onQuestStart;
			qSys.OnQuestClaimed -= onQuestClaimed;
			qSys.OnQuestCancel -= onQuestCancel;
		}
	}

	protected abstract void checkVisibility();
	
	protected abstract void setupButton();
	
	private void onMapSceneWasLoaded ()
	{
		setupButton();
		if(animateWhenShow)
		{
			// Cleared before playing so the animation runs for a single map load.
			animateWhenShow = false;
			playAnim();
		}
	}

	public void setAnimateWhenShow(bool animate)
	{
		animateWhenShow = animate;
	}
	
	public void playAnim()
	{
		// Starts the button 40 units along y from its rest position, hidden. After 0.2 s it fades
		// in over 0.2 s while sliding back over the same 0.2 s. For example, a button at (100,200)
		// starts at (100,240) and returns to (100,200).
		Vector2 deltaDown = new Vector2(0,40);
		Vector2 posInit = CSTransform.getPosition(this.transform);
		Vector2 posDown = posInit + deltaDown;
		
		CSTransform.setPosition(this.transform, posDown);
		
		CanvasGroup cg = this.GetComponent<CanvasGroup>();

		CCActionManager.Instance.AddAction(new CCSequence( new CCActionFadeOutCanvasGroup(0,1,0) , new CCDelayTime(0.2f), new CCActionFadeInCanvasGroup(0.2f,0,1)), cg, false);
		CCActionManager.Instance.AddAction(new CCSequence( new CCDelayTime(0.2f), new CCMoveTo(0.2f, posInit)), this.transform, false);
	}
}
