/*
 * Component that destroys itself on its GameObject as soon as init is called.
 */
using UnityEngine;
using Cocos2D;

public class BuildingInitial : MonoBehaviour {

	public void init( Point gridPos )
	{
		Destroy( this );
	}
}
