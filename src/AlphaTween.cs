/*
 * Animates a CanvasGroup's alpha in one of two ways: a continuous sine swing between two values,
 * or a one-way linear move from fromAlpha toward toAlpha that restarts each time the object is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image), typeof(CanvasGroup))]
public class AlphaTween : MonoBehaviour
{
    public float speed;
    public bool isOnce;
    public bool isPingPong;

    [SerializeField, Range(0.0f, 1.0f)]
    private float fromAlpha;
    [SerializeField, Range(0.0f, 1.0f)]
    private float toAlpha;
    [SerializeField, Range(1.0f, 3.0f)]
    private float slowValue = 1;

    private Image m_img;
    private CanvasGroup m_cvgroup;

    private bool isInit;
    private bool isChangeAlpha;
    private float sign, value;
    private float origin;

    private bool isPauseTime;
    private float timer;


    private void Awake()
    {
        m_img = GetComponent<Image>();
        m_cvgroup = GetComponent<CanvasGroup>();

        origin = m_cvgroup.alpha;
        isInit = true;
    }

    private void Update()
    {
        if (isPingPong)
        {
            value += speed * Time.deltaTime;
            float diff = fromAlpha - toAlpha;

            // With slowValue 1, the factor (1 + sin) * 0.5 runs from 0 to 1, so alpha swings
            // between toAlpha and fromAlpha. A larger slowValue slows the swing and widens it past
            // both ends; for example, 2 gives factors from -0.5 to 1.5.
            m_cvgroup.alpha = toAlpha + (1 + Mathf.Sin(value / slowValue) * slowValue) * 0.5f * diff;

            // value grows by speed per second, so with speed 1 a once-only pulse ends after four
            // seconds.
            if (isOnce && value > 4.0f)
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            if (isChangeAlpha)
            {
                // The tolerance passed here grows with speed and frame time, equalling five
                // frames' worth of steps. The step below still applies on the frame the check
                // passes.
                if (m_cvgroup.alpha.AlmostEquals(toAlpha, speed * Time.deltaTime * 5))
                {
                    isChangeAlpha = false;
                }

                m_cvgroup.alpha += speed * sign * Time.deltaTime;
            }
        }
    }

    private void OnEnable()
    {
        if (isInit)
        {
            if (isOnce)
            {
                value = 0.0f;
                m_cvgroup.alpha = fromAlpha;
            }

            if (!isPingPong)
            {
                isChangeAlpha = true;
                sign = m_cvgroup.alpha > toAlpha ? -1 : 1;
            }
        }

        // OnReset runs after the block above and overwrites alpha and sign from fromAlpha, so
        // every enable after Awake starts the move at fromAlpha.
        OnReset();
    }

    public void OnReset()
    {
        // Before Awake the CanvasGroup is not yet fetched, so a call then skips the reset.
        if (!isInit) return;

        m_cvgroup.alpha = fromAlpha;
        sign = m_cvgroup.alpha > toAlpha ? -1 : 1;
        value = 0.0f;
    }
}
