/*
 * Plays three kinds of story dialogue, chosen by OpenTalk: Fungus story cards, stacked bubble
 * talks and portrait talks. Awake registers it with the shared event manager and saves the story
 * text's starting font, so English can restore it later. Story cards load their textures from
 * Resources when opened, and CallUnloadAsset clears them again. The Call* methods are one-shot
 * tweens and delayed actions. Bubble and portrait talks follow a chain of drama entries through
 * Next until 0 and fire each entry's game event. Both share m_isTalk, which queues later bubbles
 * and lets a portrait talk cut in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Fungus;

public class MyFungusManager : MonoBehaviour
{
    public Flowchart m_flowchart;

    [Header("StoryCard用")]
    public SayDialog m_sayDialog;
    public RawImage m_panel;
    public RawImage[] m_characterImages;
    public Material[] m_RawImageMaterial;
    public Writer m_writer;
    public Text m_storyText;
    public GameObject m_Skip;

    [Header("參數")]
    public int ChineseTextSize;
    public int EnglishTextSize;
    public float ChineseTextSpeed;
    public float EnglishTextSpeed;
    public Font TraditionalChineseFont;
    public Font SimplifiedChineseFont;
    private Font m_StoryCardOriginalFont;
    private bool m_isTalk;
    /// <summary>
    /// Resource path prefix. The card id and a suffix are appended, so talkID 3 loads
    /// "Texture/StoryCard/story card_03_background".
    /// </summary>
    private string m_storyCardPath = "Texture/StoryCard/story card_0";

    /// <summary>
    /// Dis is the vertical gap between bubble slots. UpdateTime is the length of each slide and
    /// fade, and also the wait before each bubble entry's event fires.
    /// </summary>
    public float Dis = 1.7f;
    public float UpdateTime = 0.7f;

    public bool IsTalk
    {
        get { return m_isTalk; }
    }
    public BubbleTalkUI[] m_BubbleUI;
    public Camera m_BubbleTalkCamera;
    public HeadPortraitTalkUI m_HeadPortraitUI;
    /// <summary>
    /// Bubble talk ids that arrived while another talk was running. They are served oldest first.
    /// </summary>
    List<int> m_BubbleList = new List<int>();

    private void Awake()
    {
        MyGameEventManager.s_MyGameEventManager.SetManager(this);
        // Must be read before any SetSayDialog call, because the English and default cases put
        // this font back.
        m_StoryCardOriginalFont = m_storyText.font;
    }

    #region 對話事件
    public void OpenTalk(TalkType talkType, int talkID = 0)
    {
        switch (talkType)
        {
            case TalkType.Bubble:
                PlayBubble(talkID);
                break;
            case TalkType.StoryCard:
                OpenStoryCard(talkID);
                break;
            case TalkType.HeadPortrait:
                PlayHeadPortrait(talkID);
                break;
        }
    }

    private void OpenStoryCard(int talkID)
    {
        // Returns true only when the current chapter's card has already been played. The flowchart
        // is then hidden and nothing plays.
        if (ChackSkip())
        {
            m_flowchart.gameObject.SetActive(false);
            return;
        }
        m_flowchart.gameObject.SetActive(true);

        // Set before the Fungus message below, so the Say commands it starts write into this
        // dialog.
        SayDialog.ActiveSayDialog = m_sayDialog;
        SetSayDialog(PlayerSaveData.s_PlayerData.Language);
        SetPanel(talkID.ToString());
        SetCharacterImage(talkID.ToString());
        // Fungus blocks are picked by message name. For example, talkID 3 sends "Start3".
        m_flowchart.SendFungusMessage("Start"+ talkID.ToString());

        MyPoolSoundManage.m_MyPoolSoundManage.OnPlayBMGSound(MyBGM.Music_014, false);
    }


    /// <summary>
    /// Any language not listed falls back to the English speed, size and font.
    /// </summary>
    public void SetSayDialog(string language)
    {
        switch (language)
        {
            case "English":
                this.m_writer.Speed = EnglishTextSpeed;
                this.m_storyText.fontSize = EnglishTextSize;
                this.m_storyText.font = m_StoryCardOriginalFont;
                break;
            case "TraditionalChinese":
                this.m_writer.Speed = ChineseTextSpeed;
                this.m_storyText.fontSize = ChineseTextSize;
                this.m_storyText.font = TraditionalChineseFont;
                break;
            case "SimplifiedChinese":
                this.m_writer.Speed = ChineseTextSpeed;
                this.m_storyText.fontSize = ChineseTextSize;
                this.m_storyText.font = SimplifiedChineseFont;
                break;
            default:
                this.m_writer.Speed = EnglishTextSpeed;
                this.m_storyText.fontSize = EnglishTextSize;
                this.m_storyText.font = m_StoryCardOriginalFont;
                break;
        }
    }

    public void SetPanel(string ID)
    {
        Texture2D panelTexture = Resources.Load<Texture2D>(m_storyCardPath + ID + "_background");
        // Slot 0 of m_RawImageMaterial is for the panel and slots 1 onward are for the characters.
        // The texture is set on the material itself, so each image needs its own slot.
        m_panel.material = m_RawImageMaterial[0];
        m_panel.material.mainTexture = panelTexture;
        Debug.Log("故事卡的壓縮格式: "+ panelTexture.format);
        int length = panelTexture.GetRawTextureData().Length;
        // Raw byte count shown in MB from 1 MB upward, otherwise in KB. For example, 2,097,152
        // bytes logs 2MB and 512,000 bytes logs 500KB.
        if (length / 1024.0f / 1024.0f >= 1)
        {
            Debug.Log("故事卡的檔案大小: " + (length / 1024.0f / 1024.0f).ToString() + "MB");
        }
        else
        {
            Debug.Log("故事卡的檔案大小: " + (length / 1024.0f).ToString() + "KB");
        }
        Resources.UnloadAsset(panelTexture);
    }

    public void SetCharacterImage(string ID)
    {
        int imageCount;
        // Card "3" has three character images and every other card has two. So m_characterImages
        // needs at least three entries and m_RawImageMaterial at least four.
        if (ID == "3")
        {
            imageCount = 3;
        }
        else
        {
            imageCount = 2;
        }

        for(int i=0; i < imageCount; ++i)
        {
            // For example, ID "1" with i = 0 loads "Texture/StoryCard/story card_01_Character_01".
            Texture2D characterImageTexture = Resources.Load<Texture2D>(m_storyCardPath + ID + "_Character_0" + (i + 1));
            m_characterImages[i].material = m_RawImageMaterial[(i+1)];
            m_characterImages[i].material.mainTexture = characterImageTexture;
            Debug.Log("角色圖片的壓縮格式: " + characterImageTexture.format);
            int length = characterImageTexture.GetRawTextureData().Length;
            if (length / 1024.0f / 1024.0f >= 1)
            {
                Debug.Log("角色圖片的檔案大小: " + (length / 1024.0f / 1024.0f).ToString()+"MB");
            }
            else
            {
                Debug.Log("角色圖片的檔案大小: " + (length / 1024.0f).ToString() + "KB");
            }
            Resources.UnloadAsset(characterImageTexture);
        }
    }

    /// <summary>
    /// Demo mode never skips. Otherwise the current chapter is looked up: the first call marks it
    /// played and returns false, and later calls return true. A chapter with no entry is never
    /// recorded and always plays.
    /// </summary>
    public bool ChackSkip()
    {
        if (PlayerSaveData.s_PlayerData.IsDemo) return false;

        Dictionary<int, bool> storyInfo = PlayerSaveData.s_PlayerData.StoryCardSkip;
        int chapterID = (int)PlayerSaveData.s_PlayerData.NowChapterID;
        
        if (storyInfo.ContainsKey(chapterID))
        {
            if (storyInfo[chapterID])
            {
                //已經播放過這段故事了
                return true;
            }
            else
            {
                //未播放過這段故事
                storyInfo[chapterID] = true;
                // Assigns the same dictionary back through the StoryCardSkip property, so the
                // property's setter runs on this change.
                PlayerSaveData.s_PlayerData.StoryCardSkip = storyInfo;
                return false;
            }
        }
        else
        {
            //沒有章節相關資訊
            return false;
        }   
    }

    /// <summary>
    /// Stops the running blocks first, then sends "Skip", so only a block that listens for that
    /// message continues.
    /// </summary>
    public void SkipTalk()
    {
        m_flowchart.StopAllBlocks();
        m_flowchart.SendFungusMessage("Skip");
    }

    /// <summary>
    /// Returns the panel and character images to their starting pose, so the next card begins from
    /// the same layout. That pose is the panel at (-640, -720), characters at scale 0.666, all
    /// white. It also drops their textures, stops the music, hides the flowchart, and lets
    /// Resources free the textures nothing references any more.
    /// </summary>
    public void CallUnloadAsset()
    {
        m_panel.material.mainTexture = null;
        m_panel.material = null;
        m_panel.rectTransform.anchoredPosition = new Vector2(-640, -720);
        m_panel.color = Color.white;
        for (int i = 0; i < m_characterImages.Length; ++i)
        {
            m_characterImages[i].color = Color.white;
            m_characterImages[i].rectTransform.localScale = new Vector3(0.666f, 0.666f, 0.666f);
            m_characterImages[i].material.mainTexture = null;
            m_characterImages[i].material = null;
        }

        MyPoolSoundManage.m_MyPoolSoundManage.OnStopBGM(true);
        m_flowchart.gameObject.SetActive(false);
        Resources.UnloadUnusedAssets();
    }

    public void CallMoveTO(RectTransform RT, float x, float y, float T)
    {
        // Like the other tween helpers, this runs once and does not repeat.
        LeanTween.move(RT, new Vector3(x, y, 0), T).setLoopOnce().setEase(LeanTweenType.linear);
    }
    public void CallSetSibling(int i, int si)
    {
        m_characterImages[i].transform.SetSiblingIndex(si);
    }
    /// <summary>
    /// Fades from the image's current alpha to To over T seconds and keeps its RGB.
    /// </summary>
    public void CallSetAlpha(RawImage RI, float To, float T)
    {
        LeanTween.value(RI.gameObject, RI.color.a, To, T).setLoopOnce().setEase(LeanTweenType.linear).setOnUpdate((float obj) =>
        {
            RI.color = new Color(RI.color.r, RI.color.g, RI.color.b, obj);
        });
    }

    public void CallSetBrightNess(RawImage RI, float To, float T)
    {
        // Needs a material with an _EmisColor property. The red channel is the starting point, and
        // every step writes a grey with alpha 0.
        LeanTween.value(RI.gameObject, RI.material.GetColor("_EmisColor").r, To, T).setLoopOnce().setEase(LeanTweenType.linear).setOnUpdate((float obj) =>
        {
            RI.material.SetColor("_EmisColor", new Color(obj, obj, obj,0f));
        });
    }

    public void CallSetBrightNessAndDelay(RawImage RI, float R, float G, float B, float T, LeanTweenType type, float delay)
    {
        // Channels arrive on a 0–255 scale. For example, R 255, G 128, B 0 becomes (1, 0.502, 0)
        // with alpha 0.
        LeanTween.value(RI.gameObject, RI.material.GetColor("_EmisColor"), new Color(R/255.0f, G/255.0f, B/255.0f, 0f), T).setLoopOnce().setEase(type).setDelay(delay).setOnUpdate((Color obj) =>
        {
            RI.material.SetColor("_EmisColor", obj);
        });


    }

    public void CallSetStoryTextSize(RectTransform RT,float w, float h)
    {
        RT.sizeDelta = new Vector2(w,h);
    }

    public void CallSetCanvasGroup(CanvasGroup CG, float To, float T)
    {
        LeanTween.value(CG.gameObject, CG.alpha, To, T).setLoopOnce().setEase(LeanTweenType.linear).setOnUpdate((float obj) =>
        {
            CG.alpha = obj;
        });
    }

    public void CallSetSize(RectTransform RT, float w, float h,float delay)
    {
        // The size change waits in IDelay, so a portrait talk that cuts in cancels it.
        StartCoroutine(IDelay(delay, delegate()
        {
            RT.sizeDelta = new Vector2(w, h);
        }));
    }

    public void CallMove(RectTransform RT,float x,float y,float T,LeanTweenType type,float delay)
    {
        LeanTween.move(RT, new Vector3(x, y, 0f), T).setLoopOnce().setEase(type).setDelay(delay);
    }

    public void CallScale(RectTransform RT, float x, float y,float z, float T,LeanTweenType type,float delay)
    {
        LeanTween.scale(RT, new Vector3(x, y, z), T).setLoopOnce().setEase(type).setDelay(delay);
    }

    public void CallShock(RectTransform RT,float delta,int loopint, float T, LeanTweenType type, float delay)
    {
        // delta is an x target, not an offset: the image swings between its current x and delta,
        // ping-ponging loopint times.
        LeanTween.moveX(RT, delta, T).setLoopPingPong(loopint).setEase(type).setDelay(delay);
    }

    public void CallSetAlphaAndDelay(RawImage RI,float from, float To, float T, float delay)
    {
        // Unlike CallSetAlpha, the fade starts from the given value rather than the image's
        // current alpha.
        LeanTween.value(RI.gameObject, from, To, T).setLoopOnce().setEase(LeanTweenType.linear).setDelay(delay).setOnUpdate((float obj) =>
        {
            RI.color = new Color(RI.color.r, RI.color.g, RI.color.b, obj);
        });
    }

    public void CallSetTextSize(Text text,int size,float delay)
    {
        StartCoroutine(IDelay(delay, delegate ()
        {
            text.fontSize = size;
        }));
    }

    public void CallSetAcvite(GameObject go, bool isOn, float delay)
    {
        StartCoroutine(IDelay(delay, delegate ()
        {
            go.SetActive(isOn);
        }));
    }

    public void CallSetSiblingAnddelay(RectTransform RT, int si, float delay)
    {
        StartCoroutine(IDelay(delay, delegate ()
        {
            RT.transform.SetSiblingIndex(si);
        }));
    }

    /// <summary>
    /// Runs callback after delay seconds; StopAllCoroutines in PlayHeadPortrait also cancels
    /// callbacks still waiting here.
    /// </summary>
    IEnumerator IDelay(float delay, System.Action callback)
    {
        yield return new WaitForSeconds(delay);

        callback();
    }
    #endregion

    #region 劇情事件


    /// <summary>
    /// Ids missing from the drama map are ignored. When no talk is running the chain starts at
    /// once. Otherwise the id is queued, and only the first queued id starts a waiter, because the
    /// running waiter restarts itself while ids remain.
    /// </summary>
    void PlayBubble(int talkid)
    {
        if (!DramaStaticData.s_DramaMap.ContainsKey(talkid))
        {
            return;
        }
        if (!m_isTalk)
        {
            StartCoroutine(IBubble(talkid));
        }
        else
        {
            m_BubbleList.Add(talkid);
            if (m_BubbleList.Count < 2)
            {
                StartCoroutine(IWaitTalkComplete());
            }
        }
        
    }

    IEnumerator IWaitTalkComplete()
    {
        while (m_isTalk)
        {
            yield return null;
        }

        // Waits one more frame after m_isTalk turns false, so the previous IBubble finishes its
        // cleanup before the next one starts; a talk begun in that frame keeps the queue waiting.
        yield return null;

        if (!m_isTalk && m_BubbleList.Count > 0)
        {
            int talkid = m_BubbleList[0];
            m_BubbleList.RemoveAt(0);
            StartCoroutine(IBubble(talkid));
        }
        // If more ids are still queued, a new waiter is started; it waits for the talk just
        // started.
        if (m_BubbleList.Count > 0)
        {
            StartCoroutine(IWaitTalkComplete());
        }
    }
    IEnumerator IBubble(int talkid)
    {
        // m_isTalk is set before the first yield, so a PlayBubble call in the same frame already
        // sees a talk running.
        m_isTalk = true;
        m_BubbleTalkCamera.gameObject.SetActive(true);
        BubbleReset();
        SetBubbleUIAspect();
        int id = talkid;
        float NextTime = 0;
        while (id!=0)
        {
            // Without a game manager the talk stops and cleans up before firing any further
            // events, since OnTalkEvent sends them through that manager.
            if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl == null)
            {
                m_BubbleTalkCamera.gameObject.SetActive(false);
                BubbleReset();
                m_isTalk = false;
                yield break;
            }
            //順著每個UI依序更新文字和UI效果
            for (int i = 0; i < m_BubbleUI.Length; ++i)
            {
                // Slot states: 0 waits above at y = Dis, fades in, slides to 0, starts its text
                // writer and becomes 1. State 1 fades out, slides to -Dis and becomes 2. State 2
                // jumps back to the top and becomes 0.
                if (m_BubbleUI[i].Index == 0)
                {
                    //由後方進入版面

                    NextTime = m_BubbleUI[i].SetContent(id);
                    LeanTween.value(m_BubbleUI[i].gameObject, delegate (float alpha, object target)
                    {
                        BubbleTalkUI bubbleUI = target as BubbleTalkUI;
                        bubbleUI.m_Grouo.alpha = alpha;
                    }, 0f, 1f, UpdateTime).setLoopOnce().setEase(LeanTweenType.linear).setOnUpdateParam(m_BubbleUI[i]);
                    LeanTween.move(m_BubbleUI[i].gameObject, Vector3.zero, UpdateTime).setLoopOnce().setEase(LeanTweenType.linear).setOnComplete(delegate (object obj)
                    {
                        BubbleTalkUI bubbleUI = obj as BubbleTalkUI;
                        bubbleUI.StartWriter();
                        bubbleUI.Index = 1;
                    }, m_BubbleUI[i]);
                    
                }
                else if (m_BubbleUI[i].Index == 1)
                {
                                                            
                    // A slot that is already invisible, such as slot 1 straight after BubbleReset,
                    // has nothing to fade out. It moves on to state 2 at once.
                    if (m_BubbleUI[i].m_Grouo.alpha != 0)
                    {
                        LeanTween.value(m_BubbleUI[i].gameObject, delegate (float alpha, object target)
                        {
                            BubbleTalkUI bubbleUI = target as BubbleTalkUI;
                            bubbleUI.m_Grouo.alpha = alpha;
                        }, 1f, 0f, UpdateTime).setLoopOnce().setEase(LeanTweenType.linear).setOnUpdateParam(m_BubbleUI[i]);

                        LeanTween.move(m_BubbleUI[i].gameObject, new Vector3(0f, -Dis, 0f), UpdateTime).setLoopOnce().setEase(LeanTweenType.linear).setOnComplete(delegate (object obj)
                        {
                            BubbleTalkUI bubbleUI = obj as BubbleTalkUI;
                            bubbleUI.Index = 2;

                        }, m_BubbleUI[i]);
                    }
                    else
                    {
                        m_BubbleUI[i].Index = 2;
                    }

                }
                else if (m_BubbleUI[i].Index == 2)
                {
                    //退到底部
                    m_BubbleUI[i].transform.position = new Vector3(0f, Dis, 0f);
                    m_BubbleUI[i].Index = 0;
                }
            }
            // Waits out the slide, then fires the entry's event and moves to Next. NextTime comes
            // from the bubble that entered during this pass.
            yield return Yielders.GetWaitForSeconds(UpdateTime);
            OnTalkEvent(id);
            // Every id in the chain must be a key in s_DramaMap, or the indexer throws. A Next of
            // 0 ends the chain.
            id = DramaStaticData.s_DramaMap[id].Next;
            yield return new WaitForSeconds(NextTime);
        }
            m_BubbleTalkCamera.gameObject.SetActive(false);
            BubbleReset();
            m_isTalk = false;
    }
    /// <summary>
    /// Gives slot i state i and stacks the slots downward, all invisible. With Dis 1.7 the slots
    /// sit at y = 1.7, 0, -1.7 and -3.4.
    /// </summary>
    void BubbleReset()
    {
        for (int i = 0; i < m_BubbleUI.Length; ++i)
        {

            m_BubbleUI[i].Index = i;
            m_BubbleUI[i].m_Grouo.alpha = 0f;
            if (i == 0)
            {
                m_BubbleUI[i].transform.position = new Vector3(0, Dis, 0);
            }
            else if (i == 1)
            {
                m_BubbleUI[i].transform.position = new Vector3(0, 0, 0);
            }
            else if (i == 2)
            {
                m_BubbleUI[i].transform.position = new Vector3(0, -Dis, 0);
            }
            else if (i == 3)
            {
                m_BubbleUI[i].transform.position = new Vector3(0, -Dis * 2f, 0);
            }
        }
    }

    /// <summary>
    /// Entry event types 1–5 become game events 1001–1005. Type 6 shakes the main camera. Any other
    /// value, 0 included, is passed on unchanged.
    /// </summary>
    private void OnTalkEvent(int talkid)
    {
        int type = DramaStaticData.s_DramaMap[talkid].Event;
        if (type == 1)
        {
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnGameEvent(1001);
        }
        else if (type == 2)
        {
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnGameEvent(1002);
        }
        else if (type == 3)
        {
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnGameEvent(1003);
        }
        else if (type == 4)
        {
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnGameEvent(1004);
        }
        else if (type == 5)
        {
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnGameEvent(1005);
        }
        else if (type == 6)
        {
            // Shakes by up to 1 unit on x and 0.5 on y and z, for 3 seconds.
            iTween.ShakePosition(Camera.main.gameObject, new Vector3(1f, 0.5f, 0.5f),3);
        }
        else
        {
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnGameEvent(type);
        }
    }
    #endregion
    #region 頭像劇情

    /// <summary>
    /// A portrait talk stops whatever talk is running, including queued bubble waiters and delayed
    /// Call* actions, because StopAllCoroutines stops every coroutine on this object; the queued
    /// bubble ids are dropped with their waiter, so later bubbles queue afresh, and the bubble
    /// camera is switched off as the stopped bubble talk would have done.
    /// </summary>
    void PlayHeadPortrait(int talkid)
    {
        if (!DramaStaticData.s_DramaMap.ContainsKey(talkid))
        {
            return;
        }
        // A portrait talk is started whether or not another talk was running. Cleanup is needed
        // only when something was.
        if (m_isTalk)
        {
            StopAllCoroutines();
            m_BubbleList.Clear();
            m_BubbleTalkCamera.gameObject.SetActive(false);
            BubbleReset();
            if (m_HeadPortraitUI.gameObject.activeInHierarchy)
            {
                m_HeadPortraitUI.gameObject.SetActive(false);
            }
        }

        StartCoroutine(IPlayHeadPortrait(talkid));
    }

    /// <summary>
    /// Unlike a bubble talk, each entry's event fires as soon as its content is shown. The wait
    /// that follows is the time SetContent returns.
    /// </summary>
    IEnumerator IPlayHeadPortrait(int talkid)
    {
        m_isTalk = true;
        m_HeadPortraitUI.gameObject.SetActive(true);
        int id = talkid;
        float NextTime = 0;
        while (id != 0)
        {
            NextTime = m_HeadPortraitUI.SetContent(id);
            OnTalkEvent(id);
            id = DramaStaticData.s_DramaMap[id].Next;
            yield return new WaitForSeconds(NextTime);
        }
        HeadPortraitUnloadAsset();
        m_isTalk = false;
    }

    /// <summary>
    /// Hides the portrait UI and clears its last speaker, type, images and text, so the next
    /// portrait talk starts empty. It then lets Resources free whatever is no longer referenced.
    /// </summary>
    void HeadPortraitUnloadAsset()
    {
        m_HeadPortraitUI.gameObject.SetActive(false);
        m_HeadPortraitUI.m_LastCharacter = string.Empty;
        m_HeadPortraitUI.m_LastType = 0;
        m_HeadPortraitUI.m_LeftCharacterImage.sprite = null;
        m_HeadPortraitUI.m_rightCharacterImage.sprite = null;
        m_HeadPortraitUI.m_LeftCharacterImage.color = Color.clear;
        m_HeadPortraitUI.m_rightCharacterImage.color = Color.clear;
        m_HeadPortraitUI.m_TalkContent.text = string.Empty;
        Resources.UnloadUnusedAssets();
    }
    #endregion

    /// <summary>
    /// Narrower screens put the bubble's first child closer in. For example, 4:3 (1.33) gives x 0.9
    /// and 16:9 (1.78) gives x 2.25. Each bubble must have a first child with a RectTransform.
    /// </summary>
    void SetBubbleUIAspect()
    {
        float newPosX;
        if (m_BubbleTalkCamera.aspect < 1.7f)
        {
            newPosX = 0.9f;
        }
        else
        {
            newPosX = 2.25f;
        }
        for (int i=0;i< m_BubbleUI.Length;++i)
        {
            var target = m_BubbleUI[i].transform.GetChild(0).GetComponent<RectTransform>();
            var anchoredPosition = target.anchoredPosition;
            anchoredPosition.x = newPosX;
            target.anchoredPosition = anchoredPosition;
        }
    }

}
