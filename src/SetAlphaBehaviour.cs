/*
 * Fades every renderer under the animated object in or out at set points of a state. On first
 * entry it collects the renderers. When normalizedTime passes an entry's DelayTimer, it starts one
 * LeanTween value tween per renderer that writes the alpha into _Color on that renderer's property
 * block. Entries run one per frame in array order and reset on state exit.
 */
using UnityEngine;

/// <summary>
/// 設定Alpha值行為
/// </summary>
public class SetAlphaBehaviour : StateMachineBehaviour
{
    private bool m_IsTrigger;
    private int m_Count;

    private MaterialPropertyBlock m_Block;

    private float m_OriginalAlpha;
    private Renderer[] m_RendererList;

    public SetAlphaBehaviourParameter[] Parameter;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_Block == null)
        {
            m_Block = new MaterialPropertyBlock();
        }

        if (m_RendererList == null)
        {
            // The renderer list is cached on first entry, so renderers added under the object
            // later are not faded.
            SetRenderer(animator);
        }
    }

    /// <summary>
    /// 當狀態結束時
    /// </summary>
    /// <param name="animator"></param>
    /// <param name="stateInfo"></param>
    /// <param name="layerIndex"></param>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        m_IsTrigger = false;
        m_Count = 0;
    }

    /// <summary>
    /// 當狀態更新時
    /// </summary>
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_IsTrigger)
        {
            return;
        }

        if (stateInfo.normalizedTime > Parameter[m_Count].DelayTimer)
        {
            for (int i = 0; i < m_RendererList.Length; i++)
            {
                if (Parameter[m_Count].effect == AlphaEffect.FadeIn)
                {
                    // Tweens from 0 to 1 over Time seconds, bound to the Animator's object, with
                    // the renderer passed in as the callback target.
                    LeanTween.value(animator.gameObject, 0, 1, Parameter[m_Count].Time)
                             .setLoopOnce()
                             .setOnUpdate((alpha, target) =>
                             {
                                 Renderer rend = target as Renderer;

                                 // A property block changes the colour per renderer without
                                 // creating material copies. It is read back first so other values
                                 // already on it are kept. The colour is white with the tweened
                                 // alpha, so any tint held in _Color is replaced.
                                 MaterialPropertyBlock mb = new MaterialPropertyBlock();
                                 rend.GetPropertyBlock(mb);
                                 mb.SetColor("_Color", new Color(1, 1, 1, alpha));
                                 rend.SetPropertyBlock(mb);
                             }, m_RendererList[i]);
                }
                else if (Parameter[m_Count].effect == AlphaEffect.FadeOut)
                {
                    // The same tween reversed, from 1 to 0.
                    LeanTween.value(animator.gameObject, 1, 0, Parameter[m_Count].Time)
                             .setLoopOnce()
                             .setOnUpdate((alpha, target) =>
                             {
                                 Renderer rend = target as Renderer;

                                 MaterialPropertyBlock mb = new MaterialPropertyBlock();
                                 rend.GetPropertyBlock(mb);
                                 mb.SetColor("_Color", new Color(1, 1, 1, alpha));
                                 rend.SetPropertyBlock(mb);
                             }, m_RendererList[i]);
                }
            }

            m_Count += 1;
            if (m_Count >= Parameter.Length)
            {
                m_IsTrigger = true;
            }
        }
    }

    private void SetRenderer(Animator animator)
    {
        m_RendererList = animator.GetComponentsInChildren<Renderer>();
    }
}

[System.Serializable]
public class SetAlphaBehaviourParameter
{
    [Header("什麼效果")]
    public AlphaEffect effect;

    [Header("延遲時間")]
    [Range(0f, 1f)]
    public float DelayTimer;

    [Header("漸變的時間")]
    public float Time;
}
