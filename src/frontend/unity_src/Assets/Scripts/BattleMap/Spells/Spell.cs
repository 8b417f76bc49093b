/*
 * Abstract base for battle-map spells. init assigns a fresh ID, stores the model, center and
 * optional target, and records the spell in a static SharedSpells registry used by all spells. If
 * the target already carries a spell with the same TID, the older spell's trigger is flagged for
 * removal. A GameTrigger set through setTrigger drives the spell: its trigger event calls the
 * overridable onTriggerHandler. Its removal event unsubscribes the handlers and drops the registry
 * entry, and by default it also destroys the GameObject.
 */
using UnityEngine;
using System;
using static Utils;
using GarnoVik.Loading;

// General class that holds Spell's information.
// It only declares base functions and variables.
public abstract class Spell : BattleMapGameEntity
{
	public SpellModel spellModel;
	
	// triggers
	protected GameTrigger gameTrigger; // This object represents the Spell's model regions of influence
	
	// targeted entity
	protected BattleMapGameEntity target;

	// Destroy this spell when its trigger is removed
	private bool destroyWhenTriggerDestroys = true;
	
	protected Spell() : base() 
	{
	}
	
	// Spells currently affecting each entity
	protected static SharedSpells sharedSpells = new SharedSpells();
	
	/************************************************************************************************************
	 * START INIT CODE
	 ************************************************************************************************************/
	// spellModel
	public virtual bool init(BattleMap world, SpellModel spellModel, Point centerCell, BattleMapGameEntity entityTarget)
	{
		init(AdminID.getNextValidID(), world);

		target = entityTarget;

		this.spellModel = spellModel;
		this.centerCell = centerCell;
	
		state = Status.alive;

		if(target != null)
		{
			Spell prevSpell = sharedSpells.findSpellEqualAffectOnEntity(this, target.getID());

			if(prevSpell != null)
			{
				// Dereferences the previous spell's gameTrigger, so that spell must have had
				// setTrigger called.
				prevSpell.gameTrigger.setToBeRemovedFromGame();

				// Override spell
				sharedSpells.overrideEffectFromEntity(this, target.getID());
			}

			// Apply effect on entity
			sharedSpells.applyEffectOnEntity(this, target.getID());
		}

		// Called last so the model, center and target are already set.
		BattleMapGameEntity.onSpellSpawn(this);
		
		return true;
	}
	
	public void setTrigger(GameTrigger gameTrigger)
	{
		this.gameTrigger = gameTrigger;
		// Call once per trigger; each call adds another subscription to both events.
		registerHandlers();
	}
	
	private void registerHandlers()
	{
		gameTrigger.OnTrigger += onTriggerHandler;
		gameTrigger.OnRemoveTrigger += onRemoveTriggerHandler;
	}
	
	protected virtual void onRemoveTriggerHandler()
	{
		// gameTrigger is null when clear runs on a spell that never got a trigger.
		if(gameTrigger != null)
		{
			gameTrigger.OnRemoveTrigger -= onRemoveTriggerHandler;
			gameTrigger.OnTrigger -= onTriggerHandler;
		}

		if(target!= null)
		{
			sharedSpells.removeEffectFromEntity(this, target.getID());
		}

		// True by default; setDestroyWhenTriggerDestroys(false) keeps the GameObject after its
		// trigger is removed.
		if(destroyWhenTriggerDestroys)
		{
			GameObject.Destroy(this.gameObject);
		}
	}
	
	void OnDestroy()
	{
        if(StartGameFlow.reLoading || GameApplication.quitting)
            return;

		GenericSpriteRendererCtrl gsrc = myTransform.Search<GenericSpriteRendererCtrl>("Range");
		
		if(gsrc != null)
		{
			gsrc.removeAllActions();
		}
	}

	protected void setDestroyWhenTriggerDestroys(bool des)
	{
		destroyWhenTriggerDestroys = des;
	}
	
	/************************************************************************************************************
	 * END INIT CODE
	 ************************************************************************************************************/
	protected virtual void onTriggerHandler(BattleMapGameEntity mapGameEntity) {}
	
	public virtual bool isValidSpellForEntity(BattleMapGameEntity entity)
	{
		// Delegates to the trigger, so this throws if setTrigger has not run.
		return gameTrigger.isValidTriggerForEntity(entity);
	}
	
	public virtual void triggerAgain(int entityID)
	{
		Debug.LogWarning("Override GameTrigger::TriggerAgain()");
	}
	
	public void isAct(int entityID)
	{
		Debug.LogWarning("Override GameTrigger::isAct()");
	}
	
	public void clear()
	{
		// Same teardown as trigger removal, including destroying the GameObject when enabled.
		onRemoveTriggerHandler();
	}
	
	public void addBlinkBehavior() 
	{
		GenericSpriteRendererCtrl gsrc = myTransform.Search<GenericSpriteRendererCtrl>("Range");
		
		customizationSys.addGenericSpriteRendererCtrl("range", gsrc);
		
		// Blink span is StartDelay plus DurationActive plus 3, e.g. 1 + 5 + 3 = 9, with 3 blinks.
		float blinkTime = spellModel.StartDelay + spellModel.DurationActive;
		float lastAlpha = 3.0f;
		int numberOfBlink = 3;
		
		setCustommizationBlinkBy("range", blinkTime + lastAlpha, 1.0f, numberOfBlink, true);
	}
	
	public void addTransparentBehavior(float fadeTime) 
	{
		GenericSpriteRendererCtrl gsrc = myTransform.Search<GenericSpriteRendererCtrl>("Range");

		if(gsrc != null)
		{
			customizationSys.addGenericSpriteRendererCtrl("range", gsrc);

			gsrc.fadeTo(fadeTime, 0.0f);
		}
	}
	
	// All common messages	
	public override bool handleMessage(Telegram msg) 
	{		
		switch(msg.msg)  
		{
			case MessageType.Msg_YouKillMe:
			{
				// The sender is looked up as an entity; only a Building sender notifies the
				// attacker team, and every case returns handled.
				BattleMapGameEntity killer = (BattleMapGameEntity)Singleton<EntityManager>.Instance.getEntityFromID(msg.sender);
				
				// when it's a spell, it's not counted
				if(killer is Building)
				{
					battleMap.getAttackerTeam().notifyTeamOfBuildingRemoval((Building)killer, null);
				}

				return true;
			}
			
			case MessageType.Msg_DestroyEntity:
				Destroy(gameObject);
				
				return true;
			
			default: 
				break;
		}
		
		return false;
	}
	
	public BattleMapGameEntity getTarget()
	{
		return target;
	}

	// restart all shared spells
	// don't destroy each spell individually because triggers are still alive
	public static void clearShared()
	{
		sharedSpells.clear();
	}
	
	public override ICommonModel getCommonModel()
	{
		return spellModel;
	}
}
