/*
 * Animates a falling object and reports what it touches. StartDrop stores three callbacks, plays a
 * sound and rotates the object a quarter turn. The success callback fires when the turn is done,
 * and trigger contacts with inactive Block objects or PerfectPoint objects fire the other two.
 * StartAnimationDeath turns it further, drops it off-screen, plays a random clip and shakes the
 * camera before its callback runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Stick : MonoBehaviour
{
    public AudioClip m_drop;
    public AudioClip m_endDrop;
    public AudioClip m_death;
    /// <summary>
    /// One clip is picked at random from this array at the end of each death animation.
    /// </summary>
    public AudioClip[] m_deathEnd;

    private System.Action m_onDropSuccess;
    private System.Action m_onOnCollideBlock;
    private System.Action m_onOnCollidePerfectBlock;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void StartDrop(System.Action actionSuccess, System.Action actionOnCollideBlock, System.Action actionOnCollidePerfectBlock)
    {
        m_onDropSuccess = actionSuccess;
        m_onOnCollideBlock = actionOnCollideBlock;
        m_onOnCollidePerfectBlock = actionOnCollidePerfectBlock;
        StartCoroutine(AnimationDrop());
    }

    public void StartAnimationDeath(System.Action actionEndDeath)
    {
        StartCoroutine(AnimationDeath(actionEndDeath));
    }

    public float GetEndPoint()
    {
        // Adds twice the y scale to x. With x 100 and scale y 50, the end point is 200.
        return transform.position.x + transform.localScale.y * 2f;
    }

    IEnumerator AnimationDeath(System.Action action)
    {
        audio.PlayOneShot(m_death);

        yield return null;

        while (true)
        {
            Vector3 vAngles = transform.rotation.eulerAngles;
            // Turns 5.5 degrees per step. Reading eulerAngles keeps z within 0 to 360, and the
            // loop continues from 270 left by the drop until z falls below 180, then snaps to
            // exactly 180.
            vAngles.z -= 5.5f;

            transform.rotation = Quaternion.Euler(vAngles);

            vAngles = transform.rotation.eulerAngles;

            if (vAngles.z < 180f)
            {
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
                break;
            }

            yield return new WaitForFixedUpdate();
        }

        // Falls 50 units per step. The position that would be below -1000 is never applied, so the
        // object stops at the last value above it.
        while (true)
        {
            Vector3 vPos = transform.position;
            vPos.y -= 50f;

            if (vPos.y < -1000)
            {
                break;
            }

            transform.position = vPos;

            yield return new WaitForFixedUpdate();
        }

        int deathIndex = UnityEngine.Random.Range(0, m_deathEnd.Length);
        audio.PlayOneShot(m_deathEnd[deathIndex]);

        // The counter is decremented before the check, so the camera is shaken for 20 steps (19
        // down to 0), each step offset by up to 50 units on x and y from the saved position.
        int iFrames = 20;
        Vector3 vCameraPos = Camera.main.camera.transform.position;

        while (true)
        {
            iFrames--;
            if (iFrames < 0)
            {
                break;
            }

            Camera.main.camera.transform.position = vCameraPos + new Vector3(UnityEngine.Random.Range(-50f, 50f), UnityEngine.Random.Range(-50f, 50f), 0);
            yield return new WaitForFixedUpdate();
        }

        // Restores the saved camera position so the shake leaves no offset.
        Camera.main.camera.transform.position = vCameraPos;

        if (action != null)
        {
            action();
        }
    }

    IEnumerator AnimationDrop()
    {
        audio.PlayOneShot(m_drop);

        // Waits 0.3 seconds after the drop sound before turning.
        yield return new WaitForSeconds(0.3f);
        while (true)
        {
            Vector3 vAngles = transform.rotation.eulerAngles;
            vAngles.z -= 5.5f;

            transform.rotation = Quaternion.Euler(vAngles);

            vAngles = transform.rotation.eulerAngles;

            // Starting from z 0, the first step wraps to 354.5 and later steps count down, so the
            // loop stops on the step that passes 270 and snaps to it, making a 90 degree turn.
            if (vAngles.z < 270)
            {
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, 270));
                break;
            }

            yield return new WaitForFixedUpdate();
        }

        audio.PlayOneShot(m_endDrop);

        if (m_onDropSuccess != null)
        {
            m_onDropSuccess();
        }
    }

    /// <summary>
    /// The two callbacks used here are the ones stored by StartDrop. A Block triggers a report only
    /// if it is not active.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collider)
    {
        Block block = collider.GetComponent<Block>();

        if (block != null)
        {
            if (!block.IsActive())
            {
                m_onOnCollideBlock();
            }
        }

        // Checked separately from the Block test, so one collider carrying both components fires
        // both callbacks.
        PerfectPoint perfectPoint = collider.GetComponent<PerfectPoint>();
        if (perfectPoint != null)
        {
            m_onOnCollidePerfectBlock();
            perfectPoint.OnCollideStick();
        }
    }
}
