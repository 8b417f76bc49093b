/*
 * Holds game-wide settings in one singleton: the supported language codes, the selected language,
 * a tutorial flag and a store page link.
 */
using UnityEngine.UI;
using UnityEngine;

public class GameInfo : Singleton<GameInfo> {
    
    public enum Language {
        EN,
        FR,
        DE,
        ES,
        IT,
        NL,
        NO,
        PT,
        TR,
    }

	public const string gameVersion = "0.0.9";

	[HideInInspector]
	public bool playingTutorial = false;

	public string marketDir = "market://details?id=com.selvabex.wargrounds";

	[HideInInspector]
	public Language gameLanguage;

}
