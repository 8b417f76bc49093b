/*
 * Places the direct children in a line, or in a grid when _numPerColumns is above 1, using the
 * first child's size as the size of every cell. Reposition measures that size and picks a start
 * point from the alignment and offsets. It then steps each child along the line and wraps to a new
 * line every _numPerColumns children. resize fits this object's RectTransform to the spread of
 * child positions, so it needs to run after Reposition.
 */
using UnityEngine;


public class UIList : MonoBehaviour {

	public enum ElementsOrder {
		None,
		Alphabetical
	}
	
	public enum ElementsOrientation {
		Horizontal,
		Vertical
	}
	
	public enum ElementsPositions {
		TO_RIGHT,
		TO_LEFT,
		CENTERED
	}

	public ElementsOrientation _orientation = ElementsOrientation.Horizontal;
	public ElementsPositions _positions = ElementsPositions.TO_RIGHT;
	public float _spaceBetween = 0;
    public ElementsOrder _order = ElementsOrder.None;

	[Header("Offsets")]
	public Vector2 _initialOffset = Vector2.zero;
	public Vector2 _endOffset = Vector2.zero;
	
	/// <summary>
	/// Cell size: a RectTransform's rect, or a sprite's pixel size divided by 100.
	/// </summary>
	private Vector2 _sizeObject = new Vector2();
	
	/// <summary>
	/// Child count and placement counter for the current Reposition, read by changeRowPosition.
	/// </summary>
	private int _numElements = 0;
	private int _indexElements = 0;
	private bool _setFirstPos;

    /// <summary>
    /// Children per line before wrapping; 1 disables wrapping.
    /// </summary>
    public int _numPerColumns = 1;
    /// <summary>
    /// In a horizontal layout, true sends new lines downward; in a vertical one, it sends them to
    /// the right.
    /// </summary>
    public bool _columsToBot = true;
	
	/// <summary>
	/// Width is the first child's size plus the spread between the lowest and highest child
	/// centers, plus both offsets; children at x 0, 120 and 240 that are 100 wide give 340. A
	/// nonzero X replaces this, so the width before offsets is exactly X; Y works the same way.
	/// </summary>
	public void resize(float X = 0, float Y = 0) {
		if(transform.childCount <= 0)
			return;
		float minX = float.MaxValue;
		float maxX = float.MinValue;
		float minY = float.MaxValue;
		float maxY = float.MinValue;
		Vector3 lp;
		foreach(Transform t in transform) {
			lp = t.localPosition;
			if(lp.y < minY) {
				minY = lp.y;
			}
			if(lp.y > maxY) {
				maxY = lp.y;
			}
			if(lp.x < minX) {
				minX = lp.x;
			}
			if(lp.x > maxX) {
				maxX = lp.x;
			}
		}
		// Requires the first child to have a RectTransform.
		Vector3 s = lp = transform.GetChild(0).GetComponent<RectTransform>().sizeDelta;
		if(X!=0) {
			minX = s.x;
			maxX = X;
		}
		if(Y!=0) {
			minY = s.y;
			maxY = Y;
		}
		GetComponent<RectTransform>().sizeDelta = _initialOffset + new Vector2(s.x + maxX-minX, s.y + maxY-minY) + _endOffset;
	}
	
	public void Reposition(bool setFirstPos = true) {
		
		// Clears this object's own size before measuring.
		GetComponent<RectTransform>().sizeDelta = new Vector2(0,0);
		
		calculateSize();
		
		_setFirstPos = setFirstPos;
		
		// Without setFirstPos, placement starts at _initialOffset with no alignment shift.
		// Otherwise the first line is aligned for at most _numPerColumns children.
		Vector2 position = (_setFirstPos) ? firstPosition((_numPerColumns > 1) ? Mathf.Min(transform.childCount, _numPerColumns) : transform.childCount) : _initialOffset;
		
		_numElements = transform.childCount;
		_indexElements = 0;
		foreach(Transform child in transform) {
			
			child.localPosition = position;

			_indexElements ++;

			// Example: with 3 per line and 7 children, wrapping happens after the 3rd and 6th, and
			// the last line is laid out for the 1 child left.
			if(_numPerColumns > 1 && _indexElements % _numPerColumns == 0) {
				position = changeRowPosition(position);
			} else {
				position = nextPosition(position);
			}
		}
	}
	
	/// <summary>
	/// Finds a line's first position: half a cell in for TO_RIGHT and TO_LEFT, or half the line's
	/// span back for CENTERED. For example, 3 cells 100 wide with 10 spacing start at -110, giving
	/// -110, 0 and 110.
	/// </summary>
	private Vector2 firstPosition(int numElements) {
		Vector2 position = Vector2.zero;
		if(_orientation == ElementsOrientation.Horizontal) {
			if(_positions == ElementsPositions.TO_RIGHT) {
				position += Vector2.right*_sizeObject.x*0.5f;
			} else if(_positions == ElementsPositions.TO_LEFT) {
				position -= Vector2.right*_sizeObject.x*0.5f;
			} else if(_positions == ElementsPositions.CENTERED && numElements > 1) {
				position -= Vector2.right*0.5f*(numElements-1)*(_sizeObject.x + _spaceBetween);
			}
		} else {
			// In the vertical layout, TO_RIGHT runs downward and TO_LEFT runs upward.
			if(_positions == ElementsPositions.TO_RIGHT) {
				position -= Vector2.up*_sizeObject.y*0.5f;
			} else if(_positions == ElementsPositions.TO_LEFT) {
				position += Vector2.up*_sizeObject.y*0.5f;
			} else if(_positions == ElementsPositions.CENTERED) {
				position += Vector2.up*0.5f*(numElements-1)*(_sizeObject.y + _spaceBetween);
			}
		}
		return _initialOffset + position;
	}
	
	/// <summary>
	/// CENTERED steps the same way as TO_RIGHT, because its start was already moved back by half
	/// the span.
	/// </summary>
	private Vector2 nextPosition(Vector2 position) {
		if(_orientation == ElementsOrientation.Horizontal) {
			if(_positions == ElementsPositions.TO_RIGHT) {
				position += Vector2.right*(_sizeObject.x + _spaceBetween);
			} else if(_positions == ElementsPositions.TO_LEFT) {
				position -= Vector2.right*(_sizeObject.x + _spaceBetween);
			} else if(_positions == ElementsPositions.CENTERED) {
				position += Vector2.right*(_sizeObject.x + _spaceBetween);
			}
		} else {
			if(_positions == ElementsPositions.TO_RIGHT) {
				position -= Vector2.up*(_sizeObject.y + _spaceBetween);
			} else if(_positions == ElementsPositions.TO_LEFT) {
				position += Vector2.up*(_sizeObject.y + _spaceBetween);
			} else if(_positions == ElementsPositions.CENTERED) {
				position -= Vector2.up*(_sizeObject.y + _spaceBetween);
			}
		}
		return position;
	}
	
	public Vector2 changeRowPosition(Vector2 position) {
		// The incoming position is ignored; the next line is aligned for the children still to be
		// placed, up to _numPerColumns.
		position = (_setFirstPos) ? firstPosition(Mathf.Min(_numPerColumns, _numElements - _indexElements)) : Vector2.zero;
		if(_orientation == ElementsOrientation.Horizontal) {
			// The line number is _indexElements / _numPerColumns. Example: after the first 3 of 3
			// per line, with cells 50 high and 10 spacing, the second line sits 60 away.
			Vector2 newPos = Vector2.up*(_sizeObject.y + _spaceBetween)*(_indexElements/_numPerColumns);
			if(_columsToBot) {
				position -= newPos;
			} else {
				position += newPos;
			}
		} else {
			Vector2 newPos = Vector2.right*(_sizeObject.x + _spaceBetween)*(_indexElements/_numPerColumns);
			if(_columsToBot) {
				position += newPos;
			} else {
				position -= newPos;
			}
		}
		return position;
	}
	
	/// <summary>
	/// Uses the first child's size; a child without a RectTransform must have a SpriteRenderer with
	/// a sprite.
	/// </summary>
	private void calculateSize() {
		if(transform.childCount <= 0)
			return;
		switch (_orientation)
        {
            case ElementsOrientation.Horizontal:
                    RectTransform rt = transform.GetChild(0).GetComponent<RectTransform>();
                    if (rt != null)
                        _sizeObject.Set(rt.rect.width, rt.rect.height);
                    else
                        _sizeObject.Set(transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.rect.width / 100f, transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.rect.height / 100f);
    
                    // In the horizontal layout, an infinite or NaN width falls back to the largest
                    // width and height found among all children.
                    if (float.IsInfinity(_sizeObject.x) || float.IsNaN(_sizeObject.x))
                    {
                        _sizeObject = Vector2.zero;
                        foreach (Transform t in transform)
                        {
                            RectTransform t_rt = t.GetComponent<RectTransform>();
                            if (t_rt != null)
                                _sizeObject.Set(Mathf.Max(t_rt.rect.width,_sizeObject.x),Mathf.Max(t_rt.rect.height,_sizeObject.y));
                            else
                                _sizeObject.Set(Mathf.Max(_sizeObject.x,t.GetComponent<SpriteRenderer>().sprite.rect.width / 100f), Mathf.Max(_sizeObject.y,t.GetComponent<SpriteRenderer>().sprite.rect.height / 100f));
                        }
                    }
                break;
            case ElementsOrientation.Vertical:
                    rt = transform.GetChild(0).GetComponent<RectTransform>();
                    if (rt != null)
                        _sizeObject.Set(rt.rect.width, rt.rect.height);
                    else
                        _sizeObject.Set(transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.rect.width / 100f, transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.rect.height / 100f);

                break;
        }
	}
	
	/// <summary>
	/// Takes effect at the next Reposition.
	/// </summary>
	public void setNumPerColumns(int col) {
		_numPerColumns = col;
	}
	
	public void setSpaceBetweenElements(float spaceBetween) {
		_spaceBetween = spaceBetween;
	}
}
