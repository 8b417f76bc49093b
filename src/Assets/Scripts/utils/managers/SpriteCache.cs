// Sprite lookups by name, cached: atlases are Resources folders ("FullAtlas/<name>") holding one sprite per frame.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// T is the derived cache class itself; Instance creates it with new T() on first use, with no
/// scene object involved.
/// </summary>
public class SpriteCache<T> where T : SpriteCache<T>, new()
{
    public const string ATLAS_FOLDER = "FullAtlas/";

    private static T instance;

    /// <summary>
    /// Keys are full Resources paths, and null results are stored as well (see spriteByName), so a
    /// missing sprite is looked up only once.
    /// </summary>
    private readonly Dictionary<string, Sprite> spritesByPath = new Dictionary<string, Sprite>();
    private readonly Dictionary<string, SpriteInfo> spriteInfos = new Dictionary<string, SpriteInfo>();
    /// <summary>
    /// Keyed by bare frame name across all atlases, so a frame loaded later overwrites an earlier
    /// one with the same name from another atlas.
    /// </summary>
    private readonly Dictionary<string, Sprite> framesByName = new Dictionary<string, Sprite>();

    // "name_0001" is frame 1 of animation "name".
    private static readonly Regex animationFrame = new Regex(@"^(.+)_(\d+)$");

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
    }

    public Sprite spriteByName(string path)
    {
        Sprite sprite;
        if (!spritesByPath.TryGetValue(path, out sprite))
        {
            // A missing path loads as null and is cached that way.
            sprite = Resources.Load<Sprite>(path);
            spritesByPath[path] = sprite;
        }
        return sprite;
    }

    public Sprite spriteFrameByName(string frameName, string atlasFile)
    {
        // The full path is the atlas folder plus the frame name, for example
        // FullAtlas/<atlas>/<frame>.
        Sprite sprite = spriteByName(atlasFile + "/" + frameName);
        if (sprite != null)
        {
            framesByName[frameName] = sprite;
        }
        return sprite;
    }

    // A frame of an atlas already in use, else a sprite of that name at the Resources root.
    public Sprite spriteFrameByName(string frameName)
    {
        Sprite sprite;
        // Only frames already registered by the atlas overload or by spriteInfo are found here;
        // any other name is loaded as a plain Resources path.
        if (framesByName.TryGetValue(frameName, out sprite))
        {
            return sprite;
        }
        return spriteByName(frameName);
    }

    public SpriteInfo spriteInfo(string atlasName)
    {
        SpriteInfo info;
        if (spriteInfos.TryGetValue(atlasName, out info))
        {
            return info;
        }

        // Unlike spriteFrameByName, atlasName here is relative to ATLAS_FOLDER.
        info = new SpriteInfo(ATLAS_FOLDER + atlasName);
        Dictionary<string, int> frameCounts = new Dictionary<string, int>();
        // The whole folder is loaded in one call, and each frame goes into both caches, so later
        // lookups in that atlas do not reload it.
        foreach (Sprite frame in Resources.LoadAll<Sprite>(info.fileName))
        {
            framesByName[frame.name] = frame;
            spritesByPath[info.fileName + "/" + frame.name] = frame;

            // The greedy (.+) splits at the last underscore: hero_walk_0003 counts toward
            // animation hero_walk. Three such frames give a count of 3; gaps in the numbering are
            // not checked.
            Match match = animationFrame.Match(frame.name);
            if (match.Success)
            {
                string animation = match.Groups[1].Value;
                int count;
                // On the first frame of an animation, TryGetValue leaves count at 0.
                frameCounts.TryGetValue(animation, out count);
                frameCounts[animation] = count + 1;
            }
        }
        foreach (KeyValuePair<string, int> animation in frameCounts)
        {
            info.addAnimation(animation.Key, animation.Value);
        }
        // The info is cached per atlasName, so a second call returns it without loading the folder
        // again.
        spriteInfos[atlasName] = info;
        return info;
    }
}
