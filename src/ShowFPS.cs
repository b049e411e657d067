using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the frame rate in m_Text while isOpen is set, updated every m_UpdateInterval seconds.
/// </summary>
public class ShowFPS : MonoBehaviour
{
    public bool isOpen;
    public Text m_Text;
    public float m_UpdateInterval = 0.5f;

    float m_Elapsed;
    int m_Frames;

    void Update()
    {
        if (!isOpen || m_Text == null)
        {
            return;
        }
        m_Frames++;
        m_Elapsed += Time.deltaTime;
        if (m_Elapsed >= m_UpdateInterval)
        {
            m_Text.text = "FPS: " + (m_Frames / m_Elapsed).ToString("F1");
            m_Frames = 0;
            m_Elapsed = 0f;
        }
    }
}
