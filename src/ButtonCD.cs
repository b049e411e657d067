/*
 * Draws a cooldown overlay on a button and reports whether the button is cooling down. On start it
 * registers with ButtonCDManager under its ButtonHandler's name and remembers the overlay color.
 * ActiveCDTime shows the overlay. Update then shrinks a Filled image's fill, or fades any other
 * image's alpha, over m_fCDTime seconds; when the value reaches zero it hides the overlay and
 * clears the flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

[RequireComponent(typeof(ButtonHandler))]
public class ButtonCD : MonoBehaviour
{
    public Image m_imageCD;
    public float m_fCDTime = 1;
    private bool m_isCD;
    private Color originColor = new Color(0, 0, 0, 0);

    public bool IsCD
    {
        get { return m_isCD; }
    }

    void Start ()
{
        InitBtnCD();
    }

    void Update ()
    {
        if (!m_isCD)
        {
            return;
        }
        if (m_imageCD.type == Image.Type.Filled)
        {
            // Example: with m_fCDTime at 2, the fill drops by 0.5 per second and empties in two
            // seconds.
            m_imageCD.fillAmount -= 1/m_fCDTime*Time.deltaTime;
            if (m_imageCD.fillAmount <= 0)
            {
                m_isCD = false;
                m_imageCD.gameObject.SetActive(false);
            }
        }
        else//FadeOut
        {
            Color color = m_imageCD.color;
            // Alpha falls by the saved original alpha every m_fCDTime seconds, so it reaches zero
            // after m_fCDTime seconds whatever the starting alpha.
            color.a -= originColor.a*1*Time.deltaTime/m_fCDTime;
            if (color.a <= 0)
            {
                m_isCD = false;
                m_imageCD.gameObject.SetActive(false);
            }
            m_imageCD.color = color;
        }


	}

    /// <summary>
    /// Registers under the ButtonHandler name; a later button with the same name replaces it in the
    /// manager.
    /// </summary>
    private void InitBtnCD()
    {
        ButtonCDManager.s_ButtonCDManager.RegisterBtnCD(GetComponent<ButtonHandler>().Name, this);
        m_isCD = false;
        m_imageCD.gameObject.SetActive(false);
        // Captured at start. ActiveCDTime restores this color each time, which undoes the previous
        // fade.
        originColor = m_imageCD.color;
    }

    public void ActiveCDTime()
    {
        m_imageCD.gameObject.SetActive(true);
        m_imageCD.fillAmount = 1.0f;
        m_imageCD.color = originColor;
        m_isCD = true;
    }

    public void ActiveCDTime(float time)
    {
        // The new duration is kept for later calls that pass no time.
        m_fCDTime = time;
        ActiveCDTime();
    }

    public void PositiveCDTime()
    {
        // Ends the cooldown at once and sets the stored duration to zero.
        m_fCDTime = 0;
        m_imageCD.gameObject.SetActive(false);
        m_imageCD.fillAmount = 0.0f;
        m_isCD = false;
    }
}
