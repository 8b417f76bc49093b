using UnityEngine;
using TMPro;

public class ResourcePerStar : MonoBehaviour
{
    public TextMeshProUGUI _text;

	// Use this for initialization
	void Start ()
	{
        BigMapNodeInfo bigMapNodeInfo = BigMap.Instance.getLastVisitedNodeInfo();
        int resPerStar = PVEResourceLootPerStarModel.getResourceLootPerStar(bigMapNodeInfo.model.Level, EResource.GOLD);
        // Hidden in the tutorial, or when the node's level gives no gold per star. Only gold is
        // looked up.
        if (GameInfo.Instance.playingTutorial || resPerStar <= 0)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            _text.text = "Res per Stars " + resPerStar;
        }
    }
}
