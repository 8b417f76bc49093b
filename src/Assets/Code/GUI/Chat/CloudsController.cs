/*
 * Animates two cloud transforms apart or together by lerping their local positions over
 * _timeToRemove seconds, and reports which state the clouds are in. openClouds and closeClouds set
 * the start and end points, arm _firstTick and enable the component. Update then advances the lerp
 * each frame until the right cloud crosses its limit, and at that point the component disables
 * itself. Opening also deactivates the whole object at the end, while closing leaves it active
 * with both clouds meeting at zero.
 */
using UnityEngine;

public class CloudsController : MonoBehaviour
{
	private enum State : byte
	{
		opened,
		opening,
		closing,
		closed
	}
	private State state;
	public Transform _left;
	public Transform _right;
	public float _timeToRemove;
	public float _limitX;
	public float _delay;
	private bool openingForFirstTime;
	private bool _firstTick;
	private bool _playInstantly;
	private float _elapsed;
	private Vector3 _startPosRight;
	private Vector3 _finalPosRight;
	private Vector3 _startPosLeft;
	private Vector3 _finalPosLeft;
	/// <summary>
	/// Starts disabled, so Update does nothing until openClouds or closeClouds runs.
	/// </summary>
	private void Awake()
	{
		base.enabled = false;
		state = State.closed;
	}
	private void Update()
	{
		// Instant play sets the elapsed time to at least the full duration. Vector3.Lerp clamps
		// its factor, so both clouds land on their final positions in one frame.
		if (_playInstantly)
		{
			_elapsed = Mathf.Max(1f, _timeToRemove);
		}
		else if (_firstTick)
		{
			// The first frame after a start resets the clock instead of adding deltaTime, so the
			// animation begins exactly at the start positions.
			_elapsed = 0f;
			_firstTick = false;
		}
		else
		{
			_elapsed += Time.deltaTime;
		}
		// Example: with _timeToRemove 0.5 and _limitX 600, after 0.25 s of opening the left cloud
		// sits at x -300 and the right cloud at x 300.
		_left.localPosition = Vector3.Lerp(_startPosLeft, _finalPosLeft, _elapsed / _timeToRemove);
		_right.localPosition = Vector3.Lerp(_startPosRight, _finalPosRight, _elapsed / _timeToRemove);
		if (state == State.opening)
		{
			// Only the right cloud's x is tested, because the left cloud mirrors it.
			if (_right.localPosition.x >= _limitX)
			{
				state = State.opened;
				base.enabled = false;
				base.gameObject.SetActive(false);
			}
		}
		else if (state == State.closing && _right.localPosition.x <= 0f)
		{
			state = State.closed;
			base.enabled = false;
		}
	}
	public void openClouds()
	{
		_firstTick = true;
		base.enabled = true;
		_startPosLeft = (_startPosRight = (_left.localPosition = (_right.localPosition = Vector3.zero)));
		_finalPosLeft = Vector3.left * _limitX;
		_finalPosRight = Vector3.right * _limitX;
		state = State.opening;
		base.gameObject.SetActive(true);
	}
	public void closeClouds()
	{
		_firstTick = true;
		base.enabled = true;
		_finalPosLeft = (_finalPosRight = Vector3.zero);
		_left.localPosition = (_startPosLeft = Vector3.left * _limitX);
		_right.localPosition = (_startPosRight = Vector3.right * _limitX);
		state = State.closing;
		base.gameObject.SetActive(true);
	}
	public float getTravelTime()
	{
		return _timeToRemove;
	}
	public void setPlayInstantly(bool playInstantly)
	{
		_playInstantly = playInstantly;
		SwapVisibilityHelper.setVisibleRecursive(base.transform, !playInstantly);
	}
	public bool areOpen()
	{
		return state == State.opened;
	}
	public bool areOpening()
	{
		return state == State.opening;
	}
	public bool areClosed()
	{
		return state == State.closed;
	}
	public bool areClosing()
	{
		return state == State.closing;
	}
}
