/*
 * Holds the UI parts of one leaderboard row and fills them from a RonRank and a preformatted
 * value, showing the row with its default background colour or a given one.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankObject : MonoBehaviour 
{
    public Image m_Image;
    public Text m_TextRank;
    public Text m_TextName;
    public Text m_TextValue;

    public Color m_DefaultBG;

    public void SetContent(RonRank r, string value)
    {
        gameObject.SetActive(true);
        m_TextRank.text = r.rank.ToString();
        m_TextName.text = r.user_name;
        m_TextValue.text = value;
        m_Image.color = m_DefaultBG;
    }

    public void SetContent(RonRank r, string value, Color newColor)
    {
        SetContent(r, value);
        m_Image.color = newColor;
    }
}
