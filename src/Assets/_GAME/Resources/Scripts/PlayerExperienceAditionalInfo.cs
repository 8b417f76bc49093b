/*
 * Detail panel for experience. init stores the owning counter and caches three labels. updateData
 * reads current XP from the main player's resources and shows the level, XP within that level over
 * the level's max, and a next-level message. While the panel is active, any touch or key press
 * asks the owner to close it.
 */
using System.Collections.Generic;
using Cocos2D;
using TMPro;
using UnityEngine;

public class PlayerExperienceAditionalInfo : GUIElement
{
    private TextMeshProUGUI _textLevel;
    private TextMeshProUGUI _expValue;
    private TextMeshProUGUI _nextLevelText;

    private PlayerExpCounter _playerCounter;

    public void init(PlayerExpCounter playerCounter)
    {
        _playerCounter = playerCounter;
        _textLevel = transform.Find("BG/Level").GetComponent<TextMeshProUGUI>();
        _expValue = transform.Find("BG/Exp").GetComponent<TextMeshProUGUI>();
        _nextLevelText = transform.Find("BG/nextLevelText").GetComponent<TextMeshProUGUI>();
    }

    public void updateData()
    {
        int xp = DataPersistent.Instance.getMainPlayer().getResourceM().getCurrentValue(EResource.EXPERIENCE);
        int level;
        int remainingXP;
        PowerLevelExperienceModel.getLevelAndRemainingXP(xp, out level, out remainingXP);
        int maxXP = PowerLevelExperienceModel.getMaxXP(level);

        _textLevel.text = level + "";
        _expValue.text = remainingXP + "/" + maxXP;

        // The message gets the level plus one, so at level 4 "<level>" becomes 5.
        KeyValuePair<string, string> replaceKeyValue = new KeyValuePair<string, string>("<level>", (level + 1).ToString());
        _nextLevelText.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_TO_LEVEL, replaceKeyValue);
    }

    public void Update()
    {
        if (Input.touchCount > 0 || Input.anyKeyDown)
        {
            _playerCounter.closeAditionalInfo();
        }
    }
}
