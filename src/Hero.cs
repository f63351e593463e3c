/*
 * Drives one character through animator states, a horizontal run, a click-triggered jump and a
 * camera pan. SetState stores the state, sets the matching animator bools and toggles the
 * AudioSource. StartRun and StartAnimateCamera each start a coroutine that adds m_fRunSpeed to x
 * every fixed step until a target x is passed, then clamp to it and invoke the stored callback. A
 * jump sets the state to JUMP, which pauses the run loop, and AnimateJump restores MOVE when it
 * lands. SetState uses the animator cached in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Hero : MonoBehaviour {

    /// <summary>
    /// Units added to x on each fixed step, used by both the hero run and the camera pan.
    /// </summary>
    public float m_fRunSpeed;
    public float m_fHalfSize;
    public Transform m_cameraPoint;
    public GroundScroller m_groundScaler;
    public Transform m_jatpack;
    public AudioClip m_deathAudio;
    public bool m_bDeath;

    /// <summary>
    /// Target x for AnimateRun, set by StartRun.
    /// </summary>
    private float m_fStopPoint;
    private System.Action m_actionEndRun;
    private System.Action m_actionEndCameraAnim;

    private Animator m_animator;
    /// <summary>
    /// Read each frame by Update and each fixed step by AnimateRun, so changing it also changes how
    /// those loops behave.
    /// </summary>
    private EHeroState m_state;

    public EHeroState State
    {
        get { return m_state; }
    }

    public void UseJatpack()
    {
        if (m_jatpack != null)
        {
            m_jatpack.gameObject.SetActive(true);
        }
    }
    public bool IsUseJatpack()
    {
        if (m_jatpack == null)
            return false;

        return m_jatpack.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// The state is set to MOVE before the coroutine starts, because AnimateRun only advances the
    /// hero while the state is MOVE.
    /// </summary>
    public void StartRun(System.Action actionEndRun, float fStopPoint)
    {
        SetState(EHeroState.MOVE);

        m_fStopPoint = fStopPoint;
        m_actionEndRun = actionEndRun;

        StartCoroutine(AnimateRun());
    }

    /// <summary>
    /// Each of the four animating cases sets exactly one of the four bools true and the rest false.
    /// JUMP stores the state and leaves the animator untouched.
    /// </summary>
    public void SetState(EHeroState state)
    {
        m_state = state;

        switch(m_state) 
        {
            case EHeroState.IDLE_BUILD:
                m_animator.SetBool("stick_build", true);
                m_animator.SetBool("attack", false);
                m_animator.SetBool("move", false);
                m_animator.SetBool("idle", false);

                GetComponent<AudioSource>().enabled = false;
                break;
            case EHeroState.ATTACK:
                m_animator.SetBool("stick_build", false);
                m_animator.SetBool("attack", true);
                m_animator.SetBool("move", false);
                m_animator.SetBool("idle", false);
                GetComponent<AudioSource>().enabled = false;
                break;
            case EHeroState.MOVE:
                m_animator.SetBool("stick_build", false);
                m_animator.SetBool("attack", false);
                m_animator.SetBool("move", true);
                m_animator.SetBool("idle", false);
                GetComponent<AudioSource>().enabled = true;
                break;
            case EHeroState.IDLE:
                m_animator.SetBool("stick_build", false);
                m_animator.SetBool("attack", false);
                m_animator.SetBool("move", false);
                m_animator.SetBool("idle", true);
                // Hides the jetpack, so IsUseJatpack returns false afterwards and clicks can
                // trigger jumps again.
                if (m_jatpack != null)
                {
                    m_jatpack.gameObject.SetActive(false);
                }
                GetComponent<AudioSource>().enabled = false;
                break;
            case EHeroState.JUMP:
                break;
                    
        }
    }

    public float GetHalfSize()
    {
        return m_fHalfSize;
    }

    public void StartAnimateCamera(System.Action action)
    {
        m_actionEndCameraAnim = action;

        StartCoroutine(AnimateCamera());
    }

    private IEnumerator AnimateCamera()
    {
        // Overwrites any reference assigned in the inspector with the first GroundScroller found
        // in the scene.
        m_groundScaler = GameObject.FindObjectOfType<GroundScroller>();
        m_groundScaler.BeginMove();

        yield return null;

        while (true)
        {
            Camera.main.camera.transform.position += new Vector3(m_fRunSpeed, 0, 0);

            // Clamps an overshoot to the target x. With speed 10, a camera at 95 and a target at
            // 100, the camera moves to 105 and is set back to 100.
            if (Camera.main.camera.transform.position.x > m_cameraPoint.position.x)
            {
                Vector3 vPos = Camera.main.camera.transform.position;
                vPos.x = m_cameraPoint.position.x;

                Camera.main.camera.transform.position = vPos;
                break;
            }

            // Each step waits for the physics tick, so the speed is per fixed step, not per frame.
            yield return new WaitForFixedUpdate();
        }

        m_groundScaler.EndMove();

        if (m_actionEndCameraAnim != null)
        {
            m_actionEndCameraAnim();
        }
    }

    private IEnumerator AnimateRun()
    {
        yield return null;

        while (true)
        {
            // In any other state, such as JUMP, the loop keeps waiting without moving, so the run
            // resumes where it stopped once the state is MOVE again.
            if(m_state == EHeroState.MOVE) 
            {
                transform.position += new Vector3(m_fRunSpeed, 0, 0);

                if (transform.position.x > m_fStopPoint)
                {
                    Vector3 vPos = transform.position;
                    vPos.x = m_fStopPoint;

                    transform.position = vPos;
                    break;
                }
            }

            yield return new WaitForFixedUpdate();
        }

        if (m_actionEndRun != null)
        {
            m_actionEndRun();
        }
    }

    private IEnumerator AnimateJump()
    {
        yield return null;

        Vector3 vStartPos = transform.position;

        while (true)
        {
            // Rises 1 unit, then closes 20% of the remaining gap to height 45. From y 0 the first
            // step gives 1 and then 1 + 44 * 0.2 = 9.8. The loop exits once y passes 45.
            transform.position += new Vector3(0, 1f, 0);
            transform.position += new Vector3(0, (45f - transform.position.y) * 0.2f, 0);
            if (transform.position.y > 45f)
            {
                break;
            }
            yield return new WaitForFixedUpdate();
        }

        // Falls 10 units per fixed step until y is below the starting height.
        while (true)
        {
            transform.position -= new Vector3(0, 10f, 0);
            if (transform.position.y < vStartPos.y)
            {
                break;
            }
            yield return new WaitForFixedUpdate();
        }

        // Snaps back to the exact starting position, which undoes any overshoot from the fall and
        // any x drift, and then resumes running.
        transform.position = vStartPos;
        SetState(EHeroState.MOVE);

    }

	// Use this for initialization
	void Start () {
        m_animator = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {

        // Jumps are allowed only while moving and without an active jetpack. The state changes to
        // JUMP right away, so more clicks during the jump are ignored.
        if(m_state == EHeroState.MOVE && Input.GetMouseButtonDown(0)) 
        {
            if (!IsUseJatpack())
            {
                SetState(EHeroState.JUMP);
                StartCoroutine(AnimateJump());
            }
        }
	}

    public void Death()
    {
        m_bDeath = true;
        // Plays the clip through the object's AudioSource and does not change m_state.
        audio.PlayOneShot(m_deathAudio);
    }
}
