using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// The message dialog of the scene: a text, an optional image, and OK (true) and Cancel (false)
/// buttons. A text that is a known localization id is shown localized, any other text as it is.
/// </summary>
public class MsgControlUI : MonoBehaviour
{
    public static MsgControlUI s_MsgControlUI;

    [Header("連結")]
    public GameObject m_Panel;
    public Text m_MsgText;
    public Image m_MsgImage;
    public Button m_OKButton;
    public Text m_OKText;
    public Button m_CancelButton;
    public Text m_CancelText;

    Action<bool> m_Callback;
    string m_DefaultOKText = "OK";
    string m_DefaultCancelText = "Cancel";

    void Awake()
    {
        s_MsgControlUI = this;
        if (m_OKText != null && !string.IsNullOrEmpty(m_OKText.text))
        {
            m_DefaultOKText = m_OKText.text;
        }
        if (m_CancelText != null && !string.IsNullOrEmpty(m_CancelText.text))
        {
            m_DefaultCancelText = m_CancelText.text;
        }
        if (m_OKButton != null)
        {
            m_OKButton.onClick.AddListener(OnClickOK);
        }
        if (m_CancelButton != null)
        {
            m_CancelButton.onClick.AddListener(OnClickCancel);
        }
        if (m_Panel != null)
        {
            m_Panel.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the dialog, replacing one already open. isOnTop is accepted but has no effect here.
    /// </summary>
    public void setMsg(string text, bool isTwoButton = false, Action<bool> callback = null, bool isOnTop = false, bool isKey = true)
    {
        Open(text, isTwoButton, callback, null);
    }

    public void setImageMsg(string spriteName, string text, bool isTwoButton, Action<bool> callback, bool isOnTop, bool isKey)
    {
        Open(text, isTwoButton, callback, MyGameTools.GetSprite("Sprite/" + spriteName));
    }

    /// <summary>
    /// Relabels the buttons of the dialog opened just before.
    /// </summary>
    public void setBtn(int okTextId, int cancelTextId)
    {
        SetLabel(m_OKText, GetText(okTextId.ToString()));
        SetLabel(m_CancelText, GetText(cancelTextId.ToString()));
        Debug.Log("[Msg] buttons: " + GetText(okTextId.ToString()) + " / " + GetText(cancelTextId.ToString()));
    }

    public void OnClickOK()
    {
        Close(true);
    }

    public void OnClickCancel()
    {
        Close(false);
    }

    void Open(string text, bool isTwoButton, Action<bool> callback, Sprite image)
    {
        m_Callback = callback;
        string msg = GetText(text);
        if (m_MsgText != null)
        {
            m_MsgText.text = msg;
        }
        if (m_MsgImage != null)
        {
            m_MsgImage.sprite = image;
            m_MsgImage.gameObject.SetActive(image != null);
        }
        SetLabel(m_OKText, m_DefaultOKText);
        SetLabel(m_CancelText, m_DefaultCancelText);
        if (m_CancelButton != null)
        {
            m_CancelButton.gameObject.SetActive(isTwoButton);
        }
        if (m_Panel != null)
        {
            m_Panel.SetActive(true);
        }
        Debug.Log("[Msg] " + msg + (isTwoButton ? " [OK / Cancel]" : " [OK]"));
    }

    /// <summary>
    /// Hides before calling back, because callbacks often open the next dialog.
    /// </summary>
    void Close(bool result)
    {
        Action<bool> callback = m_Callback;
        m_Callback = null;
        if (m_Panel != null)
        {
            m_Panel.SetActive(false);
        }
        if (callback != null)
        {
            callback(result);
        }
    }

    static string GetText(string text)
    {
        int id;
        if (int.TryParse(text, out id) && MyLocalization.s_LocalizationMap.ContainsKey(id))
        {
            string localized = MyLocalization.Get(id);
            if (!string.IsNullOrEmpty(localized))
            {
                return localized;
            }
        }
        return text;
    }

    static void SetLabel(Text label, string text)
    {
        if (label != null)
        {
            label.text = text;
        }
    }
}
