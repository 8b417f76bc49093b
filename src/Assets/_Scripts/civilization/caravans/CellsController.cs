/*
 * Shows the grid cells under a building while it is being placed, coloured by whether it can be
 * built there. It hooks into the parent BattleMapEntityController's can-build notifications. On
 * first use it creates the cell sprites through CellsFactory, and afterwards it repositions them.
 * It returns them to the building-cell pool once placement colouring is no longer needed.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(Grid))]
public class CellsController : MonoBehaviour
{
	List<SpriteRenderer> _spriteRenderers;

	Transform pivot;
	BattleMapEntityController battleMapEntityController;
	public Color debugColor;
	#region unity runtime
	void Awake ()
	{
		// The component needs no per-frame Update or OnGUI; it works only through the listener.
		enabled = false;
		useGUILayout = false;

	}

	#endregion
	#region Operations

	public void initListeners ()
	{

		battleMapEntityController = GetComponentInParent<BattleMapEntityController> ();

		battleMapEntityController.getListeners ().addCanBuildListener (canBuildListener, 1);

	}

	bool canBuildListener (bool canBuild)
	{
		//Cells update position
		if (_spriteRenderers == null || _spriteRenderers.Count == 0) {
			loadCells ();
		} else {
			CellsFactory.updateCellPos (battleMapEntityController.getBattleMapGameEntity (), this, _spriteRenderers);
		}

		// When the building cannot be placed, the cells always get a red-dominant tint. When it
		// can, they get a green-dominant tint only while a building is being moved; otherwise the
		// cells are released.
		if (!canBuild) {
			setColor (canBuild);
		}
		else if (TouchController.Instance.getState () == TouchController.TouchState.MOVING_BUILDING) {
			setColor (canBuild);
		} else
			resetColor ();

		return true;
	}

	public void setColor (bool canBuild)
	{

		if (canBuild) {
			Color newColor = new Color (0.3f, 0.7f, 0.3f);
			changeColorCells (newColor);
		} else {
			Color newColor = new Color (0.7f, 0.3f, 0.3f);
			changeColorCells (newColor);
		}
	}

	public void resetColor ()
	{
		if (_spriteRenderers != null && _spriteRenderers.Count > 0) {
			
			// Cells get debugColor back before release, so pooled cells go back in that colour.
			if (_spriteRenderers[0].color != debugColor) {
				changeColorCells (debugColor);
			}

			//Clear cells gameObject
			for (int i = _spriteRenderers.Count - 1; i >= 0; i--) {
				PoolSystem.buildingCellPrefabPool.free (_spriteRenderers [i].gameObject);
			}

			// An empty list makes the next can-build notification create the cells again.
			_spriteRenderers.Clear ();
		}

	}

	public void addCellSpriteRenderer (SpriteRenderer spRenderer)
	{
		if (_spriteRenderers == null) {
			_spriteRenderers = new List<SpriteRenderer> ();
		}


		_spriteRenderers.Add (spRenderer);
	}


	public void changeColorCells (Color color)
	{
		for (int i = 0; i < _spriteRenderers.Count; i++) {
			_spriteRenderers [i].color = color;
		}
	}

	public void changeLayerCells (string layer)
	{
	}

	public void setPivot (Transform pivot)
	{
		this.pivot = pivot;
	}

	public Vector2 getPivotPos ()
	{

		// Drops z; setPivot must have been called first.
		return pivot.position;
	}

	#endregion
	#region private

	void loadCells ()
	{
	
		CellsFactory.createCells (battleMapEntityController.getBattleMapGameEntity (), this);

	}

	#endregion


	void OnDestroy()
	{
		// Skipped on reload or quit; otherwise the cells go back to the pool.
		if (GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
		{
			return;
		}
		resetColor();
	}
}
