using UnityEngine;

/// <summary>
/// A block to stand on. The game marks the one the hero stands on as active, and the stick ignores
/// that one.
/// </summary>
public class Block : MonoBehaviour {

    public bool m_bActive;

    public bool IsActive()
    {
        return m_bActive;
    }
}
