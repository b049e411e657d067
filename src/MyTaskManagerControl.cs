/*
 * Tracks quest progress for a stage. Gameplay hooks feed enemy kills, item pickups, interactions,
 * searches and triggers into TaskUpdate, which advances only the first unfinished task and calls
 * CompleteTask once every requirement reaches its goal. CompleteTask moves the ID to the finished
 * list, fires the task's game event and checks boss triggers. If other tasks remain, it records
 * the quest and pays the reward; otherwise it ends the stage, optionally after a completion talk
 * run as a coroutine. Task and Require hold per-task progress parsed from the static task table's
 * strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 任务控制器
/// </summary>
public class MyTaskManagerControl : MonoBehaviour 
{
    /// <summary>任务状态改变回调</summary>
    public Action DataChangeCallback;
    /// <summary>接到一种新任务的回调</summary>
    public Action<int> ReceiveTaskCallback;
    /// <summary>完成一个任务的回调</summary>
    public Action CompleteTaskCallback;
    
    /// <summary>未完成的任务列表</summary>
    [SerializeField]
    private List<Task> m_UnfinishedTasks = new List<Task>();
    /// <summary>已完成的任务ID</summary>
    private List<int> m_FinishedTasks = new List<int>();

    #region 访问器
    /// <summary>
    /// Returns the live list, so edits by callers change the controller's state without firing any
    /// callback.
    /// </summary>
    public List<Task> UnfinishedTasks { get { return m_UnfinishedTasks; } }
    public List<int> FinishedTasks { get { return m_FinishedTasks; } }
    #endregion

    void Start()
    {
        // Registers with the shared event manager so other systems can reach this controller
        // through it.
        MyGameEventManager.s_MyGameEventManager.SetManager(this);
    }

    #region 任务状态方法
    /// <summary>
    /// 接受任务
    /// </summary>
    /// <param name="task_id">任务ID</param>
    public void ReceiveTask(int task_id)
    {
        // A duplicate ID is rejected with an error log, and no callbacks fire.
        for (int i = 0; i < m_UnfinishedTasks.Count; i++)
        {
            if (m_UnfinishedTasks[i].TaskID == task_id)
            {
                Debug.LogError("接任務:任務列表中已有此任務");
                return;
            }
        }
        m_UnfinishedTasks.Add(new Task(task_id));
        if (DataChangeCallback != null) DataChangeCallback();
        if (ReceiveTaskCallback != null) ReceiveTaskCallback(task_id);

    }
    /// <summary>
    /// 完成任务
    /// </summary>
    public void CompleteTask(int task_id, bool isQuickPass = false)
    {
        // Unknown IDs are rejected before any list changes, because every later step indexes the
        // table by this ID.
        if (!TaskStaticDate.s_TaskMap.ContainsKey(task_id))
        {
            Debug.LogError("在靜態表中沒有這個任務");
            return;
        }

        //去除已完成的任务
        for (int i = 0; i < m_UnfinishedTasks.Count; i++)
        {
            // Removes only the first matching entry; completing a task that is not in the list
            // still goes on to the steps below.
            if (m_UnfinishedTasks[i].TaskID == task_id)
            {
                m_UnfinishedTasks.RemoveAt(i);
                break;
            }
        }
        //是否已完成
        if (!m_FinishedTasks.Contains(task_id))
        {
            // Each ID is recorded once, even if CompleteTask runs again for it.
            m_FinishedTasks.Add(task_id);
            Debug.Log("任務完成 ID: " + task_id);
        }
        
        //執行任務事件
        OnTaskEvent(TaskStaticDate.s_TaskMap[task_id].Event);
        //判別BOSS觸發
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnCheckBossTrigger(BossTrigger.Quest, task_id);
        //若還有其他連鎖任務，則登記
        if (m_UnfinishedTasks.Count != 0)
        {
            // The count is taken after the removal, so this branch means other tasks are still
            // pending. For example, with tasks [10, 11], completing 10 leaves one task and takes
            // this branch.
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnSetQuestRecord();
            GetAward(task_id, isQuickPass);
        }
        //無連鎖任務
        else
        {
            //有否過關劇情
            MyStageParameter stageParameter = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.m_StageSetting;
            if (DramaStaticData.s_DramaMap.ContainsKey(stageParameter.m_GameCompleteTalkID))
            {
                // Here the award is paid at the end of the coroutine, after the talk, instead of
                // right away.
                StartCoroutine(GameCompleteTalk(stageParameter, task_id, isQuickPass));
            }
            else
            {
                MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnGameComplete();
                GetAward(task_id, isQuickPass);
            }
            
            
        }
        //開啟下個區域阻擋
        MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OpenSection(TaskStaticDate.s_TaskMap[task_id].Visiblewall);

        // This unlock and the callbacks below run immediately in both branches, before any
        // completion talk coroutine has finished.
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.OnChangeCharacterLock(false);

        //通知
        if (DataChangeCallback != null) DataChangeCallback();
        if (CompleteTaskCallback != null) CompleteTaskCallback();
    }

    //過關劇情
    public IEnumerator GameCompleteTalk(MyStageParameter stageParameter, int task_id, bool isQuickPass)
    {
        
        // The game is paused and the main UI hidden for the talk; both are restored below before
        // OnGameComplete runs.
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnPauseGame();
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnSetActive(false, true);

        // When a boss talk event is set, the drama animator is used instead of a dialogue from the
        // drama table.
        bool isAnimatorExist = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.m_BossTalkEvent != null;
        if (isAnimatorExist)
        {
            yield return new WaitForSeconds(3);
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.OnDramaAnimatorStart();
            // One frame passes before isInDrama is polled; the loop then waits frame by frame
            // until it clears.
            yield return null;
            while (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.isInDrama)
            {
                yield return null;
            }
        }
        else
        {
            // Bubble talks open as bubbles, and Book and HeadPortrait types both open as
            // HeadPortrait. Any other type opens nothing, so the wait below ends as soon as IsTalk
            // reads false.
            if (DramaStaticData.s_DramaMap[stageParameter.m_GameCompleteTalkID].Type == (int)TalkType.Bubble)
            {
                MyGameEventManager.s_MyGameEventManager.m_MyFungusManager.OpenTalk(TalkType.Bubble, stageParameter.m_GameCompleteTalkID);
            }
            else if (DramaStaticData.s_DramaMap[stageParameter.m_GameCompleteTalkID].Type == (int)TalkType.Book || DramaStaticData.s_DramaMap[stageParameter.m_GameCompleteTalkID].Type == (int)TalkType.HeadPortrait)
            {
                MyGameEventManager.s_MyGameEventManager.m_MyFungusManager.OpenTalk(TalkType.HeadPortrait, stageParameter.m_GameCompleteTalkID);
            }
            yield return null;
            while (MyGameEventManager.s_MyGameEventManager.m_MyFungusManager.IsTalk)
            {
                yield return null;
            }
        }
        yield return null;

        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnResumeGame();
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnSetActive(true, true);

        // Stage completion and the award come only after the talk has ended and the game has
        // resumed.
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnGameComplete();
        GetAward(task_id, isQuickPass);
    }

    /// <summary>
    /// 任务-敌人死亡
    /// </summary>
    public void TaskEnemyDead(EnemyControl enemy)
    {
        // Enemy kills count as quest type 1, advancing by one per kill.
        TaskUpdate(enemy.EnemyStatus.enemy_id, 1);
        //判別BOSS觸發
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnCheckBossTrigger(BossTrigger.Monster, enemy.EnemyStatus.enemy_id);
    }
    /// <summary>
    /// 任务-获得物品
    /// </summary>
    public void TaskItemCollect(MyGameItem item)
    {
        // Pickups are quest type 2 and add the picked-up quantity, so collecting 3 of an item
        // advances a goal by 3.
        TaskUpdate(item.itemID,2, item.itemNumber);
        //判別BOSS觸發
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnCheckBossTrigger(BossTrigger.Item, item.itemID);
    }
    /// <summary>
    /// 任务-互动
    /// </summary>
    public void TaskInteractive(int id)
    {
        // Interactions, searches and event triggers are quest types 3, 4 and 5, and each advances
        // by one.
        TaskUpdate(id, 3);
    }
    /// <summary>
    /// 任务-搜索
    /// </summary>
    public void TaskSearch(int id)
    {
        TaskUpdate(id, 4);
    }
    /// <summary>
    /// 任务-触发事件
    /// </summary>
    public void TaskEventTrigger(int id)
    {
        TaskUpdate(id, 5);
    }

    /// <summary>
    /// 任务更新
    /// </summary>
    public void TaskUpdate(int id, int type,int num= 1)
    {
        bool isFind = false;
        if (m_UnfinishedTasks.Count < 1)
            return;
        for (int i = 0; i < m_UnfinishedTasks[0].Require.Count; i++)
        {
            // A requirement matches when its ID equals the event ID, the active task's quest type
            // in the static table equals the event type, and its goal is not yet reached.
            if (m_UnfinishedTasks[0].Require[i].ID == id && TaskStaticDate.s_TaskMap[m_UnfinishedTasks[0].TaskID].Questtype == type && m_UnfinishedTasks[0].Require[i].Progress < m_UnfinishedTasks[0].Require[i].GoalProgress)
            {
                // Progress can overshoot the goal: with goal 3, progress 2 and num 5, progress
                // becomes 7.
                m_UnfinishedTasks[0].Require[i].Progress+= num;
                MyGameTools.ShowLog("任務更新");

                //此項任務二轉確定
                if (m_UnfinishedTasks[0].Require[i].Progress >= m_UnfinishedTasks[0].Require[i].GoalProgress)
                {
                    // TaskProgress counts requirements that have reached their goal. Each
                    // requirement adds one only once, because the goal check above stops any
                    // further matches on it.
                    m_UnfinishedTasks[0].TaskProgress++;
                }
                isFind = true;
                // Only the first matching requirement is advanced per event.
                break;
            }
        }
        if (isFind)
        {
            //判斷是否達成任務
            if (m_UnfinishedTasks[0].TaskProgress >= m_UnfinishedTasks[0].Require.Count)
            {
                // CompleteTask removes this task, so the next task becomes index 0;
                // DataChangeCallback then fires again after CompleteTask's own call.
                CompleteTask(m_UnfinishedTasks[0].TaskID);
            }
            if (DataChangeCallback != null) DataChangeCallback();
        }
    }

    /// <summary>任务回滚</summary>
    public void OnResetTask(List<int> taskIDs)
    {
        // Rebuilds state from scratch: both lists are emptied and each ID is received in order, so
        // the finished list stays empty and all progress restarts at zero.
        m_UnfinishedTasks.Clear();
        m_FinishedTasks.Clear();
        for (int i = 0; i < taskIDs.Count; i++)
        {
            MyGameTools.ShowLog("加入任務ID: "+taskIDs[i]);
            // ReceiveTask logs and skips any duplicate in taskIDs; callbacks fire once per
            // accepted ID.
            ReceiveTask(taskIDs[i]);
        }
    }
    #endregion

    //關卡結束後執行的任務事件
    private void OnTaskEvent(int eventType)
    {
        // Event types 1 to 4 map to game events 1006 to 1009, and any other value passes through
        // unchanged. For example, 2 gives 1007, and 1010 gives 1010.
        if (eventType == 1)
        {
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnGameEvent(1006);
        }
        else if (eventType == 2)
        {
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnGameEvent(1007);
        }
        else if (eventType == 3)
        {
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnGameEvent(1008);
        }
        else if (eventType == 4)
        {
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnGameEvent(1009);
        }
        else
        {
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnGameEvent(eventType);
        }
    }
    //獲取獎勵
    private void GetAward(int task_id, bool isQuickPass)
    {
        // An award string of "0" means no award. Otherwise '#' separates entries of the form
        // id:count; for example, 5:2#7:1 grants two of item 5 and one of item 7.
        string[] award = TaskStaticDate.s_TaskMap[task_id].Award != "0" ? TaskStaticDate.s_TaskMap[task_id].Award.Split('#') : new string[0];
        foreach (var awardItem in award)
        {
            string[] pair = awardItem.Split(':');
            // int.Parse throws on a non-numeric part, and an entry without ':' fails at pair[1].
            int id = int.Parse(pair[0]);
            int count = int.Parse(pair[1]);
            int itemType = GameItemStaticDate.s_GameItemMap[id].ItemType;
            bool isUse = GameItemStaticDate.s_GameItemMap[id].IsUseWhenGet;
            //如果是快速通關，則僅獲得卷軸與鑰匙
            if (isQuickPass)
            {
                // On a quick pass, items of other types are dropped.
                if (itemType == 3 || itemType == 4)
                {
                    MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem(id, count, isUse);
                }
            }
            else
            {
                MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem(id, count, isUse);
            }
        }
    }
}

/// <summary>
/// Runtime progress of one received task: its requirements and how many of them have reached their
/// goal.
/// </summary>
[Serializable]
public class Task
{
    public int TaskID;
    public int TaskProgress;
    public List<Require> Require = new List<Require>();

    public Task(int id)
    {
        TaskID = id;
        TaskProgress = 0;
        // "0" means no requirements. Otherwise the string holds '#'-separated id:goal pairs, each
        // starting at progress 0; for example, 101:3 needs three counts of target 101.
        string[] required = TaskStaticDate.s_TaskMap[id].Require != "0" ? TaskStaticDate.s_TaskMap[TaskID].Require.Split('#') : new string[0];
        foreach (var require in required)
        {
            string[] pair = require.Split(':');
            Require.Add(new Require(int.Parse(pair[0]), 0, int.Parse(pair[1])));
        }
    }
}
/// <summary>
/// One requirement of a task: the target ID an event must carry, the current count and the count
/// needed.
/// </summary>
[Serializable]
public class Require
{
    public int ID;
    public int Progress;
    public int GoalProgress;
    public Require(int id, int progress, int goal)
    {
        ID = id;
        Progress = progress;
        GoalProgress = goal;
    }
}
