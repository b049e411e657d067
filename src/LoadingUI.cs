/*
 * Spins a loading indicator endlessly, pausing the spin while the object is disabled.
 */
using UnityEngine;

public class LoadingUI : MonoBehaviour {

    public  RectTransform      m_loading;
    private LTDescr            m_LTDescr;
    [SerializeField]
    private                    bool isClockDir;

    void Start () {
        // One full turn every 2 seconds, with the direction set by the sign of the angle from
        // isClockDir.
        m_LTDescr = LeanTween.rotate(m_loading, isClockDir?-360:360,2).setEase(LeanTweenType.linear).setLoopClamp();
	}

    void OnEnable()
    {
        // OnEnable runs before Start on the first activation, so no tween exists yet then.
        if (m_LTDescr != null)
        {
            m_LTDescr.resume();
        }
    }
    void OnDisable()
    {
        if (m_LTDescr != null)
        {
            m_LTDescr.pause();
        }
    }
}
