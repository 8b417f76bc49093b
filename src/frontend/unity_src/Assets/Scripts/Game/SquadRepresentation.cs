/*
 * Builds a GameObject whose child sprites show a squad formation heading from one point toward
 * another, and animates them. create adds the component and lays out the squad: it joins army and
 * support army, optionally adds one flag carrier, and spawns one sprite per
 * MapRepresentation-sized group of each unit type. Sprites fill rows of three across the heading,
 * and each one's row, side and sorting order come from a running index. Each sprite gets a
 * UnitAnimatorSystem in animSys, which update, setAnimation and finalize iterate; setFromAndTo
 * only changes the orientation used by the next setAnimation.
 */
using GarnoVik.Loading;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Utils;
using System;


public class SquadRepresentation : MonoBehaviour 
{

	/// <summary>
	/// One animator per sprite, in creation order.
	/// </summary>
	private IList<AnimatorSystem> animSys;
	
	private UnitProfiles army;
	private UnitProfiles supportArmy;
	
	private Vector2 from, to;

	public SquadRepresentation()
	{
	}
	
	public static SquadRepresentation create(UnitProfiles army, UnitProfiles supportArmy, Vector2 from, Vector2 to,
	                                         float padFoward = 0.15f, float padSide = 0.21f, 
	                                         string layerName = "Items", int sortingOrder = 0, bool addCaptain = false) 
	{
		GameObject go = new GameObject("SquadRepresentation");
		SquadRepresentation sr = go.AddComponent<SquadRepresentation>();
		
		sr.init(army, supportArmy, from, to, padFoward, padSide, layerName, sortingOrder, addCaptain);
		
		return sr;
	}
	
	private void init(UnitProfiles army, UnitProfiles supportArmy, Vector2 from, Vector2 to, 
	                  float padFoward, float padSide, 
	                  string layerName, int sortingOrder, bool addCaptain)
	{
		animSys = new List<AnimatorSystem>(1);
		
		this.army = army;
		this.supportArmy = supportArmy;
		
		this.from = from;
		this.to = to;

		createSquadRepresentation(from, to, padFoward, padSide, layerName, sortingOrder, addCaptain);
	}

	public void update(float dt)
	{
		for(int i = 0 ; i < animSys.Count ; ++i)
		{
			animSys[i].update(dt);
		}
	}
	
	public bool loadAnimations(UnitModel unitModel, SpriteInfo spInfo, Transform spriteT)
	{
		string name = unitModel.Name;
		
		UnitAnimatorSystem unitAnimSys = new UnitAnimatorSystem(spriteT);
		
		unitAnimSys.setTransform(spriteT);
		unitAnimSys.setSpeed(1.0f);

		string [] animNames = new string[]{"walk", "idle"};
		
		for(int i = 0 ; i < animNames.Length; ++i)
		{
			try
			{
				AnimationModel animModel = BaseModel<AnimationModel>.findByProperty("Name",name + "_" + animNames[i]);
				
				if(animNames[i] == "attack" || animNames[i] == "die")
				{
					unitAnimSys.loadAnimation(animModel.ExportName, animNames[i], Orientation.Or_N, spInfo, 8);
					unitAnimSys.loadAnimation(animModel.ExportName, animNames[i], Orientation.Or_NE, spInfo, 8);
					unitAnimSys.loadAnimation(animModel.ExportName, animNames[i], Orientation.Or_E, spInfo, 8);
					unitAnimSys.loadAnimation(animModel.ExportName, animNames[i], Orientation.Or_SE, spInfo, 8);
					unitAnimSys.loadAnimation(animModel.ExportName, animNames[i], Orientation.Or_S, spInfo, 8);
				}
				else if(animNames[i] == "death")
				{
				}
				else
				{
					// Five orientations share three exported sheets: N and NE use _n_, E uses _e_,
					// SE and S use _s_, each suffixed with the level, e.g. level 2 gives
					// ExportName_e_lvl2.
					string animName = animModel.ExportName + "_n_lvl" + unitModel.Level;
					unitAnimSys.loadAnimation(animName, animNames[i], Orientation.Or_N, spInfo, 8);
					animName = animModel.ExportName + "_n_lvl" + unitModel.Level;
					unitAnimSys.loadAnimation(animName, animNames[i], Orientation.Or_NE, spInfo, 8);
					animName = animModel.ExportName + "_e_lvl" + unitModel.Level;
					bool loaded = unitAnimSys.loadAnimation(animName, animNames[i], Orientation.Or_E, spInfo, 8);
					animName = animModel.ExportName + "_s_lvl" + unitModel.Level;
					unitAnimSys.loadAnimation(animName, animNames[i], Orientation.Or_SE, spInfo, 8);
					animName = animModel.ExportName + "_s_lvl" + unitModel.Level;
					unitAnimSys.loadAnimation(animName, animNames[i], Orientation.Or_S, spInfo, 8);
					
					// Only walk, the first name, sets a starting frame, and only if its east
					// animation loaded.
					if(i == 0 && loaded)
					{
						unitAnimSys.setAnim(animNames[0], Orientation.Or_E);
						unitAnimSys.updateNow();
					}
				}
			}
			catch (UnityException e)
			{
				// A failure for one name is logged and the loop continues; the animator is still
				// added.
				Debug.LogError(e);
			}
		}
		
		animSys.Add(unitAnimSys);
		return true;
	}
	
	private void createSquadRepresentation(Vector2 from, Vector2 to, 
	                                       float padFoward, float padSide, 
	                                       string layerName, int sortingOrder, bool addCaptain)
	{
		Transform target = this.transform;
		
		// join unit types
		UnitProfiles up = UnitProfiles.join(army, supportArmy);
		
		if(addCaptain)
		{
			// Added before sorting and counting, so the flag carrier also takes a slot in
			// nTotalUnits.
			up.addUnits(TID.TID_FLAG_CARRIER, 1, 1);
		}
		
		 // number of units
	    bool allow = false;
		
		up.sortByHousingSpace();
		
		int nMaxUnitPerRow = 3;
		
		// Total units depending map representation
		int nTotalUnits = 0;
		if(up.getUnitCount() > 0)
		{
			nTotalUnits = getTotalUnitsDependingOnMapRepresentation(up);
			// A non-empty profile yields at least one slot; an empty one leaves 0, giving no rows.
			nTotalUnits = Mathf.Max(1, nTotalUnits);
		}
		
	    // E.g. 7 slots give 7/3 = 2 full rows and nLastRow 1; a captain makes nRows 3, and
	    // frontOffset 3/2*0.2 = 0.3 shifts every sprite forward along dir.
	    int nRows = nTotalUnits / nMaxUnitPerRow + (addCaptain ? 1 : 0);
	    int nLastRow = nTotalUnits % nMaxUnitPerRow;
	
	    float frontOffset = ((float)nRows / 2.0f * 0.2f);
		
	    int captainId = 0;
		
	    int indxUnit = 0;
	
		Vector2 dir = (to - from).normalized;
		
		// dir rotated 90 degrees counterclockwise, the sideways axis for left and right slots.
		Vector2 perpendicular = new Vector2(-dir.y, dir.x);
		
		// In getPosition, pad.x (padFoward) scales sideways offsets and pad.y (padSide) the
		// spacing between rows.
		Vector2 pad = new Vector2(padFoward , padSide);
		
		IIterator it = up.getIterator();
		
		// loading files
		System.Text.StringBuilder pathToAnims = new System.Text.StringBuilder();
		while(it.hasNext())
		{
			UnitProfiles.UnitP unitP = (UnitProfiles.UnitP)it.next();
			TID tid = unitP.tid;
			
			int count = unitP.count;
			
			int level = unitP.level;
			
			// get unit model
			UnitModel unitModel = BaseModel<UnitModel>.getByTID(tid, level);
			
			SpriteInfo spInfo = null;
			
			if(unitModel.UnitType.Equals( "Monster" ))
			{
				spInfo = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo("pve_monsters");
			}
			else
			{
				spInfo = SpriteCache<GarnoVikSpriteCache>.Instance.spriteInfo("units_projectiles_carts");
			}
			
			// count the number of units and check how many slots will be used with this type of unit
			int nObjects = Mathf.CeilToInt((float)count / unitModel.MapRepresentation);
			
			while(nObjects-- > 0)
			{
				// create the container for the sprite
				GameObject go = new GameObject("Sprite");
				Transform goT = go.transform;
				SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
				
				goT.parent = target;
				
				loadAnimations(unitModel, spInfo, goT);
	
				sr.sortingLayerName = layerName;
	
                // calculate mod by index
                int mod = 0; // center

                // Index mod 3 picks the slot: 0 center, 1 left (-1), 2 right (+1).
                if ((indxUnit % 3) == 1) // left
                    mod = -1;

                if ((indxUnit % 3) == 0) // center
                    mod = 0;

                if ((indxUnit % 3) == 2) // right
                    mod = 1;

				// location
				goT.localPosition = getPosition(nRows, indxUnit, nLastRow, dir, pad, perpendicular, mod, frontOffset); 
				
				sr.sortingOrder = getSortingOrder(dir, indxUnit, nRows, sortingOrder);
				
				// With a captain, the first sprite placed fills its row alone: the index is set to
				// 2 and then incremented to 3, so the next sprite opens a new row and nRows drops.
				if(addCaptain && !allow)
				{
					allow = true;
					captainId = 3;
					indxUnit = 2;
				}
				
				// next unit
				++indxUnit;
				
				// nRows counts rows still to place, dropping each time a row of three completes;
				// at 0, getPosition uses its last-row handling.
				if((indxUnit % (nMaxUnitPerRow)) == 0)
				{
					--nRows;
				}
				
			}
		}
	}
	
	private Vector2 getPosition(int nRows, int indxUnit, int nUntisLastRow, Vector2 dir, Vector2 padding, Vector2 perpendicular, int mod, float frontOffset)
	{
		// is the squad going to draw all the rows?
		if(nRows > 0)
		{
			// Row is indxUnit / 3, each row stepping back along dir by padding.y; e.g. index 4 is
			// row 1 with mod -1, one padding.y back and -padding.x along the perpendicular.
			return ((indxUnit / 3) * -dir * padding.y) + perpendicular * (padding.x * mod) + dir * (frontOffset);
		}
		// is the squad going to draw the last row?
		else  if(nUntisLastRow == 2)
		{
			// if it's the last row, then draw the unit with two units per row
			// correct position from 3 to 2 units
			if(mod == 0) // if it's in the middle, then, move it to one of the sides to adjust due to total units of 2
				mod = 1;
			
			// In a final row of two, the center index moves to +1 and offsets are halved, so the
			// pair sits at -0.5 and +0.5 of padding.x.
			return ((indxUnit / 3) * -dir * padding.y) + perpendicular * (padding.x * mod) * 0.5f + dir * (frontOffset);
		}
		 
		// A final row of one keeps full offsets, so its lone sprite, at index mod 3 = 0, stays
		// centered.
		return ((indxUnit / 3) * -dir * padding.y) + perpendicular * (padding.x * mod) + dir * (frontOffset);
	}
	
	private int getSortingOrder(Vector2 dir, int indxUnit, int nRows, int defaultOrder)
	{
		int finalSortingOrder = defaultOrder;
		// sorting order
        int sign = dir.y > 0.0f ? -1 : 1;

        // Heading up (dir.y > 0) makes sign -1, so front rows, with larger nRows, get lower orders
        // and later rows draw over them; heading down reverses this. E.g. default 0, nRows 2,
        // index 1, dir.x >= 0 give 6 + 2 = 8.
        if (dir.x >= 0.0f)
        {
            finalSortingOrder += sign * nRows * 3 + (indxUnit + 1) % 3;
        }
        else
        {
            // Facing left, within-row offsets are left 0, center 1, right 2; facing right,
            // (index+1) % 3 gives center 1, left 2, right 0.
            switch (indxUnit % 3)
            {
                case 0:
                    finalSortingOrder += sign * nRows * 3 + 1; // center
                    break;

                case 1:
                    finalSortingOrder += sign * nRows * 3; // left
                    break;

                case 2:
                    finalSortingOrder += sign * nRows * 3 + 2; // right
                    break;
            }
        }
		
		return finalSortingOrder;
	}

	public int getTotalUnitsDependingOnMapRepresentation(UnitProfiles uph)
	{
		int nUnits = 0;
		IIterator it = uph.getIterator();
		
		while(it.hasNext())
		{
			UnitProfiles.UnitP unitP = (UnitProfiles.UnitP)it.next();
			UnitModel unitModel = BaseModel<UnitModel>.getByTID(unitP.tid, unitP.level);
			
			// Same per-type sprite count as the layout loop, so rows computed from it match the
			// sprites placed.
			nUnits += Mathf.CeilToInt((float)unitP.count / unitModel.MapRepresentation);
		}
		
		return nUnits;
	}
	
	public void setAnimation(string animName)
	{
		// Orientation comes from the stored points, so call setFromAndTo first to turn the squad.
		Orientation orientation = Unit.getOrientation(from, to);
		
		// animate all units in the representation
		for(int i = 0 ; i < animSys.Count ; ++i)
		{
			// The cast requires every entry to be a UnitAnimatorSystem, as loadAnimations adds.
			UnitAnimatorSystem uas = (UnitAnimatorSystem)animSys[i];
			uas.setAnim(animName, orientation);
			uas.updateNow();
		}

		// Runs after every switch, once the new animation and its frame are set.
		applyRndStartAnimOffset();
	}

	private void applyRndStartAnimOffset()
	{
		for(int i = 0 ; i < animSys.Count ; ++i)
		{
			animSys[i].rndStartStateTime(2.0f);
		}
	}
	
	public void setFromAndTo(Vector2 from, Vector2 to)
	{
	    this.from = from;
	    this.to = to;
	}
	
	void OnDestroy()
    {
        // During a reload or quit, the animators are not finalized.
        if (StartGameFlow.reLoading || GameApplication.quitting)
            return;
        
        finalize();
    }

    public UnitProfiles getArmy()
    {
        return army;
    }

    public UnitProfiles getSupportArmy()
    {
        return supportArmy;
    }

    public Vector2 getFrom()
    {
        return from;
    }

    public Vector2 getTo()
    {
        return to;
    }
	
	private void finalize()
	{
		for(int i = 0 ; i < animSys.Count ; ++i)
		{
			animSys[i].finalize();
		}
	}
}
