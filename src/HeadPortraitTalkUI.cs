/*
 * Shows one line of dialogue at a time, with a typewriter reveal and a speaker portrait on the
 * left or right. SetContent looks up a drama entry and sets the font size for the saved language.
 * When the speaker changes it swaps or fades a portrait, then stores the text and returns how long
 * the line should stay up. FixedUpdate then calls Writer, which reveals one more character per
 * physics step by wrapping the unrevealed tail in a transparent color tag.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeadPortraitTalkUI : MonoBehaviour {

    public Text m_TalkContent;
    public Image m_LeftCharacterImage;
    public Image m_rightCharacterImage;
    
    private string m_Text;
    private int m_TextLength;
    /// <summary>
    /// Count of characters still hidden; -1 means the reveal is finished or idle. It starts at 0,
    /// so Writer's first call before any SetContent just drops it to -1 without touching the text.
    /// </summary>
    private int m_WriterIndex;
    private bool m_isWizard;

    public int m_LastType;
    public float m_TweenTime = 0.3f;
    
    private string m_WriterMaskStart = "<color=#FFFFFF00>";
    private string m_WriterMaskEnd = "</color>";

    private float m_NextDefaultTime = 0.5f;
    private float m_NextWordTime = 0.06f;

    public string m_LastCharacter = string.Empty;

    public float SetContent(int talkid)
    {
        m_TalkContent.text = string.Empty;
        SetText(PlayerSaveData.s_PlayerData.Language);
        string text = MyLocalization.Get(DramaStaticData.s_DramaMap[talkid].Content);
        // Display time grows with text length: for example, a 20-character line with AddTime 1
        // gives 0.5 + 1 + 20 × 0.06 = 2.7 seconds.
        float nextTime = m_NextDefaultTime + DramaStaticData.s_DramaMap[talkid].AddTime + text.Length*m_NextWordTime;
        int type = DramaStaticData.s_DramaMap[talkid].Type;
        string character = DramaStaticData.s_DramaMap[talkid].Character;
        // Portraits change only for a new speaker. Type 1 shows the portrait on the left and type
        // 2 on the right; any other type leaves both untouched.
        if (character != m_LastCharacter)
        {
            if (type == 1)
            {
                if (m_rightCharacterImage.sprite != null)
                {
                    // The right portrait is dimmed to gray first, and only when that fade ends is
                    // the left sprite loaded and faded to white, so the two tweens run one after
                    // the other.
                    LeanTween.color(m_rightCharacterImage.rectTransform, Color.gray, m_TweenTime).setLoopOnce().setEase(LeanTweenType.linear).setOnComplete(() =>
                    {
                        m_LeftCharacterImage.sprite = MyGameTools.GetSprite("Sprite/" + DramaStaticData.s_DramaMap[talkid].Picture);
                        if (m_LeftCharacterImage.sprite != null)
                        {
                            m_LeftCharacterImage.SetNativeSize();
                            LeanTween.color(m_LeftCharacterImage.rectTransform, Color.white, m_TweenTime).setLoopOnce().setEase(LeanTweenType.linear);
                        }
                    });
                }
                else
                {
                    m_LeftCharacterImage.sprite = MyGameTools.GetSprite("Sprite/" + DramaStaticData.s_DramaMap[talkid].Picture);
                    m_LeftCharacterImage.SetNativeSize();
                    if (m_LeftCharacterImage.sprite != null)
                    {
                        m_LeftCharacterImage.SetNativeSize();
                        LeanTween.color(m_LeftCharacterImage.rectTransform, Color.white, m_TweenTime).setLoopOnce().setEase(LeanTweenType.linear);
                    }
                }
            }
            else if (type == 2)
            {
                if (m_LeftCharacterImage.sprite != null)
                {
                    LeanTween.color(m_LeftCharacterImage.rectTransform, Color.gray, m_TweenTime).setLoopOnce().setEase(LeanTweenType.linear).setOnComplete(() =>
                    {
                        m_rightCharacterImage.sprite = MyGameTools.GetSprite("Sprite/" + DramaStaticData.s_DramaMap[talkid].Picture);
                        if (m_rightCharacterImage.sprite != null)
                        {
                            m_rightCharacterImage.SetNativeSize();
                            LeanTween.color(m_rightCharacterImage.rectTransform, Color.white, m_TweenTime).setLoopOnce().setEase(LeanTweenType.linear);
                        }
                    });
                }
                else
                {
                    m_rightCharacterImage.sprite = MyGameTools.GetSprite("Sprite/" + DramaStaticData.s_DramaMap[talkid].Picture);
                    if (m_rightCharacterImage.sprite != null)
                    {
                        m_rightCharacterImage.SetNativeSize();
                        LeanTween.color(m_rightCharacterImage.rectTransform, Color.white, m_TweenTime).setLoopOnce().setEase(LeanTweenType.linear);
                    }
                }
            }
        }
        m_LastType = type;
        m_LastCharacter = character;
        m_Text = text;
        m_TextLength = m_Text.Length;
        // Appending the closing tag here means Writer only has to insert the opening tag to hide
        // the tail.
        m_Text = m_Text.Insert(m_TextLength, m_WriterMaskEnd);
        // Every character starts hidden, and each Writer call reveals one, so a 3-character line
        // takes 3 physics steps to show fully.
        m_WriterIndex = m_TextLength;
        return nextTime;
    }
    private void SetText(string language)
    {
        // Any language string containing "Chinese" gets the larger size.
        if (language.IndexOf("Chinese") >= 0)
        {
            m_TalkContent.fontSize = 34;
        }
        else
            m_TalkContent.fontSize = 30;
    }
    void FixedUpdate()
    {
        Writer();   
    }
    private void Writer()
    {
        if (m_WriterIndex== -1)
            return;
        m_WriterIndex--;
        if (m_WriterIndex == -1)
            return;
        // For "abc", successive calls show "a", then "ab", then "abc", each time with the rest
        // wrapped in the transparent color tag; at index 0 the tag encloses nothing.
        m_TalkContent.text = m_Text.Insert(m_TextLength - m_WriterIndex, m_WriterMaskStart);
    }
}
