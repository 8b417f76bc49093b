/*
 * Reuses a small fixed set of children to scroll through a longer list. Each frame, LateUpdate
 * compares the content position with thresholds made from the first two or last two children's
 * sizes. Past a threshold, newFront or newTail moves a child from one end of content to the other
 * and shifts content by that child's size so nothing jumps. It then raises OnNewIndexEvent with
 * that object and the list index it should show. _hiddenElements tracks the first child's index,
 * and border flags stop recycling at the list's ends. Drag handlers restart the drag after each
 * move and replay the drag velocity once after release.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using System;

public class UIInfiniteScroll : ScrollRect
{
	/// <summary>
	/// Extra distance added to every recycle threshold.
	/// </summary>
	public Vector2 _offsetSafe = new Vector2(0,0);
	
	[Serializable]
	public class NewIndexEvent : UnityEvent<GameObject, int> {}
	
	
	
	
	[SerializeField]
	public NewIndexEvent OnNewIndexEvent;
	
	
	/// <summary>
	/// Total number of list items; Awake sets 10 if nothing has set it yet.
	/// </summary>
	private int _numElements = 0;
	
	public int _screenElements = 1;
	
	
	
	
	
	/// <summary>
	/// Cached ends of content, refreshed by assingElements after every reorder because sibling
	/// order changes.
	/// </summary>
	private RectTransform _topElement;
	private RectTransform _secondElement;
	private RectTransform _secLastElement;
	private RectTransform _lastElement;
	private RectTransform _visibleArea;
	
	
	/// <summary>
	/// Sums of the first two and last two children's sizes along the scroll axis, used as recycle
	/// thresholds; zero means layout had no size yet, so LateUpdate measures again.
	/// </summary>
	private float _sizeElementsTop = 0;
	private float _sizeElementsBot = 0;
	
	
	
	private VerticalLayoutGroup _layout;
	
	/// <summary>
	/// List index shown by the first child; newFront lowers it and newTail raises it.
	/// </summary>
	private int _hiddenElements = 0;
	
	/// <summary>
	/// Set when a child was moved, so the next OnDrag restarts the drag from the shifted content.
	/// </summary>
	private bool _resetScrollDelta = false;
	
	
	
	
	/// <summary>
	/// Velocity sampled every frame while dragging, replayed once after release.
	/// </summary>
	private Vector2 _lastVelocity = new Vector2(0,0);
	
	private bool _goingUp = false;
	
	private bool _dragging = false;
	
	private bool _inTopBorder = false;
	private bool _inBotBorder = false;
	
	/// <summary>
	/// Reverse mode: the list starts at the bottom or right border instead of the top.
	/// </summary>
	public bool _downOrRightToTopOrLeft = false;
	
	
	/// <summary>
	/// Cleared by OnEndDrag so that the velocity replay in LateUpdate runs once per release.
	/// </summary>
	private bool _inertiaSetted = false;
	
	protected override void Awake() {
		base.Awake ();
		
		if(!Application.isPlaying) {
			return;
		}

		_layout = content.GetComponent<VerticalLayoutGroup>();
		
		assingElements();
		
		_visibleArea = this.GetComponent<RectTransform>();

		if(_downOrRightToTopOrLeft) {
			_inBotBorder = true;
			_inTopBorder = false;
		} else {
			_inBotBorder = false;
			_inTopBorder = true;
		}
		
		if(_numElements <= 0) {
			SetNumElements(10);
		}
	}
	
	/// <summary>
	/// Needs at least two children in content, since it reads the first two and the last two.
	/// </summary>
	public void assingElements() {
		
		_topElement = content.GetChild(0) as RectTransform;
		_secondElement = content.GetChild(1) as RectTransform;
		_secLastElement = content.GetChild(content.childCount -2) as RectTransform;
		_lastElement = content.GetChild(content.childCount -1) as RectTransform;
		
		if(vertical) {
			_sizeElementsTop = _topElement.rect.height + _secondElement.rect.height;
			_sizeElementsBot = _lastElement.rect.height + _secLastElement.rect.height;
		} else if(horizontal) {
			_sizeElementsTop = _topElement.rect.width + _secondElement.rect.width;
			_sizeElementsBot = _lastElement.rect.width + _secLastElement.rect.width;
		}
	}
	
	
	protected override void LateUpdate() {
		
		if(_sizeElementsTop == 0) {
			assingElements();
		}
		
		if(_dragging) {
			_lastVelocity = this.velocity;
		}
		
		// Once after a release, and only away from both borders, overwrites ScrollRect's current
		// velocity with the last one seen while dragging.
		if(!_inertiaSetted && !isInAnyBorder() && !_dragging) {
			if(_goingUp) {
				
				if(vertical) {
					if(velocity.y != _lastVelocity.y) {
						velocity = _lastVelocity;
					}
				}
				
				if(horizontal) {
					if(velocity.x != _lastVelocity.x) {
						velocity = _lastVelocity;
					}
				}
				
			} else {
				
				if(vertical) {
					if(velocity.y != _lastVelocity.y) {
						velocity = _lastVelocity;
					}
				}
				
				if(horizontal) {
					if(velocity.x != _lastVelocity.x) {
						velocity = _lastVelocity;
					}
				}
			}
			
			_inertiaSetted = true;
			
		}
		
		if(!_downOrRightToTopOrLeft) {
			checkNormalScrolls();
		} else {
			checkReverseScrolls();
		}
		
		base.LateUpdate();
	}
	
	private void checkNormalScrolls() {
		if(vertical) {
			if(this.velocity.y != 0) {
				if(velocity.y > 10) {
					// Example: first two children 100 high each and _offsetSafe.y 20 give 220;
					// moving up past y 230 sends the top child to the bottom.
					if(this.content.anchoredPosition.y > (_sizeElementsTop+ _offsetSafe.y)) {
						
						newTail();
						
					}
				} 
				if(velocity.y < -10) {
					// Example: content 1000 high, view 400, last two children 200 and offset 20
					// give 380; moving down below 380 brings the last child to the front.
					if(this.content.anchoredPosition.y < (content.rect.height - _visibleArea.rect.height - _sizeElementsBot - _offsetSafe.y)) {

						newFront();
					}
				}
			}
		}

		if(horizontal) {
			if(this.velocity.x != 0) {
				// Horizontally, content x goes negative as the list advances, so the velocity
				// signs are flipped relative to vertical.
				if(velocity.x < -10) {
					if(this.content.anchoredPosition.x < (-_sizeElementsTop - _offsetSafe.x)) {
						
						newTail();
						
					}
				} 
				if(velocity.x > 10) {
					if(this.content.anchoredPosition.x  > -(content.rect.width - _visibleArea.rect.width - _sizeElementsBot - _offsetSafe.x)) {

						newFront();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Same checks for reverse mode, with the thresholds expressed as negative positions.
	/// </summary>
	private void checkReverseScrolls() {
		
		if(vertical) {
			if(this.velocity.y != 0) {
				
				if(_dragging) {
					_lastVelocity = this.velocity;
				}
				
				if(velocity.y < -10) {
					
					if(this.content.anchoredPosition.y < -(content.rect.height - _visibleArea.rect.height -  _sizeElementsTop - _offsetSafe.y)) {
						
						newFront();
					}
				} 
				if(velocity.y > 10) {
					if(this.content.anchoredPosition.y > -_sizeElementsBot - _offsetSafe.y) {
						
						newTail();
						
					}
				}
			}
		}

		if(horizontal) {
			if(this.velocity.x != 0) {
				if(velocity.x < -10) {
					
					if(this.content.anchoredPosition.x < -_sizeElementsTop - _offsetSafe.x) {
						
						newTail();
						
					}
				} 
				if(velocity.x > 10) {
					if(this.content.anchoredPosition.x > -(content.rect.width - _visibleArea.rect.width - _sizeElementsBot - _offsetSafe.x)) {

						newFront();
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Moves the last child to the front and shifts content by its size. The size is read from the
	/// cached _lastElement, which is that same child before the reorder. At index 0 without force,
	/// it only marks the top border.
	/// </summary>
	public void newFront(bool force = false) {

		if(force || _hiddenElements > 0) {
			_inTopBorder = false;
			_inBotBorder = false;
			
			_resetScrollDelta = true;
			content.GetChild(content.childCount -1).SetAsFirstSibling();
			if(vertical) {
				content.anchoredPosition += Vector2.up * (_lastElement.rect.height);
			} 
			if(horizontal) {
				content.anchoredPosition -= Vector2.right * (_lastElement.rect.width);
			}
			
			assingElements();
			
			_hiddenElements --;
			// The new first child receives the now-lowered first index.
			OnNewIndexEvent.Invoke(content.GetChild(0).gameObject, _hiddenElements);
		} else {
			// alcanzamos el top

			_inTopBorder = true;
		}
	}
	
	
	public void newTail(bool force = false) {
		// force does not override the bottom border.
		if(_inBotBorder)
			return;
		// Example: with 10 items and _screenElements 1, recycling is allowed while _hiddenElements
		// is at most 6. At 7 the last child shows 7 + 1 + 1 = 9, the final item, and the next call
		// sets the bottom border.
		if(force || _hiddenElements <= _numElements -( _screenElements + 3)) {
			_inBotBorder = false;
			_inTopBorder = false;
			
			_resetScrollDelta = true;
			
			_hiddenElements ++;
			
			// The top child moves to the end, and content shifts back by its height or width so
			// the remaining children stay in place.
			content.GetChild(0).SetAsLastSibling();
			if(vertical) {
				content.anchoredPosition -= Vector2.up * (_topElement.rect.height);
			} 
			if(horizontal) {
				content.anchoredPosition += Vector2.right * (_topElement.rect.width);
			}
			
			assingElements();
			
			OnNewIndexEvent.Invoke(content.GetChild(content.childCount - 1).gameObject, _hiddenElements + _screenElements + 1);
			
		} else {
			// alcanzamos el bot
			
			_inBotBorder = true;
		}
	}
	
	
	
	
	
	public override void OnBeginDrag (PointerEventData eventData)
	{
		_dragging = true;
		
		base.OnBeginDrag (eventData);
		
	}
	
	/// <summary>
	/// After a child has moved, ScrollRect's stored drag start no longer matches the content. The
	/// drag is therefore started again from the current pointer and content position instead of
	/// applying this delta.
	/// </summary>
	public override void OnDrag (PointerEventData eventData)
	{
		if(!_resetScrollDelta) {
			base.OnDrag (eventData);
		} else {
			base.OnInitializePotentialDrag(eventData);
			base.OnBeginDrag(eventData);
			_resetScrollDelta = false;
		}
	}
	
	/// <summary>
	/// Arms the one-shot velocity replay and records the direction of the last drag.
	/// </summary>
	public override void OnEndDrag (PointerEventData eventData)
	{
		_inertiaSetted = false;
		_dragging = false;
		if(vertical) {
			_goingUp = (_lastVelocity.y >0)?true:false;
		} else if(horizontal) {
			_goingUp = (_lastVelocity.x >0)?true:false;
		}
		
		
		
		
		base.OnEndDrag (eventData);
	}
	
	
	
	/// <summary>
	/// Resets _hiddenElements only when at the starting border of the current mode; in reverse mode
	/// with 10 items and _screenElements 1 it becomes 7.
	/// </summary>
	public void SetNumElements(int numElements) {
		_numElements = numElements;
		if(isInTopBorder() && !_downOrRightToTopOrLeft) {
			_hiddenElements = 0;
		} else if(isInBotBorder() && _downOrRightToTopOrLeft) {
			_hiddenElements = _numElements - (_screenElements + 2);
		}
	}
	
	/// <summary>
	/// Jumps to the start and renumbers every child from 0 in sibling order.
	/// </summary>
	public void moveTop() {
		if(vertical) {
			verticalNormalizedPosition  = 1;
			_inTopBorder = true;
			SetNumElements(_numElements);
			
			int index = 0;
			foreach (Transform element in content)
			{
				if (OnNewIndexEvent != null)
					OnNewIndexEvent.Invoke(element.gameObject, index++);
			}
			
			// The bottom border is reached at once when the children already cover all items.
			_inBotBorder = content.childCount >= _numElements;
		} else {
			// A horizontal normalized position of 0 is the left edge.
			horizontalNormalizedPosition = 0;
			_inTopBorder = true;
			SetNumElements(_numElements);
			
			int index = 0;
			foreach (Transform element in content)
			{
				if (OnNewIndexEvent != null)
					OnNewIndexEvent.Invoke(element.gameObject, index++);
			}
		}
	}
	
	/// <summary>
	/// Acts only in vertical reverse mode: jumps to the end and numbers the children backward from
	/// the last item.
	/// </summary>
	public void moveBot() {
        if (vertical && _downOrRightToTopOrLeft)
        {
            verticalNormalizedPosition = 0;
            _inBotBorder = true;
            SetNumElements(_numElements);

            for (int i = content.childCount - 1; i >= 0; --i) {
                Transform element = content.GetChild(i);
                // Example: 10 items and 3 children give indices 7, 8 and 9; negative indices,
                // which occur when there are more children than items, are skipped.
                int index = _numElements - (content.childCount - i);
                if (index >= 0)
                    OnNewIndexEvent.Invoke(element.gameObject, index);
            }
        }
	}
	
	public bool isInAnyBorder() {
		return _inBotBorder || _inTopBorder;
	}
	
	public bool isInTopBorder() {
		return _inTopBorder;
	}
	
	public bool isInBotBorder() {
		return _inBotBorder;
	}
	
	public int getNumElements() {
		return _numElements;
	}
	
	public int getScreenElements() {
		return _screenElements;
	}
}
