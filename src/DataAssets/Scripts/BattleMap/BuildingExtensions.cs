// Game class (battle map graphics): helpers for building graphics, like the honor decorations of a town hall.
using UnityEngine;

public static class BuildingExtensions
{
    // Shows the town hall decorations of the honor rank the points reach; hides the ones the rank has none of.
    public static void setupHonor(int honorPoints, SpriteRenderer middleSprite, SpriteRenderer backSprite, SpriteRenderer topSprite)
    {
        HonorModel model = HonorModel.getHonorModel(honorPoints);
        string atlasName = "FullAtlas/" + model.THDecExportNameBase;
        setupDecoration(middleSprite, model.THDecMiddleExportName, atlasName);
        setupDecoration(backSprite, model.THDecBackExportName, atlasName);
        setupDecoration(topSprite, model.THDecTopExportName, atlasName);
    }

    private static void setupDecoration(SpriteRenderer sprite, string exportName, string atlasName)
    {
        if (sprite == null)
        {
            return;
        }
        bool visible = !string.IsNullOrEmpty(exportName);
        sprite.enabled = visible;
        if (visible)
        {
            sprite.sprite = SpriteCache<GarnoVikSpriteCache>.Instance.spriteFrameByName(exportName, atlasName);
        }
    }
}
