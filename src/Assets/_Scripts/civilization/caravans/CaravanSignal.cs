/*
 * Drives the signal icon shown above a caravan: it picks a sprite by caravan type and loot, stays
 * hidden until the caravan finishes moving, and tints itself red when the player cannot take what
 * the caravan carries. On Start it finds its Caravan in a parent and subscribes to the caravan's
 * own events. It also subscribes to inventory or resource changes, depending on the cart TID.
 * These subscriptions are undone when the caravan or this component is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CaravanSignal : MonoBehaviour{
    
    Image _image;
    Caravan _caravan;

	void Start()
    {
		_caravan = GetComponentInParent<Caravan> ();
        _image = GetComponent<Image>();

		// Listeners must be in place before initialGraphic hides the object, since only
		// OnFinishMovement makes it visible again.
		registerAllListeners ();
		initialGraphic ();
	}

	protected void registerAllListeners()
	{
		_caravan.OnDestroy += onDestroyCaravan;
		_caravan.OnFinishMovement += onFinishMovement;
		_caravan.OnFinishCollect += onFinishCollect;

		switch (_caravan._model.TID)
        {
		case TID.TID_CHEST_UNITS_KART:
		case TID.TID_CHEST_BUILDING_KART:
			DataPersistent.Instance.getMainPlayer().getItemInventory().OnItemChange += changeInInventory;
			break;
		case TID.TID_RESOURCE_KART:
			ResourceManager resourceManager = DataPersistent.Instance.getMainPlayer().getResourceM();
			// Only gold and food changes trigger a recolour; gem changes do not.
			resourceManager.addListener (EResource.GOLD, new ResourceManager.ResourceListener(changeInResource));
			resourceManager.addListener (EResource.FOOD, new ResourceManager.ResourceListener(changeInResource));
			break;
		case TID.TID_SUPPORT_ARMY_KART:
            break;
		}
	}

	void initialGraphic()
    {
		//Select sprite depending of the kind of caravan.
		switch (_caravan._model.TID)
        {
		case TID.TID_CHEST_UNITS_KART:
		case TID.TID_CHEST_BUILDING_KART:
			_image.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite ("gui_chest_signal");
			break;
		case TID.TID_RESOURCE_KART:
			checkResourceGraphic();
			break;
		case TID.TID_SUPPORT_ARMY_KART:
            _image.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite("gui_collect_troops_signal");
            break;
		}

        _image.SetNativeSize();
        setShow (false);
	}

	void checkResourceGraphic()
	{
        // The sprite depends on which loot amounts are non-zero. Gold, food and gems together pick
        // the three-resource sprite, gold and food the food-gold sprite, gold without food the
        // gold sprite, and food without gold the food sprite. Any other mix falls to the gem
        // sprite.
        string spriteName = string.Empty;
        if(_caravan.getResourceLoot(EResource.GOLD) != 0)
        {
            if (_caravan.getResourceLoot(EResource.FOOD) != 0)
            {

                if (_caravan.getResourceLoot(EResource.GEMS) != 0)
                {
                    spriteName = "gui_collect_food_gold_gem_signal";
                }
                else
                {
                    spriteName = "gui_collect_food_gold_signal";
                }
            }
            else
            {
                spriteName = "gui_collect_gold_signal";
            }
        }
        else if (_caravan.getResourceLoot(EResource.FOOD) != 0)
        {
            spriteName = "gui_collect_food_signal";
        }
        else
        {
            spriteName = "gui_collect_gem_signal";
        }

        _image.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.getGUISprite(spriteName);
        // Recomputes the tint right after the sprite change; the arguments are not read.
        changeInResource(0, 0);
	}
	       
	void setShow(bool showSignal)
	{
		gameObject.SetActive (showSignal);
	}

	void setGraphic(Sprite sp)
	{
		_image.sprite = sp;
	}

	void setColor(Color color)
	{
		if (_image.color != color) 
		{
			_image.color = color;
		}
	}

	void onFinishMovement()
	{
		setShow (true);
	}

	void onDestroyCaravan()
    {
        setShow (false);

		ResourceManager resourceManager = DataPersistent.Instance.getMainPlayer().getResourceM();
        // The inventory handler below is removed unconditionally, which C# event removal allows
        // even when it was never added.
        if (_caravan!=null && !_caravan.isTreasureCaravan ())
        {
            resourceManager.removeListener(EResource.GOLD, changeInResource);
            resourceManager.removeListener(EResource.FOOD, changeInResource);
        }
        
		DataPersistent.Instance.getMainPlayer().getItemInventory().OnItemChange -= changeInInventory;
        
		if (_caravan != null) {
			_caravan.OnDestroy -= onDestroyCaravan;
			_caravan.OnFinishMovement -= onFinishMovement;
			_caravan.OnFinishCollect -= onFinishCollect;
		}
	}

    void OnDestroy()
    {
        // During a reload or application quit, the cleanup is skipped.
        if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
        {
            return;
        }
        onDestroyCaravan();
        
    }

	void onFinishCollect()
	{
        // A caravan being removed keeps its sprite.
        if (!_caravan.isBeingRemoved())
        {
            checkResourceGraphic();
        }
    }

	void changeInResource(int current, int max)
	{
		ResourceManager resourceManager = DataPersistent.Instance.getMainPlayer().getResourceM();
		//Hay que comprobar que comyunidad solamente hay que cambiar el color rojo cuando los tres recursos esntan llenos
		//Si uno falta uno libre, al hacer tap se puede llevar recursos

		Dictionary<EResource, bool> listFull = new Dictionary<EResource, bool> ();
		// Fills the full-flag for enum values 0 to 7 by casting each integer to EResource.
		for (int i = 0; i < 8; ++i)
		{
			EResource resource = (EResource)i;
			listFull.Add (resource, resourceManager.isFull (resource));
		}

		// White when any loot resource other than NONE still has room (the loop breaks on the
		// first one), red when all checked ones are full; empty loot keeps the starting true and
		// stays white.
		bool goldOrFood = true;
		foreach (KeyValuePair<EResource, int> pair in _caravan.getLoots ()) 
        {
            if(pair.Key == EResource.NONE)
            {
                continue;
            }
            if (listFull.TryGetValue (pair.Key, out goldOrFood))
            {
                goldOrFood = !goldOrFood;
                if (goldOrFood)
                {
                    break;
                }
            }
		}
        
        if (goldOrFood)
        {
            setColor(Color.white);
        } else
        {
            setColor(Color.red);
        }
        
    }

	void changeInInventory(int index, Item item)
	{
		// Chest caravans turn red while the item inventory is full, since collecting them is
		// refused then.
		if (DataPersistent.Instance.getMainPlayer().getItemInventory().isFull ()) 
		{
			setColor (Color.red);
		} 
		else 
		{
			setColor (Color.white);  	
		}
	}
}
