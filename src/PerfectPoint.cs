using UnityEngine;

/// <summary>
/// The mark in the middle of a block's top. It hides itself when the stick touches it, so that it
/// counts once.
/// </summary>
public class PerfectPoint : MonoBehaviour {

    public void OnCollideStick()
    {
        gameObject.SetActive(false);
    }
}
