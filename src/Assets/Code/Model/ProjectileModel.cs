/*
 * Holds projectile tuning read from a data row (speed, start height and offset, ballistic flag,
 * radius, lifetime, height multiplier, debug drawing) and serves as an ICommonEffectModel.
 */
using UnityEngine;
using System;

[Serializable]
public class ProjectileModel : BaseModel<ProjectileModel>, ICommonEffectModel {
	
	
	public string Name;
	public string ExportName;
	public string ParticleEmitter;
	public float Speed;
	public float StartHeight;
	public float StartOffset;
	public bool IsBallistic;
	public string ShadowExportName;
	public bool RandomHitPosition;
	public bool UseRotate;
	public bool UseTopLayer;
	public float Radius;
	public float LifeTime;
	public float HeightMult;
	public bool DrawDebug;
	public string TravelingEffect;


	public string getAttackEffect() {
		throw new NotImplementedException();
	}
	
	public string getHitEffect() {
		throw new NotImplementedException();
	}
	
	public string getDieEffect() {
		throw new NotImplementedException();
	}
	
	public string getPickUpEffect() {
		throw new NotImplementedException();
	}
	
	public string getPlacingEffect() {
		throw new NotImplementedException();
	}
	
	public string getAppearEffect() {
		throw new NotImplementedException();
	}
	
	public string getDestroyEffect() {
		throw new NotImplementedException();
	}
	
	public string getTravelingEffect() {
		// Returns the TravelingEffect column as stored, with no localization or lookup.
		return this.TravelingEffect;
	}
	
}
