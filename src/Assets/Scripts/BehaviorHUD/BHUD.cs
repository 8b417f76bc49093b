/*
 * Keeps one entity reference and a pending-hide flag. hide() starts a fade-out and registers a
 * time planner that calls forceHide after _timeShowAndHide seconds, while show(), forceHide() and
 * OnDestroy cancel that planner, so a hide that is still pending can't switch the overlay off
 * later. Subclasses hook and unhook the entity through registerAllListeners and
 * unRegisterAllListeners.
 */
using Cocos2D;
using UnityEngine;

// Base of the overlays drawn over a battle-map entity (name, level, bars, signals).
// setBuildingAndRegisterListeners() ties it to the entity: init() runs and, through the base init(), registerAllListeners().
// show()/hide() switch the GameObject on/off, fading a CanvasGroup when the overlay has one.
public abstract class BHUD : MonoBehaviour
{
    public float _offsetYPosition = 0f;
    public float _timeShowAndHide = 0.2f;

    protected BattleMapGameEntity _bmEntity;

    private bool _hiding;
    private int _hideInvokeId;

    public void setBuildingAndRegisterListeners(BattleMapGameEntity entity)
    {
        // Listeners are removed only when switching to another entity; passing the same entity
        // again re-runs init without unregistering.
        if (_bmEntity != null && _bmEntity != entity)
        {
            unRegisterAllListeners();
        }
        _bmEntity = entity;
        init();
    }

    public virtual void init()
    {
        registerAllListeners();
    }

    protected virtual void registerAllListeners()
    {
    }

    public virtual void unRegisterAllListeners()
    {
    }

    public void setOffsetYPosition(float offsetY)
    {
        _offsetYPosition = offsetY;
    }

    public float getTimeShowAndHide()
    {
        return _timeShowAndHide;
    }

    // Above the entity's centre, half its height in cells (isometric tiles) plus the offset.
    public virtual void setPositionInMiddleTop()
    {
        if (_bmEntity == null)
        {
            return;
        }
        Point total = _bmEntity.getCommonModel().getTotalSize();
        // An entity with a total size y of 4 gives 4 * 0.5 * tile height * 0.5, one tile height
        // above its centre, plus the offset.
        float height = total.y * 0.5f * Constants.BATTLE_MAP_TILE_SIZE_Y * 0.5f + _offsetYPosition;
        Vector2 center = _bmEntity.getCenter();
        // The current z is kept, and only x and y follow the entity.
        transform.position = new Vector3(center.x, center.y + height, transform.position.z);
    }

    public virtual void show()
    {
        // Cancelling first stops a pending forceHide from disabling the overlay right after it was
        // shown.
        cancelHide();
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup != null)
        {
            CCActionManager.Instance.RemoveAllActionsFromTarget(canvasGroup);
            // Fades from the current alpha, so a fade-out cut short carries on upward from where
            // it stopped.
            CCActionManager.Instance.AddAction(new CCActionFadeInCanvasGroup(_timeShowAndHide, canvasGroup.alpha, 1f), canvasGroup);
        }
    }

    public virtual void hide()
    {
        // Already off or already fading: nothing to do, which keeps a second hide planner from
        // being registered.
        if (!gameObject.activeSelf || _hiding)
        {
            return;
        }
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        // Without a CanvasGroup, or with a fade time of zero or less, the overlay switches off at
        // once.
        if (canvasGroup == null || _timeShowAndHide <= 0f)
        {
            forceHide();
            return;
        }
        _hiding = true;
        CCActionManager.Instance.RemoveAllActionsFromTarget(canvasGroup);
        CCActionManager.Instance.AddAction(new CCActionFadeOutCanvasGroup(_timeShowAndHide, canvasGroup.alpha, 0f), canvasGroup);
        // The planner gets a fresh ID, and its id is kept so cancelHide can unregister it.
        _hideInvokeId = SingletonEntity<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeShowAndHide, new InvokeTimeFinish(forceHide), _timeShowAndHide).id;
    }

    public void forceHide()
    {
        cancelHide();
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup != null)
        {
            CCActionManager.Instance.RemoveAllActionsFromTarget(canvasGroup);
        }
        gameObject.SetActive(false);
    }

    public virtual bool isVisible()
    {
        return gameObject.activeSelf && !_hiding;
    }

    private void cancelHide()
    {
        if (_hiding)
        {
            _hiding = false;
            // Guarded because the planner instance can be null at this point.
            if (SingletonEntity<GlobalTimePlanner>.Instance != null)
            {
                SingletonEntity<GlobalTimePlanner>.Instance.unRegisterPlanner(_hideInvokeId);
            }
        }
    }

    // A fade cut short by a disable is finished when the overlay comes back.
    protected virtual void OnEnable()
    {
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup != null && !_hiding)
        {
            canvasGroup.alpha = 1f;
        }
    }

    protected virtual void OnDestroy()
    {
        cancelHide();
    }
}
