using UnityEngine;

/// <summary>
/// Scrolls the ground by m_fSpeed on each frame between BeginMove and EndMove.
/// </summary>
public class GroundScroller : MonoBehaviour {

    public float m_fSpeed;

    private bool m_bMove;

    public void BeginMove()
    {
        m_bMove = true;
    }

    public void EndMove()
    {
        m_bMove = false;
    }

    void Update()
    {
        if (m_bMove)
        {
            transform.position += new Vector3(m_fSpeed, 0, 0);
        }
    }
}
