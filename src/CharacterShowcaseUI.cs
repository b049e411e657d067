/*
 * Lets the player turn and poke a showcased character by dragging or tapping an image. Awake
 * attaches the pointer handlers. Enabling or disabling the panel turns the showcase manager on or
 * off. Drags become horizontal camera rotation, and a short press and release triggers a random
 * animation.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CharacterShowcaseUI : MonoBehaviour
{
    public MyCharacterShowcaseManager m_MyCharacterShowcaseManager;
    public GameObject m_CharacterImage;

    public float m_Speed;

    Vector2 m_PressPos;

    void Awake()
    {
        m_MyCharacterShowcaseManager = MyGameEventManager.s_MyGameEventManager.m_MyCharacterShowcaseManager;
        MyEventTriggerListener.Get(m_CharacterImage).onDrag = OnImageDrag;
        MyEventTriggerListener.Get(m_CharacterImage).onDown = OnIamgeDown;
        MyEventTriggerListener.Get(m_CharacterImage).onUp = OnImageUp;
    }

    void OnEnable()
    {
        m_MyCharacterShowcaseManager.Showcase(true);
    }

    void OnDisable()
    {
        m_MyCharacterShowcaseManager.Showcase(false);
    }

	public void OnImageDrag(GameObject go, PointerEventData eventData)
    {
        float valueX = 0;
        float valueY = 0;

        // Only drags that are mostly horizontal rotate the camera. The vertical value stays zero,
        // and the rotation grows with the squared drag distance in each frame.
        Vector2 direction = eventData.delta.normalized;
        if (direction.x > 0.5f)
        {
            valueX = eventData.delta.sqrMagnitude*m_Speed*Time.deltaTime;
        }
        else if (direction.x < -0.5f)
        {
            valueX = eventData.delta.sqrMagnitude * -m_Speed * Time.deltaTime;
        }
        m_MyCharacterShowcaseManager.OnRotateCamera(valueY, valueX);
    }

    public void OnIamgeDown(GameObject go, PointerEventData eventData)
    {
        m_PressPos = eventData.position;
    }

    public void OnImageUp(GameObject go, PointerEventData eventData)
    {
        //is click;
        if ((eventData.position - m_PressPos).sqrMagnitude < 100)
        {
            m_MyCharacterShowcaseManager.RandomAnim();
        }
    }
}
