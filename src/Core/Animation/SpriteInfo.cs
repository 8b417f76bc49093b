using System.Collections.Generic;

// What the sprite cache knows of one atlas: the resource file it loads from and the animations drawn in it.
public class SpriteInfo
{
    public class AnimationInfo
    {
        public string name;
        public int numFrames;

        public AnimationInfo(string name, int numFrames)
        {
            this.name = name;
            this.numFrames = numFrames;
        }
    }

    public string fileName;
    public Dictionary<string, AnimationInfo> animationsDic = new Dictionary<string, AnimationInfo>();

    public SpriteInfo(string fileName)
    {
        this.fileName = fileName;
    }

    public void addAnimation(string name, int numFrames)
    {
        animationsDic[name] = new AnimationInfo(name, numFrames);
    }
}
