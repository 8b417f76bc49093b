/*
 * Shows a floating number above the parent Caravan for each OnCollect event. Each number in a
 * collection run is raised by _offsetValue, and OnFinishCollect resets that stacking.
 */
using UnityEngine;

public class CaravanFloatingNumber : MonoBehaviour {
    public Vector3 _offsetValue;
    Caravan _caravan;
    Vector3 _offset;
    // Use this for initialization
    void Start() {


        // A Caravan must exist on this object or a parent, or the listener registration fails.
        _caravan = GetComponentInParent<Caravan>();
        registerAllListeners();
    }
    protected void registerAllListeners() {
        _caravan.OnCollect += onCollect;
        _caravan.OnFinishCollect += onFinishCollect;
    }
    private void onFinishCollect() {
        _offset = Vector3.zero;
    }
    private void onCollect(EResource res,int value) {
        FloatingElementInfo floatingElementInfo = new FloatingElementInfo();
        floatingElementInfo.text = value.ToString();
        floatingElementInfo.lifeTime = 1;
        floatingElementInfo.posX = _caravan.transform.position.x;
        // With _offsetValue.y of 0.3, the third number of a run appears 1.6 units above the cart.
        floatingElementInfo.posY = _caravan.transform.position.y + 1f + _offset.y;
        floatingElementInfo.fontSize = 40;
        floatingElementInfo.scale = 0.007f;
        if (res == EResource.FOOD) {

            floatingElementInfo.color = new Color(75, 0, 130);
        } else if (res == EResource.GOLD) {
            floatingElementInfo.color = new Color(255, 215, 0);
        } else if (res == EResource.IRON) {
            floatingElementInfo.color = new Color(0, 1, 0);
        }

        Singleton<BattleMap>.Instance.addFloatingElement(floatingElementInfo);

        // The offset accumulates until onFinishCollect resets it to zero.
        _offset += _offsetValue;
    }
}
