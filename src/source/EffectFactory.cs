/*
 * Assembles an Effect for a named effect from a randomly chosen EffectModel with that name. An
 * image part is added when the model has a sprite sheet or the name is one of the debug effects.
 * Audio and particle parts are added when the model names a sound or an emitter. Images come from
 * an EffectImageFactory built once with the world, while audio and particle parts are built
 * directly around the effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectFactory
{
	private EffectManager _effectManager;
	private EffectImageFactory _effectImageFactory;
	/// <summary>
	/// Holds the most recently built effect and is overwritten by each createEffect call.
	/// </summary>
	private Effect _currentEffect;

	public EffectFactory (BattleMap world, EffectManager effectManager) 
	{
		this._effectManager		= effectManager;
		this._effectImageFactory = new EffectImageFactory (world);
	}

	public Effect createEffect(string effectName, float secondsAlive = 0, float posX = 0, float posY = 0, float debugDamageRad = 0, float angleD = 0)
	{
		if (string.IsNullOrEmpty (effectName)) {
			return null;
		}
		
		EffectModel model = getEffectModel(effectName);

		// A debug-named effect continues with a null model and gets only an image, because the
		// return below stops before the audio and particle checks that read the model.
		if (model == null && !isDebugEffect (effectName)) {
			return null;
		}
		
		_currentEffect = new Effect(_effectManager, model);
		if (hasImage(effectName, model)) {
			_currentEffect.setEffectImage(createEffectImage(effectName, model, posX, posY, debugDamageRad, secondsAlive, angleD, _currentEffect));
		}
		
		if (model == null) {
			return _currentEffect;
		}

		if (hasAudio(effectName, model)) {
			_currentEffect.setEffectAudio(createEffectAudio(effectName, _currentEffect));
		}
		
		if (hasParticle(effectName, model)) {
			_currentEffect.setEffectParticle(createEffectParticle(effectName, _currentEffect));
		}
		
		return _currentEffect;
	}
	
	
	private bool hasImage(string effectName, EffectModel model)
	{
		// Checked first because debug effects may arrive with a null model.
		if (isDebugEffect (effectName)) {
			return true;
		}

		return !string.IsNullOrEmpty(model.SpriteSheet);
	}
	
	private bool hasAudio(string effectName, EffectModel model)
	{
		return !string.IsNullOrEmpty(model.Sound);
	}
	
	private bool hasParticle(string effectName, EffectModel model)
	{
		return !string.IsNullOrEmpty(model.ParticleEmitter);
	}
	
	private EffectModel getEffectModel(string effectName)
	{
		int id = 0;
		
		List<EffectModel> effectModels = EffectModel.FindAllByProperty("Name", effectName);
		
		if (null == effectModels || effectModels.Count <= 0) {
			return null;
		}
		
		// Random.Range with ints excludes the upper bound, so one of several models sharing a name
		// is picked uniformly: three matches give index 0, 1 or 2.
		id = UnityEngine.Random.Range(0, effectModels.Count);
		
		return effectModels[id];
	}
	
	private EffectImage createEffectImage(string effectName, EffectModel model, float posX, float posY, float debugDamageRad, float secondsAlive, float angleD, Effect effect)
	{
		return _effectImageFactory.createEffect(effectName, posX, posY, debugDamageRad, secondsAlive, angleD, effect);
	}
	
	private EffectAudio createEffectAudio(string effectName, Effect effect)
	{
		return new EffectAudio(effect);
	}

	private EffectParticle createEffectParticle(string effectName, Effect effect)
	{
		return new EffectParticle(effect);
	}

	public static bool isDebugEffect (string effectName)
	{
		return 
			effectName == "Freeze predeploy" || 
			effectName == "Cone Tower Hit" ||
			effectName == "Pump Tower Hit" ||
			effectName == "Ice tower attack" ||
			effectName == "AOE Projectile" ||
			effectName == "Heal predeployRed" ||
			effectName == "Heal predeploy";
	}
}
