/*
 * Builds the visual part of an effect. The fixed debug names and an empty name each instantiate
 * the shared EffectImage prefab, attach a range circle from ComplementFactory.createRange sized by
 * the damage radius, and colour and show it. The image is then initialised at the given position
 * for secondsAlive. Any other name is mapped by reflection to an EffectImage subclass, which is
 * added to a new GameObject and initialised with the effect's model.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class EffectImageFactory
{
	private	IDictionary<string, GameObject> particleEmittersRef;
	
	private GameObject effectPrefabRef;
	private BattleMap world;
	
	public EffectImageFactory(BattleMap world)
	{
		this.world	= world;
		// Loads the shared EffectImage prefab once per factory; every debug branch instantiates a
		// copy of it.
		effectPrefabRef	= Resources.Load<GameObject>(@"items/effects/EffectImage");
	}
	
	public EffectImage createEffect(string effectName, float posX = 0, float posY = 0, float debugDamageRad = 0, float secondsAlive = 0, float angleD = 0, Effect effect = null)
	{

		EffectImage effectImage = null;
		Vector2 effectPos = new Vector2 (posX, posY);
		if (String.IsNullOrEmpty(effectName)) {
			
			GameObject effectGO = GameObject.Instantiate(effectPrefabRef) as GameObject;
			RangeController controller = ComplementFactory.createRange ();
			controller.transform.SetParent (effectGO.transform);
			// Truncates the damage radius to an int range, so 2.7 becomes 2. These branches use a
			// 2x2 block, while the heal and freeze branches use 1x1.
			controller.init (2, 2, (int)debugDamageRad, 0);
			controller.show (true);

			effectImage = effectGO.GetComponent<EffectImage>();

			effectImage.init(world, null, effectPos, secondsAlive);
			// Blinking for the whole lifetime is added only in the empty-name, heal and freeze
			// branches.
			effectImage.addBlinkBehavior(secondsAlive);
		} else if (effectName.Equals ("AOE Projectile")) {

			GameObject effectGO = GameObject.Instantiate (effectPrefabRef) as GameObject;
			RangeController controller = ComplementFactory.createRange ();
			controller.transform.SetParent (effectGO.transform);
			controller.init (2, 2, (int)debugDamageRad, 0);
			// AOE and tower hits also draw a magenta debug line from the position toward +0.5,
			// +0.5 and tint the range translucent red.
			DebugUtils.drawLine (effectPos, effectPos + new Vector2 (0.5f, 0.5f), Color.magenta, 5, false, true);
			
			controller.show (true);
			controller.setColor (new Color (1, 0, 0, 0.2f));

			effectImage = effectGO.GetComponent<EffectImage>();
			effectImage.init(world, null, effectPos, secondsAlive);
		} else if (effectName.Equals("Pump Tower Hit") || effectName.Equals("Ice tower attack")) {

			GameObject effectGO = GameObject.Instantiate (effectPrefabRef) as GameObject;
			RangeController controller = ComplementFactory.createRange ();
			controller.transform.SetParent (effectGO.transform);
			controller.init (2, 2, (int)debugDamageRad, 0);
			DebugUtils.drawLine (effectPos, effectPos + new Vector2 (0.5f, 0.5f), Color.magenta, 5, false, true);
			
			controller.show (true);
			controller.setColor (new Color (1, 0, 0, 0.2f));
			effectImage = effectGO.GetComponent<EffectImage>();
			effectImage.init(world, null, effectPos, secondsAlive);
		} else if (effectName.Equals ("Heal predeploy")) {
			GameObject effectGO = GameObject.Instantiate (effectPrefabRef) as GameObject;
			RangeController controller = ComplementFactory.createRange ();
			controller.transform.SetParent (effectGO.transform);
			controller.init (1, 1, (int)debugDamageRad, 0);

			controller.show (true);
			controller.setColor (new Color (0, 1, 0, 0.5f));
			
			effectImage = effectGO.GetComponent<EffectImage>();
			effectImage.init(world, null, effectPos, secondsAlive);
			effectImage.addBlinkBehavior (secondsAlive);
		} else if (effectName.Equals("Heal predeployRed")) {
			GameObject effectGO = GameObject.Instantiate (effectPrefabRef) as GameObject;
			RangeController controller = ComplementFactory.createRange ();
			controller.transform.SetParent (effectGO.transform);
			controller.init (1, 1, (int)debugDamageRad, 0);
			
			controller.show (true);
			controller.setColor (new Color (1, 0, 0, 0.5f));
			effectImage = effectGO.GetComponent<EffectImage>();
			effectImage.init(world, null, effectPos, secondsAlive);
			effectImage.addBlinkBehavior (secondsAlive);
		} else if (effectName.Equals ("Freeze predeploy")) {
			GameObject effectGO = GameObject.Instantiate (effectPrefabRef) as GameObject;
			RangeController controller = ComplementFactory.createRange ();
			controller.transform.SetParent (effectGO.transform);
			controller.init (1, 1, (int)debugDamageRad, 0);
			
			controller.show (true);
			controller.setColor (0, 1, 1, 0.2f);
			
			effectImage = effectGO.GetComponent<EffectImage>();
			effectImage.init(world, null, effectPos, secondsAlive);
			effectImage.addBlinkBehavior (secondsAlive);
		} else {
			// Resolves a component type by convention for non-debug names: spaces are removed and
			// EffectImage is prefixed, so "Fire Ball" needs a type named EffectImageFireBall that
			// Type.GetType can find.
			string effectClassName = "EffectImage" + effectName.Replace(" ", string.Empty);			
			EffectModel model = EffectModel.FindByName(effectName, 1);

			GameObject effectGO = new GameObject(effectClassName);
			object obj			= effectGO.AddComponent(System.Type.GetType(effectClassName)) as EffectImage;
			effectImage			= obj as EffectImage;
			// Only this branch passes a model and the owning effect to init; the debug branches
			// pass a null model.
			effectImage.init(world, model, effectPos, secondsAlive, effect);
		}
		return effectImage;
	}
}
