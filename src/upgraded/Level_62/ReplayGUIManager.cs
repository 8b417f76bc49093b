/*
 * Drives the HUD while a stored replay plays. Awake finds the HUD widgets, fills attacker and
 * defender details from the main player's replay log, binds the resource and crown counters to the
 * attack manager, registers for the battle map load and leaves the component disabled. The speed
 * and replay-again buttons act on the same media replay object, and goHome ends the battle before
 * the base handling runs.
 */
using UnityEngine;
using UnityEngine.UI;
using GarnoVik.Replay;

using TMPro;

public class ReplayGUIManager : AttackGUIManager
{
	[HeaderAttribute("ReplayElements")]
	public TextMeshProUGUI _defenderName;
	public TextMeshProUGUI _defenderLevel;
	public Image _defenderLevelBadge;
	public TextMeshProUGUI _defenderTittle;
	public GUIClanBadge _defenderClanBadge;
	public TextMeshProUGUI _attackerName;
	public TextMeshProUGUI _attackerLevel;
    public Image _attackerLevelBadge;
	public TextMeshProUGUI _attacketTittle;
	public GUIClanBadge _attackerClanBadge;
    /// <summary>
    /// Read once in init; the names, levels, honor badges and clan badges all come from it.
    /// </summary>
    ReplayLog _replayLog;
	
	public TextMeshProUGUI _speedButtonText;

	private bool _clickInReplay;

	public ReplayGUIManager()
	{

	}

    void Awake()
	{
        _attackingObjects = transform.Find("AttackingHUD").gameObject;
		_timeCounter = _attackingObjects.GetComponentInChildren<TimeCounter>();
		_timeCounter.init();
		_starCounter = transform.Search<EndDialogDamage>("StarCounter");
		_starCounter.init();
		_attackingObjects.SetActive(false);

		// These lookups overwrite the serialized fields with children found by path, so each path
		// must exist or Awake throws.
		_attackerName = transform.Find ("HUD/Texts/Attacker/NamePlayerText/Text").GetComponent<TextMeshProUGUI>();
		_attackerLevel = transform.Find ("HUD/Texts/Attacker/LevelPlayerText/Text").GetComponent<TextMeshProUGUI>();
        _attackerLevelBadge = transform.Find ("HUD/Texts/Attacker/LevelPlayerText/Background").GetComponent<Image>();
        _attacketTittle = transform.Find ("HUD/Texts/Attacker/PlayerTitle").GetComponent<TextMeshProUGUI>();

        _defenderName = transform.Find ("HUD/Texts/Defender/NamePlayerText/Text").GetComponent<TextMeshProUGUI>();
		_defenderLevel = transform.Find ("HUD/Texts/Defender/LevelPlayerText/Text").GetComponent<TextMeshProUGUI>();
		_defenderLevelBadge = transform.Find ("HUD/Texts/Defender/LevelPlayerText/Background").GetComponent<Image>();
        _defenderTittle = transform.Find ("HUD/Texts/Defender/PlayerTitle").GetComponent<TextMeshProUGUI>();
		
		_attackerClanBadge = transform.Find ("HUD/Texts/Attacker/ClanBadge").GetComponent<GUIClanBadge>();
		_defenderClanBadge = transform.Find ("HUD/Texts/Defender/ClanBadge").GetComponent<GUIClanBadge>();
		
		_speedButtonText = transform.Find("HUD/Buttons/SpeedButton/Text").GetComponent<TextMeshProUGUI>();

        _preBattleTexts = transform.Find("PreBattle").gameObject;

		// init uses the widgets found above, so it must stay after them.
		init(BattleMap.Instance.getAttackManager());

        registerBattleMapLoaded();

        // Disabling the component stops its own per-frame updates until something enables it
        // again.
        this.enabled = false;
    }

	/// <summary>
	/// Registers the attack manager that exists at the moment the battle map scene finishes
	/// loading.
	/// </summary>
	protected override void onBattleMapSceneWasLoadedHandler()
    {
		register(BattleMap.Instance.getAttackManager());
	}
	private void init(BattleManager attackManager)
	{
		_replayLog = DataPersistent.Instance.getMainPlayer().getReplaySys().getMediaReplay().getReplayLog();
		
		this.attackManager = attackManager;
		
		_attackerName.text = _replayLog.getAttackerName();
		_attackerLevel.text = _replayLog.getAttackerLevel().ToString();
        // The honor value selects a model that supplies the badge sprite and an optional title.
        // Its colour parts are stored as 0–255 and divided by 255, so 255, 128, 0 gives about (1,
        // 0.5, 0). An empty title clears the text.
        HonorModel attackerModel = HonorModel.getHonorModel(_replayLog.getAttackerHonor());
        _attackerLevelBadge.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(attackerModel.LevelBadgeExportName);
        _attackerLevelBadge.SetNativeSize();
        if (!string.IsNullOrEmpty(attackerModel.TitleText))
        {
            _attacketTittle.text = TextModel.findByNameAndReplaceLbs(attackerModel.TitleText);
            _attacketTittle.color = new Color(attackerModel.RedColor / 255f, attackerModel.GreenColor / 255f, attackerModel.BlueColor / 255f);
        }
        else
        {
            _attacketTittle.text = string.Empty;
        }
        _attackerClanBadge.setUp(_replayLog.getAtkClanInfo());
        
		// The defender side repeats the attacker steps with the defender's data.
		_defenderName.text = _replayLog.getDefenderName();
		_defenderLevel.text = _replayLog.getDefenderLevel().ToString();
        HonorModel defenderModel = HonorModel.getHonorModel(_replayLog.getDefenderHonor());
        _defenderLevelBadge.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(defenderModel.LevelBadgeExportName);
        _defenderLevelBadge.SetNativeSize();
        if (!string.IsNullOrEmpty (defenderModel.TitleText))
        {
            _defenderTittle.text = TextModel.findByNameAndReplaceLbs(defenderModel.TitleText);
            _defenderTittle.color = new Color(defenderModel.RedColor / 255f, defenderModel.GreenColor / 255f, defenderModel.BlueColor / 255f);
        }
        else
        {
            _defenderTittle.text = string.Empty;
        }
        _defenderClanBadge.setUp(_replayLog.getDefClanInfo());
        
		// The left group includes a crown counter, while the right, enemy-named group covers only
		// the three resources. All counters bind to the same attack manager.
		transform.Find("HUD/Counters/LeftGroup/GoldCounter").gameObject.GetComponent<BattleResourceCounter>().init(attackManager);
		transform.Find("HUD/Counters/LeftGroup/FoodCounter").gameObject.GetComponent<BattleResourceCounter>().init(attackManager);
		transform.Find("HUD/Counters/LeftGroup/StoneCounter").gameObject.GetComponent<BattleResourceCounter>().init(attackManager);
		transform.Find("HUD/Counters/LeftGroup/CrownCounter").gameObject.GetComponent<BattleCrownCounter>().init(attackManager);

        transform.Find("HUD/Counters/RightGroup/GoldCounterEnemy").gameObject.GetComponent<BattleResourceCounter>().init(attackManager);
		transform.Find("HUD/Counters/RightGroup/FoodCounterEnemy").gameObject.GetComponent<BattleResourceCounter>().init(attackManager);
		transform.Find("HUD/Counters/RightGroup/StoneCounterEnemy").gameObject.GetComponent<BattleResourceCounter>().init(attackManager);
		
		// Reset here, so clickInReplayAgain can restart the replay once more.
		_clickInReplay = false;

    }
	
	
	public void clickInSpeed()
	{
		// playFoward returns the new speed multiplier, shown as, for example, "X2".
		float newMult = DataPersistent.Instance.getMainPlayer().getReplaySys().getMediaReplay().playFoward();
		_speedButtonText.text = "X" + newMult;
	}
	
	
	public void clickInReplayAgain()
	{
		// The flag limits restarting to one per init, so repeated clicks do nothing.
		if(!_clickInReplay)
		{
			_clickInReplay = true;
			DataPersistent.Instance.getMainPlayer().getReplaySys().getMediaReplay().playAgain();
		}
	}
	
	public override void goHome ()
	{
		BattleMap.Instance.getAttackManager().getBattleController().endTheBattle();
		base.goHome ();
	}
	
}
