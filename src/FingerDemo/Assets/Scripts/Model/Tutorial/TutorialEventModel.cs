/*
 * Serializable tutorial event row holding up to three texts, darken and tap-to-advance flags,
 * image, music and sound names, a start delay, and start and end dependency strings.
 */
using System;
 
[Serializable]
public class TutorialEventModel : BaseModel<TutorialEventModel>
{
    /// <summary>
    /// Fixed event names as text constants, for code to refer to particular events.
    /// </summary>
    public const string TID_ENDING_TUTORIAL_1 = "Finish tutorial 1";
    public const string BATTLE_CAGED_OLD_GUY_1 = "Battle Caged old guy 1";
    public const string BIG_MAP_OLD_GUY_1_THANK_YOU = "Big map old guy 1 thank you";
    public const string BIG_MAP_OLD_GUY_2_PREPARE_IN_VILLAGE = "Big map old guy 2 prepare in village";
    public const string VILLAGE_OLD_GUY_1_COLLECT_CARAVAN = "Village old guy 1 collect caravan";
    public const string VILLAGE_OLD_GUY_2_TRAIN_ARMY = "Village old guy 2 train army";
    public const string VILLAGE_OLD_GUY_3_RECHARGE_MANA = "Village old guy 3 recharge mana";
    public const string VILLAGE_OLD_GUY_4_BUILD_TOWER = "Village old guy 4 build tower";
    public const string VILLAGE_OLD_GUY_5_CHOSE_A_NAME = "Village old guy 5 Chose a name";

    public String Name;
    public String TutorialText1;
    public String TutorialText2;
    public String TutorialText3;
    public bool Darken;
    public String OldGuyImage;
    public String RightAlignTextBox;
    public String TutorialMusic;
    public String TutorialSound;
    public int StartDelay ;
    /// <summary>
    /// Dependencies are held as raw strings; this class does not parse them.
    /// </summary>
    public String DependenciesStart;
    public String DependenciesEnd;
    public bool TapForNextText;
}
