/*
 * Turns off its own GameObject as soon as Awake runs.
 */
using UnityEngine;

public class DeactivateMe : MonoBehaviour {

    void Awake()
    {
        this.gameObject.SetActive(false);
    }
}
