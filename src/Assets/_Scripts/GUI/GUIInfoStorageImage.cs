/*
 * Sets an image to the full-capacity sprite of a resource storage or collector and places it for
 * the given building level. The sprite name is built from the resource, the building kind and the
 * capacity, then looked up in a buildings atlas. The image is then sized to three times the
 * sprite's native size and moved to an anchored position picked by resource, kind and level.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIInfoStorageImage : MonoBehaviour
{
    public GUIInfoStorageImage()
    {

    }

    public void updateImage(TID tid, EResource res, bool isCollector, int level)
    {
        GetComponent<Image>().enabled = true;
        // Name example: GOLD with isCollector true gives "gold_mine_full", other collectors use
        // "collector", and STONES storage gives "stones_storage_full".
        string prefix = res.ToString().ToLower();
        prefix += "_" + (isCollector ? (res == EResource.GOLD ? "mine" : "collector") : "storage");
        prefix += "_" + BHUDStorageImage.TCapacity.FULL.ToString().ToLower();

        Sprite newImage = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(
			prefix,
			"FullAtlas/buildings_and_misc");

        GetComponent<Image>().sprite = newImage;
        Vector3 position = Vector3.zero;
        // Native size is applied before tripling, so the final size follows the new sprite rather
        // than any earlier size.
        GetComponent<Image>().SetNativeSize();
        (transform as RectTransform).sizeDelta *= 3;
        // The tripled size is captured here and written back after positioning.
        Vector2 size = (transform as RectTransform).sizeDelta;
        // Gold collectors get one position at every level; other collectors have their own
        // positions for levels 1 and 4 and share one position for the rest.
        if (isCollector)
        {
            if (res == EResource.GOLD)
            {
                switch (level)
                {
                    default:
                        position = new Vector3(34, 80, 0);
                        break;
                }
            }
            else
            {
                switch (level)
                {
                    case 1:
                        position = new Vector3(36.7f, 63.4f, 0);
                        break;
                    case 4:
                        position = new Vector3(36.7f, 68, 0);
                        break;
                    default:
                        position = new Vector3(34, 68, 0);
                        break;
                }
            }
        }
        else
        {
            // Stones storage has its own position for level 1; level 2 and every higher level
            // share one position.
            if (res == EResource.STONES)
            {
                switch (level)
                {
                    case 1:
                        position = new Vector3(82.2f, 176.5f, 0);
                        break;
                    case 2:
                        position = new Vector3(87.7f, 204.5f, 0);
                        break;
                    default:
                        position = new Vector3(87.7f, 204.5f, 0);
                        break;
                }
            }
            else if (res == EResource.GOLD)
            {
                // Gold storage and the final branch share positions for levels 1 to 6 and differ
                // only at levels 7 and 8; levels outside 1 to 8, including 0, use the default.
                switch (level)
                {
                    case 1:
                        position = new Vector3(80, 98, 0);
                        break;
                    case 2:
                        position = new Vector3(80, 112, 0);
                        break;
                    case 3:
                        position = new Vector3(80, 123, 0);
                        break;
                    case 4:
                        position = new Vector3(100, 190, 0);
                        break;
                    case 5:
                        position = new Vector3(100, 194, 0);
                        break;
                    case 6:
                        position = new Vector3(100, 194, 0);
                        break;
                    case 7:
                        position = new Vector3(104, 205, 0);
                        break;
                    case 8:
                        position = new Vector3(101, 214, 0);
                        break;
                    default:
                        position = new Vector3(34, 68, 0);
                        break;
                }
            }
            else
            {
                // Any storage whose resource is neither stones nor gold lands here.
                switch (level)
                {
                    case 1:
                        position = new Vector3(80, 98, 0);
                        break;
                    case 2:
                        position = new Vector3(80, 112, 0);
                        break;
                    case 3:
                        position = new Vector3(80, 123, 0);
                        break;
                    case 4:
                        position = new Vector3(100, 190, 0);
                        break;
                    case 5:
                        position = new Vector3(100, 194, 0);
                        break;
                    case 6:
                        position = new Vector3(100, 194, 0);
                        break;
                    case 7:
                        position = new Vector3(104, 212, 0);
                        break;
                    case 8:
                        position = new Vector3(101, 218, 0);
                        break;
                    default:
                        position = new Vector3(34, 68, 0);
                        break;
                }
            }
        }

        (transform as RectTransform).anchoredPosition = position;
        (transform as RectTransform).sizeDelta = size;

    }
}
