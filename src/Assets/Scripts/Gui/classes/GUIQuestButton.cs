/*
 * Shows the state of the main player's daily quest on one button. checkIfShow chooses one of three
 * views. A claim-reward view appears when a quest can be claimed. A grey countdown refreshed every
 * second appears while waiting for the next quest. A progress counter and fill bar appear while a
 * quest is running. The button re-evaluates on scene load and on every state change of the daily
 * quest system, to which it subscribes when the main player loads.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Logic;

public class GUIQuestButton : GUISceneActivation 
{	
	public GameObject crownsCounterGO;
	public Image symbol;
	public Image bar;
	public TextMeshProUGUI counterText;
	public TextMeshProUGUI aditionalText;
	public GameObject claimRewardGO;
	public TextMeshProUGUI nextAvaliableText;
	public Image[] goldFoodGemsImgs;
	
	/// <summary>
	/// Time value of the next quest availability, turned into a remaining-seconds countdown by
	/// updateText.
	/// </summary>
	private double nextAvaliableCt;
	
	protected override void Awake()
	{
		base.Awake();
		
		Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerWasLoaded;
	}
	
	public override void sceneLoaded()
	{
		checkIfShow();
	}
	
	
	public void checkIfShow()
	{
		// Stops a countdown left running from an earlier waiting state before the view is rebuilt.
		CancelInvoke();
		
		if(!showInCurrentScene())
		{
			this.gameObject.SetActive(false);
			return;
		}
		
		QuestSys qSys = Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys();
		
		if(qSys.isDisabled())
		{
			this.gameObject.SetActive(false);
			return;
		}

		bool isThereClaimable = qSys.isThereAnyQuestToClaim();
		bool isDoing = qSys.isDoingAQuest();
		bool isWaitingActive = qSys.isWaitingForAnyQuestAvaliable();
		Color c = Color.white;
		
		crownsCounterGO.SetActive(!isThereClaimable);
		claimRewardGO.SetActive(isThereClaimable);
		symbol.enabled = !isWaitingActive;
		bar.enabled = !isWaitingActive;
		nextAvaliableText.gameObject.SetActive(isWaitingActive);
		counterText.gameObject.SetActive(!isWaitingActive && !isThereClaimable);
		aditionalText.gameObject.SetActive(!isWaitingActive && !isThereClaimable);
		
		if(isWaitingActive)
		{
			// Calls updateText now and then once per second until the next CancelInvoke.
			InvokeRepeating("updateText",0,1);
			nextAvaliableCt = Singleton<DataPersistent>.Instance.getMainPlayer().getDailyQuestSys().getQuestGuyHistory().getNextAvailableQuestCt();
			c = new Color(0.5f,0.5f,0.5f,1f);
		}
		else if(isDoing)
		{
			Quest quest = qSys.getCurQuest();
			
			int curVal = quest.getValue();
			int target = quest.getQuestModel().ActionCount;
			
			counterText.text = curVal+"/"+target;
			// Fill is progress over target; for example 3 of 10 actions gives "3/10" and a fill of
			// 0.3.
			bar.fillAmount = (float)curVal/(float)target;
			
			aditionalText.text = TextModel.findByNameAndReplaceLbs(TID.TID_DAILY_QUEST_ADITIONAL_TEXT);
		}
		
		
		// Resource icons are tinted grey only while waiting; every other state resets them to
		// white.
		setColor(c);
		
		this.gameObject.SetActive(true);
	}
	
	private void onPlayerWasLoaded(Player p, bool isMainP)
	{
		if(isMainP)
		{
			DailyQuestSys dQsys = p.getDailyQuestSys();
			dQsys.OnQuestSysStateChanged+= handleOnQuestSysStateChanged;
		}
	}
	
	private void updateText()
	{
		double timeRemainingToNextQuest = SingletonEntity<GlobalTimePlanner>.Instance.remainingTimeSec(nextAvaliableCt);
		nextAvaliableText.text = TimeUtils.getTimeString(timeRemainingToNextQuest, false, 2);
	}
	
	public void setColor(Color color)
	{
		for (int i = 0; i < goldFoodGemsImgs.Length; i++)
		{
			goldFoodGemsImgs[i].color = color;
		}
	}
	
	public void clickInClaimRewardButton()
	{
		GUIManager.Instance.openDialog(GUIManager.Dialogs.DailyBountyDialog);
	}
	
	protected override void OnDestroy()
	{
		// During a reload or quit the listeners are left attached and base cleanup is skipped.
		if(GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
		{
			return;
		}

		base.OnDestroy();
		DataPersistent dp = Singleton<DataPersistent>.Instance;

		dp.OnPlayerWasLoaded -= onPlayerWasLoaded;

		DailyQuestSys dQSys = dp.getMainPlayer().getDailyQuestSys();
		dQSys.OnQuestSysStateChanged -= handleOnQuestSysStateChanged;
	}
	
	/// <summary>
	/// Any state change rebuilds the whole view instead of patching individual parts.
	/// </summary>
	private void handleOnQuestSysStateChanged(QuestSys.State state)
	{
		checkIfShow();
	}
}
