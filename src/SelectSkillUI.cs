/*
 * Turns a transparent overlay into a swipeable wheel of up to five skill buttons. Pointer events
 * on the overlay's trigger children are raycast through to the skill button underneath. A release
 * after a long enough up-right or down-left drag instead rotates every button one slot along five
 * home positions captured in Start. m_SkillBtnRT keeps the buttons in slot order, and the last
 * tween of each rotation calls SkillAdvance to rotate that list to match. Init swaps in a new
 * ability's skills with a fly-out and fly-in animation, and m_isMove keeps rotations and swaps
 * from overlapping.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;

/// <summary>
/// 滑動選擇技能UI
/// </summary>
[System.Serializable]
public class SelectSkillUI : MonoBehaviour {
    public MainUIControl MainUI;
    public GraphicRaycaster MainUIRaycaster;
    public GameObject[] childTrigger;

    //滑動上下技能中間區域角度上邊界
    public float Up_angleMax = 82f;
    //滑動上下技能中間區域角度下邊界
    public float Up_angleMin = 30f;
    //滑動上下技能中間區域向量最小值
    public float Up_sqrMagnitudeMin = 6500f;
    //滑動上下技能動畫時間
    public float Up_moveTime = 0.45f;

    //滑動上下技能邊緣區域角度上邊界
    public float Down_angleMax = 70f;
    //滑動上下技能邊緣區域角度下邊界
    public float Down_angleMin = 15f;
    //滑動上下技能邊緣區域向量最小值
    public float Down_sqrMagnitudeMin = 6500f;
    //滑動上下技能動畫時間
    public float Down_moveTime = 0.45f;

    /// <summary>
    /// Home anchored position of each of the five slots, read once in Start before any button
    /// moves; rotations and the swap-in move buttons onto these entries.
    /// </summary>
    List<Vector2> m_UIPos = new List<Vector2>();
    /// <summary>
    /// Buttons in current slot order, with entry i standing at m_UIPos[i]; trimmed to the skill
    /// count and reordered by SkillAdvance after each rotation.
    /// </summary>
    List<RectTransform> m_SkillBtnRT = new List<RectTransform>();
    /// <summary>
    /// True while a rotation or swap animation runs; RotateSkillUI drops swipes and Rest waits
    /// while it is set.
    /// </summary>
    bool m_isMove = false;
    /// <summary>
    /// EventTrigger that last received a forwarded event in PassEvent; PointerUp sends the release
    /// to it.
    /// </summary>
    EventTrigger m_Raycastresult;
    bool m_IsDown;
    int m_SkillCount;//技能個數
    /// <summary>
    /// Rotation counter kept by SkillAdvance: minus one per up rotation, plus one per down,
    /// wrapping within the button count; SetSkillBtnList resets it to 0.
    /// </summary>
    int m_index = 0;

    /// <summary>
    /// 提供選擇技能動畫播放時 提示確認按鈕內容
    /// </summary>
    /// <param name="index">角色目前選擇技能编号</param>
    /// <returns>技能按鈕名稱（去除 Button）</returns>
    public string GetSkillBtnHandlerName(int index)
    {
        //從文件上看起來技能名稱是從0開始
        index--;
        // The caller's number starts at 1, so 1 names slot 0, whichever button stands there after
        // rotations; for a button named SkillAButton the result is SkillA.
        try
        {
            // An index equal to the count passes this check; the indexer then throws and the catch
            // below returns the empty string as well.
            if (index > m_SkillBtnRT.Count || index < 0)
            {
                return string.Empty;
            }
            else
            {
                return m_SkillBtnRT[index].name.Replace("Button", string.Empty);
            }
        }
        catch (ArgumentOutOfRangeException)
        {

            return string.Empty;
        }
    }

    /// <summary>
    /// Each trigger child forwards click, down and up to the handlers below; the positions read
    /// afterwards must be the layout's home positions, since every later move targets them.
    /// </summary>
    void Start()
    {
        for (int i = 0; i < childTrigger.Length; i++)
        {
            MyEventTriggerListener.Get(childTrigger[i]).onClick = PointerClick;
            MyEventTriggerListener.Get(childTrigger[i]).onDown = PointerDown;
            MyEventTriggerListener.Get(childTrigger[i]).onUp = PointerUp;
        }

        m_UIPos.Add(MainUI.m_SkillBtn1.GetComponent<RectTransform>().anchoredPosition);
        m_UIPos.Add(MainUI.m_SkillBtn2.GetComponent<RectTransform>().anchoredPosition);
        m_UIPos.Add(MainUI.m_SkillBtn3.GetComponent<RectTransform>().anchoredPosition);
        m_UIPos.Add(MainUI.m_SkillBtn4.GetComponent<RectTransform>().anchoredPosition);
        m_UIPos.Add(MainUI.m_SkillBtn5.GetComponent<RectTransform>().anchoredPosition);
    }

    public void Init(int AbilityID, bool isChangeCharacter, Action<int> callback)
    {
        // Same character: the callback runs at once, ahead of any animation.
        if (!isChangeCharacter)
            callback(AbilityID);
        // Fewer than four skills leaves nothing to rotate, so the wheel hides itself and skips the
        // animation; on a character change the skills are still set.
        if (AbilityStaticData.s_AbilityMap[AbilityID].GetSkillList.Count < 4)
        {
            if (isChangeCharacter)
                callback(AbilityID);
            gameObject.SetActive(false);
            return;
        }

        // The first call only builds the list, setting the skills at once on a character change;
        // later calls play the swap-out and swap-in animation, which sets them only on a character
        // change, since otherwise they were set above. A wheel hidden for fewer skills shows again.
        gameObject.SetActive(true);
        if (m_SkillBtnRT.Count == 0)
        {
            SetSkillBtnList(AbilityID);
            if (isChangeCharacter)
                callback(AbilityID);
        }
        else
        {
            // Rest first waits out a running rotation, so the swap never starts in the middle of a
            // tween.
            StartCoroutine(Rest(AbilityID, isChangeCharacter ? callback : delegate { }));
        }
    }

    /// <summary>
    /// Polls once per frame until m_isMove clears, then waits one more frame before the swap-out
    /// starts, which sets m_isMove again.
    /// </summary>
    IEnumerator Rest(int AbilityID, Action<int> callback)//等待是否動畫是否播放完畢
    {
        while (m_isMove)
        {
            yield return null;
        }
        yield return null;
        OnChangeSkillUIAnimDown(AbilityID, callback);
    }

    /// <summary>
    /// Appends all five buttons in their fixed order, so callers clear the list first or call it
    /// only while it is empty. With 4 skills the loop starts at i = 4, removes the fifth button and
    /// stops, leaving four; with 5 or more nothing is removed. Resetting m_index matches the
    /// restored original order.
    /// </summary>
    void SetSkillBtnList(int AbilityID)
    {
        //技能選擇區域
        m_SkillBtnRT.Add(MainUI.m_SkillBtn1.GetComponent<RectTransform>());
        m_SkillBtnRT.Add(MainUI.m_SkillBtn2.GetComponent<RectTransform>());
        m_SkillBtnRT.Add(MainUI.m_SkillBtn3.GetComponent<RectTransform>());
        m_SkillBtnRT.Add(MainUI.m_SkillBtn4.GetComponent<RectTransform>());
        m_SkillBtnRT.Add(MainUI.m_SkillBtn5.GetComponent<RectTransform>());

        m_SkillCount = AbilityStaticData.s_AbilityMap[AbilityID].GetSkillList.Count;

        for (int i = m_SkillCount; i < m_SkillBtnRT.Count; i++)
        {
            m_SkillBtnRT.RemoveAt(i);
        }
        m_index = 0;
    }

    /// <summary>
    /// Swap-out: the buttons in slots 0 to 2 fade over 0.35 s starting at 0, 0.1 and 0.2 s and
    /// slide into the attack button over 0.4 s starting at 0, 0.15 and 0.25 s, while slots 3 and 4
    /// vanish and jump there at once. The third slide ends last, at 0.65 s, and its completion
    /// replaces the whole list. Slots 0 to 2 are read without a count check, so the list must hold
    /// at least three buttons.
    /// </summary>
    void OnChangeSkillUIAnimDown(int AbilityID, Action<int> callback)//切換角色動畫
    {
        m_isMove = true;
        float moveTime = 0.4f;
        float alphaTime = 0.35f;
        CanvasGroup ca1 = m_SkillBtnRT[0].gameObject.GetComponent<CanvasGroup>();
        CanvasGroup ca2 = m_SkillBtnRT[1].gameObject.GetComponent<CanvasGroup>();
        CanvasGroup ca3 = m_SkillBtnRT[2].gameObject.GetComponent<CanvasGroup>();
        CanvasGroup ca4 = null;
        CanvasGroup ca5 = null;
        if (m_SkillBtnRT.Count > 3)
            ca4 = m_SkillBtnRT[3].gameObject.GetComponent<CanvasGroup>();
        if (m_SkillBtnRT.Count > 4)
            ca5 = m_SkillBtnRT[4].gameObject.GetComponent<CanvasGroup>();
        LeanTween.value(m_SkillBtnRT[0].gameObject, 1f, 0f, alphaTime).setEase(LeanTweenType.linear).setLoopOnce().setOnUpdate((float alpha) =>
        {
            ca1.alpha = alpha;
        });
        LeanTween.value(m_SkillBtnRT[1].gameObject, 1f, 0f, alphaTime).setEase(LeanTweenType.linear).setLoopOnce().setOnUpdate((float alpha) =>
        {
            ca2.alpha = alpha;
        }).setDelay(0.1f);
        LeanTween.value(m_SkillBtnRT[2].gameObject, 1f, 0f, alphaTime).setEase(LeanTweenType.linear).setLoopOnce().setOnUpdate((float alpha) =>
        {
            ca3.alpha = alpha;
        }).setDelay(0.2f);
        if (ca4 != null)
            ca4.alpha = 0;
        if (ca5 != null)
            ca5.alpha = 0;
        RectTransform attackBtnRT = MainUI.m_AttackBtn.GetComponent<RectTransform>();
        if (m_SkillBtnRT.Count > 3)
        {
            m_SkillBtnRT[3].anchoredPosition = attackBtnRT.anchoredPosition;
        }
        if (m_SkillBtnRT.Count > 4)
        {
            m_SkillBtnRT[4].anchoredPosition = attackBtnRT.anchoredPosition;
        }


        LeanTween.move(m_SkillBtnRT[0], attackBtnRT.anchoredPosition, moveTime).setEase(LeanTweenType.easeInQuart).setLoopOnce();
        LeanTween.move(m_SkillBtnRT[1], attackBtnRT.anchoredPosition, moveTime).setEase(LeanTweenType.easeInQuart).setLoopOnce().setDelay(0.15f);
        LeanTween.move(m_SkillBtnRT[2], attackBtnRT.anchoredPosition, moveTime).setEase(LeanTweenType.easeInQuart).setLoopOnce().setDelay(0.25f).setOnComplete(() =>
        {
            // Clear comes before SetSkillBtnList because it appends; the rebuilt list is back in
            // original button order, so the swap-in can match slot i to m_UIPos[i].
            m_SkillBtnRT.Clear();
            callback(AbilityID);
            SetSkillBtnList(AbilityID);
            OnChangeSkillUIAnimUp();
        });
    }

    /// <summary>
    /// Swap-in: slots 0 to 2 fly from the attack button back home over 0.5 s with an overshooting
    /// ease and fade to full over 0.3 s, while slots 3 and 4 jump home, visible at once. The fades
    /// read MainUI.m_SkillBtn1 to 3 directly, which match slots 0 to 2 only because the list was
    /// just rebuilt in order.
    /// </summary>
    void OnChangeSkillUIAnimUp()//切換角色動畫
    {
        float moveTime = 0.5f;
        float alphaTime = 0.3f;

        LeanTween.move(m_SkillBtnRT[0], m_UIPos[0], moveTime).setEase(LeanTweenType.easeOutBack).setLoopOnce();
        LeanTween.move(m_SkillBtnRT[1], m_UIPos[1], moveTime).setEase(LeanTweenType.easeOutBack).setLoopOnce();
        // Only the third move's completion ends the animation: it clears m_isMove, allowing
        // rotations again, and shows the tips.
        LeanTween.move(m_SkillBtnRT[2], m_UIPos[2], moveTime).setEase(LeanTweenType.easeOutBack).setLoopOnce().setOnComplete(() => { m_isMove = false;
        StartCoroutine(ISkillTip());});
        if (m_SkillBtnRT.Count > 3)
        {
            m_SkillBtnRT[3].anchoredPosition = m_UIPos[3];
        }
        if (m_SkillBtnRT.Count > 4)
        {
            m_SkillBtnRT[4].anchoredPosition = m_UIPos[4];
        }

        CanvasGroup ca1 = MainUI.m_SkillBtn1.GetComponent<CanvasGroup>();
        CanvasGroup ca2 = MainUI.m_SkillBtn2.GetComponent<CanvasGroup>();
        CanvasGroup ca3 = MainUI.m_SkillBtn3.GetComponent<CanvasGroup>();
        CanvasGroup ca4 = null;
        CanvasGroup ca5 = null;
        if (m_SkillBtnRT.Count > 3)
            ca4 = m_SkillBtnRT[3].gameObject.GetComponent<CanvasGroup>();
        if (m_SkillBtnRT.Count > 4)
            ca5 = m_SkillBtnRT[4].gameObject.GetComponent<CanvasGroup>();

        // This runs at 0.65 s, after all three fade-outs have ended (at 0.35, 0.45 and 0.55 s), so
        // each fade starts from 0.
        LeanTween.value(MainUI.m_SkillBtn1.gameObject, ca1.alpha, 1, alphaTime).setEase(LeanTweenType.linear).setLoopOnce().setOnUpdate((float alpha) =>
        {
            ca1.alpha = alpha;
        });
        LeanTween.value(MainUI.m_SkillBtn2.gameObject, ca2.alpha, 1, alphaTime).setEase(LeanTweenType.linear).setLoopOnce().setOnUpdate((float alpha) =>
        {
            ca2.alpha = alpha;
        });
        LeanTween.value(MainUI.m_SkillBtn3.gameObject, ca3.alpha, 1, alphaTime).setEase(LeanTweenType.linear).setLoopOnce().setOnUpdate((float alpha) =>
        {
            ca3.alpha = alpha;
        });
        if (ca4 != null)
            ca4.alpha = 1;
        if (ca5 != null)
            ca5.alpha = 1;
    }

    /// <summary>
    /// Shows the Tip child of the buttons in slots 0 to 2 for two seconds; the transforms are
    /// caught before the wait, so a rotation during it still hides the same three tips.
    /// </summary>
    IEnumerator ISkillTip()
    {
        Transform tr1 = m_SkillBtnRT[0].Find("Tip");
        Transform tr2 = m_SkillBtnRT[1].Find("Tip");
        Transform tr3 = m_SkillBtnRT[2].Find("Tip");
        tr1.gameObject.SetActive(true);
        tr2.gameObject.SetActive(true);
        tr3.gameObject.SetActive(true);
        yield return Yielders.GetWaitForSeconds(2);
        tr1.gameObject.SetActive(false);
        tr2.gameObject.SetActive(false);
        tr3.gameObject.SetActive(false);
    }

    /// <summary>
    /// 提供給透明區域點擊時將事件向下透視到技能按鍵
    /// </summary>
    public void PointerClick(GameObject go, PointerEventData eventData)
    {
        PassEvent(eventData, ExecuteEvents.pointerClickHandler);
    }

    /// <summary>
    /// 提供給透明區域點擊時將事件向下透視到技能按鍵
    /// </summary>
    public void PointerDown(GameObject go, PointerEventData eventData)
    {
        // Forwarding also records in m_Raycastresult the trigger that PointerUp will later
        // release.
        PassEvent(eventData, ExecuteEvents.pointerDownHandler);
        m_IsDown = true;
    }

    /// <summary>
    /// 提供給透明區域點擊時將事件向下透視到技能按鍵
    /// </summary>
    public void PointerUp(GameObject go, PointerEventData eventData)
    {
        // The drag runs from the press point to the release point in screen pixels.
        Vector2 delta = eventData.position - eventData.pressPosition;

        //以 X 軸向量為基準夾角
        float angle = Vector2.Angle(new Vector2(delta.x, 0f), delta);
        // Measuring against the drag's own horizontal part keeps the angle between 0 and 90
        // degrees, and the sign tests pick the quadrant. A drag of (100, 100) gives 45 degrees and
        // square length 20000, above 6500, so the wheel rotates up; (50, 50) has square length
        // 5000 and falls through to a plain release. A square length of 6500 needs a drag of about
        // 80.6 pixels.
        if (delta.x > 0 && delta.y > 0 &&
        angle < Up_angleMax && angle > Up_angleMin && delta.sqrMagnitude > Up_sqrMagnitudeMin)
        {
            RotateSkillUI(true);
        }
        else if (delta.x < 0 && delta.y < 0 &&
        angle < Down_angleMax && angle > Down_angleMin && delta.sqrMagnitude > Down_sqrMagnitudeMin)
        {
            RotateSkillUI(false);
        }
        else if (m_Raycastresult != null && m_IsDown)
        {
            ExecuteEvents.pointerUpHandler(m_Raycastresult, eventData);
            m_Raycastresult = null;
            m_IsDown = false;
        }
    }

    /// <summary>
    /// 旋轉技能UI
    /// </summary>
    public void RotateSkillUI(bool isUp)
    {
        // A swipe during any animation is dropped; the flag is cleared by SkillAdvance or by the
        // swap-in.
        if (m_isMove)
            return;
        else
            m_isMove = true;

        if (isUp)
        {
            // Up moves every button from slot i to slot i + 1 and the last one round to slot 0.
            // With five, the button going from slot 3 to slot 4 takes two straight halves through
            // a corner at its own x and slot 4's y, and the second half's completion calls
            // SkillAdvance; with Up_moveTime 0.45 each half lasts 0.225 s.
            if (m_SkillBtnRT.Count == 5)
            {
                for (int i = 0; i < m_SkillBtnRT.Count; i++)
                {
                    if (i == m_SkillBtnRT.Count - 1)
                    {
                        LeanTween.move(m_SkillBtnRT[i], m_UIPos[0], Up_moveTime).setLoopOnce().setEase(LeanTweenType.easeOutBack);
                    }
                    else if (i == 3)
                    {
                        Vector2 cornerPos;
                        cornerPos = new Vector2(m_SkillBtnRT[i].anchoredPosition.x, m_UIPos[i + 1].y);

                        LeanTween.move(m_SkillBtnRT[i], cornerPos, Up_moveTime / 2).setLoopOnce().setEase(LeanTweenType.linear);
                        LeanTween.move(m_SkillBtnRT[i], m_UIPos[i + 1], Up_moveTime / 2).setDelay(Up_moveTime / 2).setLoopOnce().setEase(LeanTweenType.linear).setOnComplete(SkillAdvance, isUp);
                    }
                    else
                    {
                        LeanTween.move(m_SkillBtnRT[i], m_UIPos[i + 1], Up_moveTime).setLoopOnce().setEase(LeanTweenType.easeOutBack);
                    }
                }
            }
            else if (m_SkillBtnRT.Count == 4)
            {
                for (int i = 0; i < m_SkillBtnRT.Count; i++)
                {
                    if (i == m_SkillBtnRT.Count - 1)
                    {
                        m_SkillBtnRT[i].anchoredPosition = m_UIPos[4];
                        LeanTween.move(m_SkillBtnRT[i], m_UIPos[0], Up_moveTime).setLoopOnce().setEase(LeanTweenType.easeOutBack).setOnComplete(SkillAdvance, isUp);
                    }
                    else
                    {
                        LeanTween.move(m_SkillBtnRT[i], m_UIPos[i + 1], Up_moveTime).setLoopOnce().setEase(LeanTweenType.easeOutBack);
                    }
                }
            }
            else
            {
                gameObject.SetActive(false);//技能只有 3 個隱藏技能選擇區域
            }
        }
        else
        {
            // Down mirrors up: slot i goes to slot i - 1 and slot 0 goes round to slot 4, while
            // the button in slot 4 turns at a corner with slot 3's current x and slot 4's y.
            if (m_SkillBtnRT.Count == 5)
            {
                for (int i = 0; i < m_SkillBtnRT.Count; i++)
                {
                    if (i == 0)
                    {
                        LeanTween.move(m_SkillBtnRT[i], m_UIPos[4], Down_moveTime).setLoopOnce().setEase(LeanTweenType.easeOutBack);
                    }
                    else if (i == m_SkillBtnRT.Count - 1)
                    {
                        Vector2 cornerPos;
                        cornerPos = new Vector2(m_SkillBtnRT[i - 1].anchoredPosition.x, m_UIPos[i].y);

                        LeanTween.move(m_SkillBtnRT[i], cornerPos, Down_moveTime / 2).setLoopOnce().setEase(LeanTweenType.linear);
                        LeanTween.move(m_SkillBtnRT[i], m_UIPos[i - 1], Down_moveTime / 2).setDelay(Down_moveTime / 2).setLoopOnce().setEase(LeanTweenType.linear).setOnComplete(SkillAdvance, isUp);
                    }
                    else
                    {
                        LeanTween.move(m_SkillBtnRT[i], m_UIPos[i - 1], Down_moveTime).setLoopOnce().setEase(LeanTweenType.easeOutBack);
                    }
                }
            }
            else if (m_SkillBtnRT.Count == 4)
            {
                for (int i = 0; i < m_SkillBtnRT.Count; i++)
                {
                    if (i == 0)
                    {
                        LeanTween.move(m_SkillBtnRT[i], m_UIPos[4], Down_moveTime).setLoopOnce().setEase(LeanTweenType.easeOutBack).setOnComplete((object obj) =>
                        {
                            m_SkillBtnRT[0].anchoredPosition = m_UIPos[3];
                            SkillAdvance(obj);
                        }, isUp);
                    }
                    else
                    {
                        LeanTween.move(m_SkillBtnRT[i], m_UIPos[i - 1], Down_moveTime).setLoopOnce().setEase(LeanTweenType.easeOutBack);
                    }
                }
            }
            else
            {
                gameObject.SetActive(false);//技能只有 3 個隱藏技能選擇區域
            }
        }
    }

    /// <summary>
    /// Rotates the list to match the buttons' new slots; obj is the boxed isUp handed over by the
    /// tween's completion. Up turns [A, B, C, D] into [D, A, B, C] and down turns it into [B, C, D,
    /// A]. Clearing m_isMove last lets the next swipe through.
    /// </summary>
    void SkillAdvance(object obj)//正面技能更新
    {
        bool isUp = (bool)obj;
        if (isUp)
        {
            RectTransform rt = null;//列表最後一個UI
            // Slot 0 takes the old last entry, then each step drops the previously carried entry
            // into slot i and carries the displaced one forward.
            for (int i = 0; i < m_SkillBtnRT.Count; i++)
            {
                if (i == 0)
                {
                    rt = m_SkillBtnRT[i];
                    m_SkillBtnRT[i] = m_SkillBtnRT[m_SkillBtnRT.Count - 1];
                }
                else
                {
                    RectTransform rt_temp = m_SkillBtnRT[i];
                    m_SkillBtnRT[i] = rt;
                    rt = rt_temp;
                }
            }
            // m_index steps against the slot shift: up from 0 wraps to Count - 1, which is 3 for
            // four buttons.
            if (m_index == 0)
                m_index = m_SkillBtnRT.Count - 1;
            else
                m_index = m_index - 1;
        }
        else
        {
            RectTransform rt = null;
            int lastIndex = m_SkillBtnRT.Count - 1;//列表最後一個UI
            for (int i = lastIndex; i >= 0; i--)
            {
                if (i == lastIndex)
                {
                    rt = m_SkillBtnRT[i];
                    m_SkillBtnRT[i] = m_SkillBtnRT[0];
                }
                else
                {
                    RectTransform rt_temp = m_SkillBtnRT[i];
                    m_SkillBtnRT[i] = rt;
                    rt = rt_temp;
                }
            }
            if (m_index == m_SkillBtnRT.Count -1)
                m_index = 0;
            else
                m_index = m_index + 1;
        }
        m_isMove = false;
    }

    /// <summary>
    /// 將事件向下透視到技能按鍵
    /// </summary>
    void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function)
        where T : IEventSystemHandler
    {
        // Hits every graphic under the pointer on the main UI and hands the event to the first
        // one, in result order, that is not the overlay object that received it and has an
        // EventTrigger; hits without one are passed over even if they hold a Button.
        List<RaycastResult> results = new List<RaycastResult>();
        MainUIRaycaster.Raycast(data, results);
        GameObject current = data.pointerCurrentRaycast.gameObject;
        for (int i = 0; i < results.Count; i++)
        {
            if (current != results[i].gameObject)
            {
                EventTrigger eventTrigger = results[i].gameObject.GetComponent<EventTrigger>();
                if (eventTrigger != null)
                {
                    m_Raycastresult = eventTrigger;
                    function((T)(object)eventTrigger, data);
                    // A Button on the same object is handed the same event as well.
                    Button btn = results[i].gameObject.GetComponent<Button>();
                    if (btn != null)
                    {
                        function((T)(object)btn, data);
                    }
                    break;
                }
            }
        }
    }
}
