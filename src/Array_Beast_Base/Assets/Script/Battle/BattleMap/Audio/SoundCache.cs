// Audio clips by Resources path, loaded once.
using System.Collections.Generic;
using UnityEngine;

public class SoundCache
{
    /// <summary>
    /// Created on the first read of Instance and kept after that.
    /// </summary>
    private static SoundCache instance;

    private readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    public static SoundCache Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SoundCache();
            }
            return instance;
        }
    }

    public AudioClip audioClipByFileName(string fileName)
    {
        AudioClip clip;
        // A clip that is not found is stored too. Resources.Load gives null, that null is cached,
        // and later calls return null without loading again.
        if (!clips.TryGetValue(fileName, out clip))
        {
            clip = Resources.Load<AudioClip>(fileName);
            clips[fileName] = clip;
        }
        return clip;
    }
}
