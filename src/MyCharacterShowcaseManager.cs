/*
 * Shows a character model for inspection. Start registers it with the shared event manager and
 * hides it until Showcase turns it on. Showcase resets the camera each time it is shown. Drags
 * rotate the camera within a pitch limit. RandomAnim picks an animation number and then refuses
 * further taps for two seconds. Update sets that number back to 0 once the animator leaves Idle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MyCharacterShowcaseManager : MonoBehaviour
{
    public GameObject m_Camera;
    public GameObject m_Model;
    public Animator m_Anim;

    private bool m_isPlay;

	private void Start()
    {
        MyGameEventManager.s_MyGameEventManager.SetManager(this);
        this.gameObject.SetActive(false);	
	}

    public void Showcase(bool isOn)
    {
        this.gameObject.SetActive(isOn);
        if (isOn)
        {
            m_Camera.transform.localPosition = Vector3.zero;
            m_Camera.transform.rotation = Quaternion.identity;
        }
        else
        {
            // Hiding stops the play timer, so it no longer refuses taps once shown again.
            m_isPlay = false;
        }
    }

    public void OnRotateCamera(float aX, float aY)
    {
        // Refuses the whole drag when the pitch after adding aX would be more than 20 degrees from
        // level. For example, 15 plus 10 gives 25, so nothing moves.
        float pitchAngle = Quaternion.Angle(Quaternion.Euler(m_Camera.transform.localEulerAngles.x +aX, 0f, 0f), Quaternion.identity);
        if (pitchAngle > 20.0f)
        {
            return;
        }
        if (aX != 0f)
        {
            // Pitch changes rotate in local space. A pure yaw turns around the world axis.
            m_Camera.transform.Rotate(aX, aY, 0f);
        }
        else
        {
            m_Camera.transform.Rotate(aX, aY, 0f, Space.World);
        }
         

    }

    public void RandomAnim()
    {
        if (m_isPlay) return;
        m_isPlay = true;
        // The integer Random.Range excludes its upper bound, so this picks 1 to 6.
        m_Anim.SetInteger("Number", Random.Range(1, 7));
        StartCoroutine(IPlayTimer());
    }

    IEnumerator IPlayTimer()
    {
        yield return new WaitForSeconds(2.0f);
        m_isPlay = false;
    }

    void Update()
    {
        if (!m_Anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            m_Anim.SetInteger("Number", 0);
        }
    }
}
