/*
 * Flashes every mesh and skinned mesh under this object by tweening the "_Color" shader property
 * through one shared MaterialPropertyBlock, so the materials themselves are not modified. SetMat
 * must run first to collect the renderers and create the block; until then the list is empty and a
 * flash changes nothing. Both OnStartFlash overloads ignore requests while m_isTrigge is set, and
 * each flash's final tween clears it on completion.
 */
using UnityEngine;
using System.Collections.Generic;

public class Flash : MonoBehaviour {

	//闪屏时间
	public float m_FlashTime = 0.1f;
    public float m_DelayTime;

    private List<Renderer> m_RendList = new List<Renderer>();

    private MaterialPropertyBlock Block;

    private bool m_isTrigge;

    public void OnStartFlash()
    {
        if (!m_isTrigge)
        {
            OpenFlash();
        }
    }

    public void OnStartFlash(int count, Color col)
    {
        if (!m_isTrigge)
        {
            OpenFlash(count, col);
        }
    }


    public void SetMat()
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();

        for (int i =0; i<renderers.Length;i++ )
        {
            // Other renderer kinds, such as particle or line renderers, are left out of the flash.
            if(renderers[i] is MeshRenderer || renderers[i] is SkinnedMeshRenderer)
            { 
                m_RendList.Add(renderers[i]);
            }
        }

        Block = new MaterialPropertyBlock();
    }




    void OpenFlash()
    {
        m_isTrigge = true;

        // Rises from black to white over m_FlashTime, then the second tween, delayed by
        // m_FlashTime + m_DelayTime, falls back; with 0.1 and 0.2 the colour is white from 0.1s to
        // 0.3s and black again at 0.4s, when the guard is released.
        LeanTween.value(
            this.gameObject,
            Color.black,
            Color.white,
            m_FlashTime
            ).setLoopOnce().setEase(LeanTweenType.linear).setOnUpdateColor((Color obj) =>
            {
                for (int i = 0; i < m_RendList.Count; i++)
                {
                    Block.SetColor("_Color", obj);
                    m_RendList[i].SetPropertyBlock(Block);
                }
            });

        LeanTween.value(
            this.gameObject,
            Color.white,
            Color.black,
            m_FlashTime
            ).setLoopOnce().setEase(LeanTweenType.linear).setOnUpdateColor((Color obj) =>
            {
                for (int i = 0; i < m_RendList.Count; i++)
                {
                    Block.SetColor("_Color", obj);
                    m_RendList[i].SetPropertyBlock(Block);
                }

            }).setDelay(m_FlashTime + m_DelayTime).setOnComplete(delegate()
            {
                m_isTrigge = false;
            });
    }

    void OpenFlash(int count, Color col)
    {
        m_isTrigge = true;

        // Ping-pongs between black and col count times, each leg lasting m_FlashTime, and releases
        // the guard at the end.
        LeanTween.value(
            this.gameObject,
            Color.black,
            col,
            m_FlashTime
            ).setLoopPingPong(count).setEase(LeanTweenType.linear).setOnUpdateColor((Color obj) =>
            {
                for (int i = 0; i < m_RendList.Count; i++)
                {
                    Block.SetColor("_Color", obj);
                    m_RendList[i].SetPropertyBlock(Block);
                }

            }).setOnComplete(delegate()
            {
                m_isTrigge = false;
            });
    }
}
