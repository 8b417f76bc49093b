// The game's sprite cache, with its GUI and world-map atlases.
using UnityEngine;

public class GarnoVikSpriteCache : SpriteCache<GarnoVikSpriteCache>
{
    public const string GUI_ATLAS = ATLAS_FOLDER + "gui_all";
    public const string BIG_MAP_ATLAS = ATLAS_FOLDER + "Big_Map";

    public Sprite getGUISprite(string name)
    {
        return spriteFrameByName(name, GUI_ATLAS);
    }

    public Sprite getBigMapSprite(string name)
    {
        return spriteFrameByName(name, BIG_MAP_ATLAS);
    }
}
