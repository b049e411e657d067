/*
 * A process-wide hub. Scene managers register themselves through SetManager, and other code
 * reaches them through its public fields or sends events through the Notify methods. Each
 * SetManager overload keeps the manager it holds and ignores new ones while the stored reference
 * is still non-null. Registering the task manager also subscribes its handlers to the listener
 * lists that NotifyGameEvent walks. PushFB shares a post through FBSociety and reports the outcome
 * to a callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MyGameEventManager
{
    public static MyGameEventManager s_MyGameEventManager = new MyGameEventManager();
    #region 管線宣告---------------------------------------------------
    public MyTaskManagerControl m_MyTaskManagerControl;
    public MyGameItemManager m_MyGameItemManager;
    public GameManagerControl m_GameManagerControl;
    public MyRankManager m_MyRankManager;
    public MyFungusManager m_MyFungusManager;
    public SceneManagerControl m_SceneManagerControl;
    public MyCharacterShowcaseManager m_MyCharacterShowcaseManager;
    public UIManager m_UIManager;
    public GameObject m_Reporter;
    public MyInputSetup m_MyInputManager;
    #endregion---------------------------------------------------------
    #region 遊戲事件訊號宣告-------------------------------------------
    List<Action<EnemyControl>> EnemyDeadListener = new List<Action<EnemyControl>>();
    List<Action<MyGameItem>> GameItemAddListener = new List<Action<MyGameItem>>();
    List<Action<int>> UseGameItemListener = new List<Action<int>>();
    #endregion----------------------------------------------------------
    #region 遊戲主要控制----------------------------------------------

    FBSociety m_FB;
    /// <summary>
    /// The constructor is private, so the static field's initializer is the only place an instance
    /// is made.
    /// </summary>
    MyGameEventManager()
    {
        s_MyGameEventManager = this;
    }
    #region 管線設定
    public void SetManager(MyTaskManagerControl manager)
    {
        if (m_MyTaskManagerControl != null)
        {
            return;
        }
        m_MyTaskManagerControl = manager;

        //設定事件發送到遊戲管理器
        EnemyDeadListener.Add(m_MyTaskManagerControl.TaskEnemyDead);
        GameItemAddListener.Add(m_MyTaskManagerControl.TaskItemCollect);
        UseGameItemListener.Add(m_MyTaskManagerControl.TaskInteractive);
    }

    public void SetManager(MyGameItemManager manager)
    {
        if (m_MyGameItemManager != null)
        {
            return;
        }
        m_MyGameItemManager = manager;
    }

    public void SetManager(MyFungusManager manager)
    {
        if (m_MyFungusManager != null)
        {
            return;
        }
        m_MyFungusManager = manager;
    }

    public void SetManager(GameManagerControl manager)
    {
        if (m_GameManagerControl != null)
        {
            return;
        }
        m_GameManagerControl = manager;
    }

    public void SetManager(SceneManagerControl manager)
    {
        if (m_SceneManagerControl != null)
        {
            return;
        }
        m_SceneManagerControl = manager;
    }

    public void SetManager(MyCharacterShowcaseManager manager)
    {
        if (m_MyCharacterShowcaseManager != null)
        {
            return;
        }
        m_MyCharacterShowcaseManager = manager;
    }

    public void SetManager(UIManager manager)
    {
        if (m_UIManager != null)
        {
            return;
        }
        m_UIManager = manager;
    }
    #endregion

    #endregion

    #region 發送遊戲事件訊號--------------------
    /// <summary>
    /// 發送遊戲事件
    /// </summary>
    /// <param name="eventtype"></param>
    /// <param name="eventObject"></param>
    public void NotifyGameEvent(MyGameEventType eventtype, GameObject eventObject)
    {
        // The overload is picked by the argument's compile-time type. A GameObject argument lands
        // here, where only EnemyDead is handled.
        switch (eventtype)
        {
            case MyGameEventType.EnemyDead:
                {
                    for (var i = 0; i < EnemyDeadListener.Count; ++i)
                    {
                        // GetComponent yields null when the object has no EnemyControl, and
                        // listeners then receive null.
                        EnemyDeadListener[i](eventObject.GetComponent<EnemyControl>());
                    }
                }

                break;
            default:
                if (isdebuglog)
                {
                    Debug.LogError("遊戲事件類別錯誤");
                }
                break;
        }

    }
    /// <summary>
    /// 發送遊戲事件
    /// </summary>
    /// <param name="eventtype"></param>
    /// <param name="eventData"></param>
    public void NotifyGameEvent(MyGameEventType eventtype, object eventData)
    {
        // Any non-GameObject argument lands here. The EnemyDead type reaches the default branch
        // and only logs.
        switch (eventtype)
        {
            case MyGameEventType.GameItemAdd:
                {
                    for (var i = 0; i < GameItemAddListener.Count; ++i)
                    {
                        // An argument that is not a MyGameItem reaches the listeners as null.
                        GameItemAddListener[i](eventData as MyGameItem);
                    }
                }
                break;
            case MyGameEventType.UseGameItem:
                {
                    for (var i = 0; i < UseGameItemListener.Count; ++i)
                    {
                        // A null eventData, or one that is not a MyGameItem, throws here.
                        UseGameItemListener[i]((eventData as MyGameItem).itemID);
                    }
                }
                break;
            default:
                if (isdebuglog)
                {
                    Debug.LogError("遊戲事件類別錯誤");
                }
                break;
        }
    }

    public void NotifyTriggerEvent(MyTriggerEventType eventtype)
    {
        // Sends the enum's integer value to the same handler that item use feeds. The int overload
        // below goes to TaskEventTrigger instead. Both need a registered task manager.
        m_MyTaskManagerControl.TaskInteractive((int)eventtype);
    }

    public void NotifyTriggerEvent(int eventID)
    {
        m_MyTaskManagerControl.TaskEventTrigger(eventID);
    }

    public enum EventType
    {
        BOSS_ANIM_NOTIFY,
    }

    public enum GameButton
    {
        PrevPage, NextPage
    }

    /// <summary>
    /// No quest or listener waits on these events yet, so they are only logged.
    /// </summary>
    public void NotifyTriggerEvent(EventType eventtype)
    {
        MyGameTools.ShowLog("NotifyTriggerEvent: " + eventtype);
    }

    #endregion

    public void PushFB(string desc, Action<bool> callback)
    {
        // The FBSociety component is fetched from the API manager on the first call and reused
        // afterwards.
        if(m_FB == null)
        {
           m_FB = MyAPIManager.s_MyAPIManager.GetComponent<FBSociety>();
        }

        m_FB.FBFeedShare("Rise of Nation", desc, MyAPIManager.s_MyAPIManager.DownloadURL + "fb_share_image/ad-test.png", (Facebook.Unity.IShareResult result) =>
        {
            // Error is checked before Cancelled, and either one reports false. Only a result with
            // neither reports true.
            if (result.Error != null)
            {
                MyGameTools.ShowLog("分享失敗");
                callback(false);
                return;
            }

            if (result.Cancelled)
            {
                MyGameTools.ShowLog("取消分享");
                callback(false);
                return;
            }
            MyGameTools.ShowLog("成功分享");
            callback(true);
        });
    }

    /// <summary>
    /// Controls whether event types with no handler in NotifyGameEvent are logged as errors.
    /// </summary>
    public bool isdebuglog = true;

}
