using UnityEngine;

// Look of the chest roulette: the curve along which GUIChestSlotMachine rolls its list (fast start, slow stop).
public class TreasureChestGraphic : MonoBehaviour
{
    public AnimationCurve curves = new AnimationCurve(new Keyframe(0f, 0f, 2f, 2f), new Keyframe(1f, 1f, 0f, 0f));
}
