/*
 * Creates, tracks and lays out on-screen march timer buttons for the main player's big map moves.
 * Moves come in through the static dispatchMove, either one at a time or as a batch when the
 * client's OnMovesLoaded event fires. dispatchMove filters them and hands them to the singleton
 * instance. createBtn picks a prefab by move type, keeps one button per moveID in _guiMarchBtns
 * and parents it under BtnsContainer. destroyMarchBtn removes a button again. Both then call
 * sortAndRepresent to reposition every child of the container.
 */
using UnityEngine;
using System;
using Logic;
using System.Collections;
using System.Collections.Generic;

public class GUIMarchButtonsDispatcher : Singleton<GUIMarchButtonsDispatcher>
{
	/// <summary>
	/// Passed to SpaceDistribution.getPos as the count when each button's position is computed.
	/// </summary>
	public const int MAX_BTNS_COUNT = 3;
	/// <summary>
	/// Button prefabs loaded once in Awake; getMarchBtnRef maps each move type to one of these
	/// five.
	/// </summary>
	private GameObject _resourceMarchButtonRef;
	private GameObject _scoutMarchButtonRef;
	private GameObject _armyMarchButtonRef;
	private GameObject _moveBaseMarchButtonRef;
	private GameObject _donationMarchButtonRef;

	private List<GUIMarchButton> _guiMarchBtns;

	private void Awake()
	{
		_resourceMarchButtonRef = Resources.Load<GameObject>("gui/buttons/march_timers/ResourceMarchButton");
		_scoutMarchButtonRef = Resources.Load<GameObject>("gui/buttons/march_timers/ScoutMarchButton");
		_armyMarchButtonRef = Resources.Load<GameObject>("gui/buttons/march_timers/ArmyMarchButton");
		_moveBaseMarchButtonRef = Resources.Load<GameObject>("gui/buttons/march_timers/MoveBaseMarchButton");
		_donationMarchButtonRef = Resources.Load<GameObject>("gui/buttons/march_timers/DonationMarchButton");

		_guiMarchBtns = new List<GUIMarchButton>(2);

		// Batch path: every move held by the big map move controller goes through the same
		// dispatchMove filter as single moves.
		GarnoVik.Game.Client.getGameUpates().OnMovesLoaded += onMovesWhereLoaded;

		// Only turns off this component's per-frame callbacks; the event subscription above still
		// delivers moves.
		enabled = false;
	}

    private void onMovesWhereLoaded()
    {
        IList<MovableItem> moves = Singleton<BigMap>.Instance.getMoveController().getMoves();

        for (int i = 0; i < moves.Count; i++)
        {
            dispatchMove(moves[i]);
        }
    }

    public void destroyMarchBtn(GUIMarchButton btnToDestroy)
	{
		int i = _guiMarchBtns.Count;
		// Scans from the end and stops at the first button with the same moveID; the GameObject is
		// destroyed even if no list entry matched.
		while(i-- > 0)
		{
			if(_guiMarchBtns[i].getMoveInfo().moveID == btnToDestroy.getMoveInfo().moveID)
			{
				_guiMarchBtns.RemoveAt(i);
				break;
			}
		}

		// DestroyImmediate detaches the child at once, so the childCount read in sortAndRepresent
		// no longer includes it; a deferred Destroy would leave it counted for this frame.
		DestroyImmediate(btnToDestroy.gameObject);

		sortAndRepresent();
	}

	private void sortAndRepresent()
	{
		_guiMarchBtns.Sort(new GUIMarchButton.CompareGUIMarchButton());

		Transform btnsContainer = base.transform.Search("BtnsContainer");

		int btnsToDisplay = btnsContainer.childCount;

		if(btnsToDisplay > 0)
		{
			SpaceDistribution spaceDistribution = new SpaceDistribution(
				(Vector2)base.transform.Search("BottomLeft").position,
				(Vector2)base.transform.Search("TopRight").position);

			// Each child i of BtnsContainer is placed at the position getPos returns for index i,
			// in the area between the BottomLeft and TopRight markers.
			for(int i = btnsToDisplay - 1; i >= 0; i--)
			{
				Transform btnT = btnsContainer.GetChild(i);
				Vector2 pos = spaceDistribution.getPos(1, 1, i, MAX_BTNS_COUNT);
				CSTransform.setPosition(btnT, pos);
			}
		}
	}

	private GameObject getMarchBtnRef(BigMapMoveInfo bigMapMoveInfo)
	{
		GameObject marchBtnRef = null;

		switch(bigMapMoveInfo.moveTID)
		{
		case TID.TID_BIG_MAP_MOVABLE_RESOURCE:
			marchBtnRef = _resourceMarchButtonRef;
			break;
		case TID.TID_BIG_MAP_MOVABLE_UNIT_SCOUT:
			marchBtnRef = _scoutMarchButtonRef;
			break;
		case TID.TID_BIG_MAP_MOVABLE_UNIT_ARMY:
			marchBtnRef = _armyMarchButtonRef;
			break;
		case TID.TID_BIG_MAP_MOVABLE_BASE:
			marchBtnRef = _moveBaseMarchButtonRef;
			break;
		case TID.TID_BIG_MAP_MOVABLE_UNIT_SUPPORT:
			marchBtnRef = _donationMarchButtonRef;
			break;
		// Unknown move types throw here, before anything is instantiated, so no stray button is
		// created.
		default: throw new UnityException("Not refButton(MarchBtn) Found for:  " + bigMapMoveInfo.moveTID);
		}

		return marchBtnRef;
	}

	public static void dispatchMove(MovableItem move)
	{
		// No march buttons at all while the tutorial is playing.
		if(Singleton<GameInfo>.Instance.playingTutorial)
		{
			return;
		}

		if(move.getMoveInfo().isMainPlayer() && move.getMoveInfo().moveState != BigMapMoveInfo.MoveState.ToBeDestroyed)
		{
			Singleton<GUIMarchButtonsDispatcher>.Instance.createBtn(move);
		}
	}

	private void createBtn(MovableItem move)
	{
		int i = _guiMarchBtns.Count;
		// At most one button per moveID: a repeated dispatch of the same move, such as from a
		// later OnMovesLoaded batch, returns here.
		while(i-- > 0)
		{
			if(_guiMarchBtns[i].getMoveInfo().moveID == move.getMoveInfo().moveID)
			{
				return;
			}
		}

		GameObject marchBtnRef = getMarchBtnRef(move.getMoveInfo());
		GameObject marchBtnGO = Instantiate(marchBtnRef);
		RectTransform marchBtnT = marchBtnGO.GetComponent<RectTransform>();
		GUIMarchButton marchBtn = marchBtnGO.GetComponent<GUIMarchButton>();

		_guiMarchBtns.Add(marchBtn);
		marchBtn.trackMove(move);

		marchBtnT.SetParent(base.transform.Search("BtnsContainer"));
		// SetParent keeps the world scale by default, so the local scale is reset to match the
		// container.
		marchBtnT.localScale = Vector3.one;

		sortAndRepresent();
	}

	private void OnDestroy()
	{
		// During a reload or quit the client may already be gone, so unsubscribing is skipped.
		if(GarnoVik.Loading.StartGameFlow.reLoading || GameApplication.quitting)
		{
			return;
		}

		GarnoVik.Game.Client.getGameUpates().OnMovesLoaded -= onMovesWhereLoaded;
	}
}
