/*
 * Shows floating number labels and carries a damage amount with its critical flag. Each call
 * places the label and stacks entries 0.5 units higher for each step of i. It then picks the
 * color, size and font, plays DamageShowAnim and fades the text out over one second after a
 * 0.75-second delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageShowUI : MonoBehaviour
{
    public Text m_DamageText;
    public RectTransform m_TextTran;
    public RectTransform m_ThisTran;
    public Animation m_anim;
    public Font m_Default;
    public Font m_Crit;

    public void StartDamageShow(DamageData damagedata, Vector3 Pos,Quaternion rot,int i ,bool isEnemy)
    {
        transform.rotation = rot;
        m_ThisTran.anchoredPosition3D = new Vector3(Pos.x, Pos.y + 0.5f*i, Pos.z);
        // White is used when isEnemy is true and red otherwise. Critical hits get the larger size
        // and the crit font.
        m_DamageText.color = isEnemy ? Color.white : Color.red;
        m_DamageText.fontSize = damagedata.isCrit ? 26 : 20;
        m_DamageText.font = damagedata.isCrit ? m_Crit : m_Default;
        m_DamageText.text = damagedata.damage.ToString();
        LeanTween.textAlpha(m_TextTran, 0.0f, 1f).setDelay(0.75f);
        m_anim.Play("DamageShowAnim");
    }
    /// <summary>
    /// Green variant at a fixed size with the default font and no critical flag.
    /// </summary>
    public void StartDamageShow(int damage, Vector3 Pos, Quaternion rot, int i)
    {
        transform.rotation = rot;
        m_ThisTran.anchoredPosition3D = new Vector3(Pos.x, Pos.y + 0.5f * i, Pos.z);
        m_DamageText.color = Color.green;
        m_DamageText.fontSize = 20;
        m_DamageText.font = m_Default;
        m_DamageText.text = damage.ToString();
        LeanTween.textAlpha(m_TextTran, 0.0f, 1f).setDelay(0.75f);
        m_anim.Play("DamageShowAnim");
    }
}


public class DamageData
{
    public int damage;
    public bool isCrit;

    public DamageData(int d, bool iscrit)
    {
        damage = d;
        isCrit = iscrit;
    }
}
