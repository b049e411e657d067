/*
 * Shows one text slot per active buff, labelled with its type number. Init subscribes SetBuffImage
 * to a BuffContinue and builds 15 slots; each update fills the first slots from the list in order
 * and hides the rest, so the list is indexed against those 15 slots.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffControlUI : MonoBehaviour
{

    public BuffItemUI m_buffItemUI;
    public RectTransform m_thisRT;
    List<BuffItemUI> m_buffItemUIList = new List<BuffItemUI>();

    public void Init(BuffContinue buff)
    {
        buff.OnBuffChange = SetBuffImage;

        for (int i = 0; i < 15; i++)
        {
            m_buffItemUIList.Add(MyGameTools.AddChild<BuffItemUI>(m_buffItemUI.gameObject, m_thisRT, false));
        }
    }

    public void SetBuffImage(List<BuffItem> bufflist)
    {
        for (int i = 0; i < bufflist.Count; i++)
        {
            m_buffItemUIList[i].gameObject.SetActive(true);

            m_buffItemUIList[i].m_buffType.text = bufflist[i].buffType.ToString();
        }

        for (int i = bufflist.Count; i < m_buffItemUIList.Count; i++)
        {
            m_buffItemUIList[i].gameObject.SetActive(false);
        }
    }
}
