/*
 * Keeps a UI Text showing the localized string for an integer key, in the font for the saved
 * language. Awake caches the Text and its original font. Start registers with MyLocalization and
 * applies text and font, and OnDestroy unregisters; SetKey switches the key at runtime.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizeUI : MonoBehaviour {

    public  int      key;

    private Text     m_theText;

    private Font     m_OriginalFont;

    public Text theText
    {
        get { return m_theText; }
    }

    void Awake()
    {
        GetTextComponent();
    }

    void Start()
    {
        RegisterLocalizeUI();
        OnLocalize();
        OnSetFont();
    }

    void GetTextComponent()
    { 
        m_theText = this.GetComponent<Text>();
        // The editor-assigned font is kept so English and unknown languages can return to it after
        // a Chinese font was applied.
        m_OriginalFont = m_theText.font;
    }

    public void SetKey(int k)
    {
        key = k;
        OnLocalize();
    }

    public void OnLocalize()
    {
        // A key of 0 leaves the current text unchanged.
        if (key != 0)
        {
            // SetKey can run before Awake, for example on an object not yet activated, so the Text
            // is fetched here when missing.
            if (m_theText == null)
            {
                m_theText= this.GetComponent<Text>();
                m_theText.text = MyLocalization.Get(key);
            }
            else
                m_theText.text = MyLocalization.Get(key);
        }     
    }
    /// <summary>
    /// 设置文本的字体
    /// </summary>
    public void OnSetFont()
    {
        string l_LanguageType = PlayerSaveData.s_PlayerData.Language;
        switch (l_LanguageType)
        {
            case "English":
                if (m_OriginalFont != null)
                    m_theText.font = m_OriginalFont;
                break;
            case "TraditionalChinese":
                // Chinese fonts come from the shared manager; without it the current font stays.
                if (MyGameEventManager.s_MyGameEventManager.m_MyFungusManager != null)
                    m_theText.font = MyGameEventManager.s_MyGameEventManager.m_MyFungusManager.TraditionalChineseFont;
                break;
            case "SimplifiedChinese":
                if (MyGameEventManager.s_MyGameEventManager.m_MyFungusManager != null)
                    m_theText.font = MyGameEventManager.s_MyGameEventManager.m_MyFungusManager.SimplifiedChineseFont;
                break;
            default:
                if (m_OriginalFont != null)
                    m_theText.font = m_OriginalFont;
                break;
        }
    }

    void RegisterLocalizeUI()
    {
        MyLocalization.AddLocalizeUI(this);
    }
    void OnDestroy()
    {
        MyLocalization.RemoveLocalizeUI(this);
    }
}
