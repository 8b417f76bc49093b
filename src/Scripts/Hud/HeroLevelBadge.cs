/*
 * Sets the text of the NameSprite TextMeshPro label under this badge, and hides the badge by
 * deactivating its GameObject.
 */
using UnityEngine;
using TMPro;

public class HeroLevelBadge : MonoBehaviour
{
	private void Awake ()
	{
		this.enabled = false;
		this.useGUILayout = false;
	}

	public void setNameSprite (string text)
	{
		transform.Search<TextMeshProUGUI> ("NameSprite").text = text;
	}
	
	public void hide ()
	{
		this.gameObject.SetActive (false);
	}
}
