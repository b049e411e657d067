/*
 * Shows one drama line in a speech bubble with a typewriter reveal. SetContent looks up the line,
 * picks the speaker's head sprite, styles the text for the saved language and returns how long the
 * line should stay. StartWriter then turns writing on, and FixedUpdate calls Writer on each
 * physics step. Writer keeps the full string and inserts a transparent color tag at a moving
 * index, so characters after it stay invisible while the text layout stays fixed.
 */
using UnityEngine;
using UnityEngine.UI;
using MyTools;

public class BubbleTalkUI : MonoBehaviour
{
    public CanvasGroup m_Grouo;
    public Text m_TalkContent;
    public Image m_Head;
    public RectTransform m_UITransfrom;

    public int Index;

    private bool m_isWriting = false;
    private string m_Text;
    private int m_TextLength;
    /// <summary>
    /// Counts down how many visible characters are still hidden. It starts at the text length and
    /// falls by m_WriterCount on each step.
    /// </summary>
    private int m_WriterIndex;
    private int m_WriterCount;

    private Font m_OriginalFont;

    /// <summary>
    /// Opening tag with zero alpha; the text between it and m_WriterMaskEnd is drawn transparent.
    /// </summary>
    private string m_WriterMaskStart = "<color=#FFFFFF00>";
    private string m_WriterMaskEnd = "</color>";

    /// <summary>
    /// The display time is this base plus m_NextWordTime per character, plus the drama entry's
    /// extra time.
    /// </summary>
    private float m_NextDefaultTime = 0.5f;
    private float m_NextWordTime = 0.06f;

    void Start()
    {
        // Kept so SetText can restore the original font for English and for unknown languages.
        m_OriginalFont = m_TalkContent.font;
    }

    public float SetContent(int talkId)
    {
        m_TalkContent.text = string.Empty;
        m_TalkContent.color = new Color(0.9764706f, 0.9764706f, 0.9764706f);

        SetText(PlayerSaveData.s_PlayerData.Language);

        string text = MyLocalization.Get(DramaStaticData.s_DramaMap[talkId].Content);
        // Example: a 20-character line with AddTime 1 gives 0.5 + 1 + 20 * 0.06 = 2.7 seconds.
        float nextTime = m_NextDefaultTime + DramaStaticData.s_DramaMap[talkId].AddTime +
                         text.Length*m_NextWordTime;

        m_Head.sprite = GetHead(DramaStaticData.s_DramaMap[talkId].Character);
        m_Text = text;
        // The length is taken before the closing tag is added, so it counts only the visible
        // characters.
        m_TextLength = text.Length;
        // The closing tag is added once, at the end. Writer inserts the opening tag before it, so
        // the transparent span always runs to the end of the text.
        m_Text = m_Text.Insert(m_TextLength, m_WriterMaskEnd);
        // Starting at the full length means every character begins hidden.
        m_WriterIndex = m_TextLength;
        return nextTime;
    }

    public void StartWriter()
    {
        m_isWriting = true;
        // Reapplies the language settings, including m_WriterCount, before the reveal starts.
        SetText(PlayerSaveData.s_PlayerData.Language);
    }

    private void SetText(string language)
    {
        // English and unrecognised languages use the original font at size 16, aligned upper left,
        // revealing two characters per step. Both Chinese options use fonts from m_MyFungusManager
        // at size 12, aligned middle left, revealing one character per step.
        switch (language)
        {
            case "English":
                m_TalkContent.fontSize = 16;
                m_WriterCount = 2;
                m_TalkContent.font = m_OriginalFont;
                m_TalkContent.alignment = TextAnchor.UpperLeft;
                m_TalkContent.rectTransform.anchoredPosition = new Vector3(m_TalkContent.rectTransform.anchoredPosition.x,-1.6f);
                break;
            case "TraditionalChinese":
                m_TalkContent.fontSize = 12;
                m_WriterCount = 1;
                m_TalkContent.font = MyGameEventManager.s_MyGameEventManager.m_MyFungusManager.TraditionalChineseFont;
                m_TalkContent.alignment = TextAnchor.MiddleLeft;
                m_TalkContent.rectTransform.anchoredPosition = new Vector3(m_TalkContent.rectTransform.anchoredPosition.x, 2);
                break;
            case "SimplifiedChinese":
                m_TalkContent.fontSize = 12;
                m_WriterCount = 1;
                m_TalkContent.font = MyGameEventManager.s_MyGameEventManager.m_MyFungusManager.SimplifiedChineseFont;
                m_TalkContent.alignment = TextAnchor.MiddleLeft;
                m_TalkContent.rectTransform.anchoredPosition = new Vector3(m_TalkContent.rectTransform.anchoredPosition.x, 2);
                break;
            default:
                m_TalkContent.fontSize = 16;
                m_WriterCount = 2;
                m_TalkContent.font = m_OriginalFont;
                m_TalkContent.alignment = TextAnchor.UpperLeft;
                m_TalkContent.rectTransform.anchoredPosition = new Vector3(m_TalkContent.rectTransform.anchoredPosition.x, -1.6f);
                break;
        }
    }

    private Sprite GetHead(string character)
    {
        // Maps speaker codes "1" to "12" to sprites. Any other code returns null, which leaves the
        // head image without a sprite.
        if (character == "1")
        {
            return MyGameTools.GetSprite("Sprite/com_121");
        }
        else if (character == "2")
        {
            return MyGameTools.GetSprite("Sprite/com_122");
        }
        else if (character == "3")
        {
            return MyGameTools.GetSprite("Sprite/com_123");
        }
        else if (character == "4")
        {
            return MyGameTools.GetSprite("Sprite/com_124");
        }
        else if (character == "5")
        {
            return MyGameTools.GetSprite("Sprite/com_125");
        }
        else if (character == "6")
        {
            return MyGameTools.GetSprite("Sprite/com_126");
        }
        else if (character == "7")
        {
            return MyGameTools.GetSprite("Sprite/com_127");
        }
        else if (character == "8")
        {
            return MyGameTools.GetSprite("Sprite/com_128");
        }
        else if (character == "9")
        {
            return MyGameTools.GetSprite("Sprite/com_170");
        }
        else if (character == "10")
        {
            return MyGameTools.GetSprite("Sprite/com_171");
        }
        else if (character == "11")
        {
            return MyGameTools.GetSprite("Sprite/com_180");
        }
        else if (character == "12")
        {
            return MyGameTools.GetSprite("Sprite/com_195");
        }
        return null;
    }

    void FixedUpdate()
    {
        // Because this runs in FixedUpdate, the reveal pace follows the physics timestep, not the
        // frame rate.
        if (m_isWriting)
        {
            Writer();
        }
    }

    private void Writer()
    {
        // Example with length 5 and two characters per step: the index goes 5, 3, 1, -1, showing
        // 2, 4 and then 6 (clamped to 5) characters. The next call sees -1 and stops writing.
        if (m_WriterIndex <= -1)
        {
            m_isWriting = false;
            return;
        }
        m_WriterIndex -= m_WriterCount;
        int index = m_TextLength - m_WriterIndex;
        // Clamps the overshoot that happens when the length is not a multiple of the step.
        // String.Insert would throw for an index past the end.
        if (index > m_TextLength)
        {
            index = m_TextLength;
        }
        m_TalkContent.text = m_Text.Insert(index, m_WriterMaskStart);
    }
}
