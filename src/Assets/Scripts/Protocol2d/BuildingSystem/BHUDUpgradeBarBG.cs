/*
 * Draws the background behind the upgrade bar, colored with _defaultColor. It is placed above the
 * building's center and placed again each time the building's can-build listener fires. Walls are
 * hidden with forceHide.
 */
using UnityEngine;
using UnityEngine.UI;

public class BHUDUpgradeBarBG : BHUD {
    public Color _defaultColor = Color.white;

    public override void init() {
        base.init();
        GetComponent<Image>().color = _defaultColor;

        setPositionInMiddleTop();
        show();
    }

    public override void setPositionInMiddleTop() {
        Point bounds = _bmEntity.getCommonModel().getTotalSize();
        // Height is half the building's tile height times half BATTLE_MAP_TILE_SIZE_Y, plus
        // _offsetYPosition; the entity's center then supplies x, and y with that height added.
        transform.position = (bounds.y * 0.5f * Vector3.up * Constants.BATTLE_MAP_TILE_SIZE_Y * 0.5f) + Vector3.up * _offsetYPosition;
        float posX = _bmEntity.getCenter().x;
        float posY = _bmEntity.getCenter().y;
        transform.setPosition(posX, posY + transform.position.y);
    }

    public override void show() {
        if (_bmEntity != null) {
            base.show();
        }
    }

    public override void hide() {
        // Walls use forceHide instead of the base hide.
        if (_bmEntity != null && _bmEntity.getCommonModel().getTID() == TID.TID_BUILDING_WALL) {
            forceHide();
        } else {
            base.hide();
        }
        
    }

    protected override void registerAllListeners() {
        (_bmEntity as Building).getController().getListeners().addCanBuildListener(moveBuilding);
    }

    public override void unRegisterAllListeners() {
        if (_bmEntity != null) {
            (_bmEntity as Building).getController().getListeners().removeCanBuildListener(moveBuilding);
        }
    }

    /// <summary>
    /// Every can-build notification repositions the background; the flag is ignored and the method
    /// always returns true.
    /// </summary>
    private bool moveBuilding(bool canBuild) {
        setPositionInMiddleTop();
        return true;
    }
}
