/*
 * Builds and drives a clickable global map. init stores the parent dialog and grid layout, so it
 * must run before any other call; it then fills the grid with one sector prefab per sector and
 * sizes the cells. Each refresh hides the selection marker, places the home marker from the
 * player's saved map cell, and places the you-are-here marker from the main camera position. A
 * click turns the mouse offset into sector indices, marks that sector and stores its world
 * position; the go action passes that position to the camera and hides the parent.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using Random = UnityEngine.Random;

public class GUIGlobalMapGenerator : MonoBehaviour
{	
	//Private vars
	private int _totalSectorsX = 37;
	/// <summary>
	/// These and _totalSectorsX above are defaults that init replaces with the map constants, X
	/// from the per-column value and Y from the per-row value.
	/// </summary>
	private int _totalSectorsY = 37;
	private int _spacing = 5;
	private GridLayoutGroup _nodes;
	/// <summary>
	/// One sector's share of the parent size, spacing included; it converts clicks into indices and
	/// indices into positions.
	/// </summary>
	private Vector2 _sectorSize;
	public Vector3 _sectorWorldPos; 
	
	[Header("Public vars")]
	public GUISector _sectorPrefab;
	public RectTransform _selectionPoint;
	public RectTransform _homeImage;
	public RectTransform _youAreHereSignal;
	private GUIGlobalMapDialog _parent;
	
	public bool _debug = false;
	
	
	public void init(GUIGlobalMapDialog parent)
	{
		_parent = parent;
		_totalSectorsX = Constants.BIG_MAP_SECTOR_TILES_PER_COL;
		_totalSectorsY = Constants.BIG_MAP_SECTOR_TILES_PER_ROW;
		
		_nodes = this.transform.Find("Grid").GetComponent<GridLayoutGroup>();
		generateSectorsImages();
	}
	
	void generateSectorsImages()
	{
		// X times Y prefabs are added; the grid layout, not this loop, orders them.
		for (int x = 0; x < _totalSectorsX; x++) {
			for (int y = 0; y < _totalSectorsY; y++) {
				GUISector sector = Instantiate(_sectorPrefab);
				sector.transform.SetParent(_nodes.transform);
				sector.transform.localScale = Vector3.one;
				sector.init(this);
			}
		}
		
		// Example: a 1000-wide parent with 37 sectors and spacing 5 gives a _sectorSize of 1000/37
		// ≈ 27.03, while cells get (1000 - 5*36)/37 ≈ 22.16, so cells plus gaps fill the width.
		var size = _nodes.transform.parent.GetComponent<RectTransform>().sizeDelta;
		_sectorSize = new Vector2(size.x / _totalSectorsX, size.y / _totalSectorsY);
		size -= new Vector2(_spacing * (_totalSectorsX - 1), _spacing * (_totalSectorsY - 1));
		_nodes.cellSize = new Vector2(size.x / _totalSectorsX, size.y / _totalSectorsY);
		_nodes.spacing = new Vector2(_spacing, _spacing);
	}
	
	void setYouAreHereImage()
	{
		_youAreHereSignal.sizeDelta = _nodes.cellSize;
		
		Vector3 worldPos = Camera.main.transform.position;
		Point sector = ((Vector2)worldPos).worldSpaceToGridSpace( Constants.BIG_MAP_SECTOR_GRID_SPACE );
		Point cell = ((Vector2)worldPos).worldSpaceToGridSpace( Constants.BIG_MAP_GRID_SPACE );
		
		// The cell index gives the fractional position inside the sector: cell.x 80 gives 80 % 37
		// = 6, so 6/37 ≈ 0.16 is added to sector.x.
		float xHalf = cell.x % 37 / 37f;
		float yHalf = cell.y % 37 / 37f;
		
		// setCenter is false so the fraction is measured from the sector's corner, not its center.
		Vector3 pos = getGridPosByCell(new Vector2(sector.x + xHalf, sector.y + yHalf), false);
		_youAreHereSignal.localPosition = pos - (Vector3)(_youAreHereSignal.sizeDelta * 0.5f * _youAreHereSignal.transform.lossyScale.x);
	}
	
	void setPosHomeImage()
	{
		_debug = true;
		// The home marker is half a cell wide. The saved cell is converted to sector coordinates
		// and placed at that sector's center; sector (3,2) with a size of 27.03 gives x = 3*27.03
		// + 13.5 ≈ 94.6.
		_homeImage.sizeDelta = _nodes.cellSize * 0.5f;
		
		Point pos = DataPersistent.Instance.getMainPlayer().getPlayerInfo().getMapCell();
		pos = pos.gridSpaceToGridSpace(Constants.BIG_MAP_GRID_SPACE, Constants.BIG_MAP_SECTOR_GRID_SPACE);
		Vector3 gridPos = getGridPosByCell(pos);
		_homeImage.localPosition = gridPos  - (Vector3)(_homeImage.sizeDelta * 0.5f * _homeImage.transform.lossyScale.x);
	}
	
	public void updateData()
	{
		// Parks the selection marker far outside the view so no sector looks selected until the
		// next click.
		_selectionPoint.position = Vector3.one * -50000;
		setPosHomeImage();
		setYouAreHereImage();
	}
	
	public void clickInSector()
	{
		// The mouse offset from this transform is divided by the scaled sector size and floored:
		// offset 120 with size 27.03 at scale 1 gives 4.44, so index 4. Points left of or below
		// the origin give negative indices.
		Vector3 mpos = Input.mousePosition - transform.position;
		int xN = Mathf.FloorToInt(mpos.x / (_sectorSize.x * _selectionPoint.transform.lossyScale.x));
		int yN = Mathf.FloorToInt(mpos.y / (_sectorSize.y * _selectionPoint.transform.lossyScale.y));
	
		Point pos = new Point(xN, yN);
		Debug.Log("g" + pos);
	
		Vector3 gridPos = getGridPosByCell(pos);
		_selectionPoint.localPosition = gridPos;
		_sectorWorldPos = pos.gridSpaceToWorldSpace(Constants.BIG_MAP_SECTOR_GRID_SPACE);
	}
	
	public void goToSelectedSector()
	{
		Debug.Log("go to " + _sectorWorldPos);
		Camera.main.GetComponent<TouchCameraInertiaTest>().transitionMoveToPosIn(_sectorWorldPos, 0.5f);
		_parent.hide();
	}

	private Vector3 getGridPosByCell(Point cellPos)
	{
		return getGridPosByCell(new Vector2(cellPos.x, cellPos.y));
	}
	
	private Vector3 getGridPosByCell(Vector2 cellPos, bool setCenter = true)
	{
		// z is fixed at 1. setCenter adds half a sector, moving the point from the corner to the
		// center.
		float xN = cellPos.x * _sectorSize.x + (setCenter ? _sectorSize.x * 0.5f : 0);
		float yN = cellPos.y * _sectorSize.y + (setCenter ? _sectorSize.y * 0.5f : 0);
		Vector3 gridPos = new Vector3(xN, yN, 1);
		return gridPos;
	}
}
