/*
 * Shows a building sprite for a resource's collector or storage, always in its full-capacity
 * frame, and places it at a fixed local offset for each case.
 */
using UnityEngine;

public class GUIShopStorageImage : MonoBehaviour {

    public void hide()
    {
        GetComponent<UnityEngine.UI.Image>().enabled = false;
    }

    public void updateImage(EResource res, bool isCollector)
    {
        GetComponent<UnityEngine.UI.Image>().enabled = true;
        // The sprite name is built as resource_kind_capacity in lower case, and a gold collector
        // is named mine. For FOOD as a collector this gives food_collector_full.
        string name = res.ToString().ToLower();

        name += "_";
        name += (isCollector ? (res == EResource.GOLD ? "mine" : "collector") : "storage");

        name += "_"; 
        name += BHUDStorageImage.TCapacity.FULL.ToString().ToLower();

        Sprite sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(name,"FullAtlas/buildings_and_misc");
        GetComponent<UnityEngine.UI.Image>().sprite = sprite;

        Vector3 pos = Vector3.zero;

        // Offsets depend on collector versus storage; food collectors and stone storages each get
        // their own values.
        if(isCollector)
        {
            if (res == EResource.FOOD)
                pos = new Vector3(-62f, -51.1f, 0);
            else
                pos = new Vector3(-62f, -46f, 0);
        }
        else
        {
            if (res == EResource.STONES)
                pos = new Vector3(0f, 44.2f, 0);
            else
                pos = new Vector3(0, 17.5f, 0);
        }

        transform.localPosition = pos;
    }
}
