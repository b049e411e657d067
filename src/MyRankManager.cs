/*
 * Shows an online leaderboard for six chapters and uploads the player's results. Opening the panel
 * pauses the game, fetches completion counts for each chapter, and requests the chapter 1 ranking
 * by time. Changing the sort type or the chapter tab sends a new request only when the value
 * actually changes. Each request callback parses the JSON reply into RonRank and RonMyRank values
 * and passes them to OnDisplayRanks, which fills three fixed top slots and instantiates a row for
 * each remaining entry. While the panel is active, Update turns the previous and next page buttons
 * into presses of virtual buttons named Stage1 to Stage6.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// One leaderboard entry; value is the ranked figure. An empty name becomes "Unknown", while a null
/// name stays null.
/// </summary>
public struct RonRank
{
    public int rank;
    public int user_id;
    public string user_name;
    public int value;

    public RonRank(int r, int id, string name, int var)
    {
        rank = r;
        user_id = id;
        user_name = name == "" ? "Unknown" : name;
        value = var;
    }
}

/// <summary>
/// The player's own entry. A min_time of 0 means no recorded time, and OnDisplayRanks then shows
/// localized text instead.
/// </summary>
public struct RonMyRank
{
    public int rank;
    public int user_id;
    public string user_name;
    public int min_time;

    public RonMyRank(int id = -1)
    {
        rank = 0;
        user_id = -1;
        user_name = "Unknown";
        min_time = 0;
    }

    public RonMyRank(int r, int id, string name, int time)
    {
        rank = r;
        user_id = id;
        user_name = name;
        min_time = time;
    }
}

public class MyRankManager : MonoBehaviour
{
    public enum RankType { Time, Damage, UseEnergy, BossTime }

    public GameObject m_gRankUI;
    public Text m_TitleValue;
    public ScrollRect m_scoll;
    public GridLayoutGroup m_grid;
    public RectTransform m_tGrid;
    public Text m_EmptyText;
    public Text m_BestTimeText;
    public Text m_CompleteCountText;

    public RankObject m_RankTOP1;
    public RankObject m_RankTOP2;
    public RankObject m_RankTOP3;

    public RankObject m_RankPrefab;

    [SerializeField]
    Color m_color1;
    [SerializeField]
    Color m_color2;
    [SerializeField]
    Color m_color_mine;

    /// <summary>
    /// Current chapter tab, from 1 to 6 as used by Update and the statistics keys; reset to 1 each
    /// time the panel opens.
    /// </summary>
    private int m_ChapterTab = 1;
    private RankType m_SortType;
    
    /// <summary>
    /// Completion counts keyed by chapter number 1 to 6, refreshed from each statistics reply.
    /// Chapters missing from a reply keep their previous count.
    /// </summary>
    Dictionary<int, int> m_ChapterStatistics = new Dictionary<int, int>();

    void Start()
    {
        MyGameEventManager.s_MyGameEventManager.m_MyRankManager = this;
    }

    void Update()
    {
        // Page buttons are handled only while the panel is shown.
        if (m_gRankUI.activeInHierarchy == false)
        {
            return;
        }

        string CurType = "Stage";
        // PageIndex is a local copy: this method never writes m_ChapterTab and only forwards a
        // press or release to the neighbouring Stage button. Example: on tab 1, PrevPage clamps to
        // 1 and presses Stage1; on tab 6, NextPage clamps to 6 and presses Stage6.
        int PageIndex = m_ChapterTab;

        if (UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetButtonDown(MyGameEventManager.GameButton.PrevPage.ToString()))
        {
            PageIndex = PageIndex - 1;
            if (PageIndex < 1)
                PageIndex = 1;

            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetButtonDown(CurType + PageIndex);
        }
        else if (UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetButtonUp(MyGameEventManager.GameButton.PrevPage.ToString()))
        {
            PageIndex = PageIndex - 1;
            if (PageIndex < 1)
                PageIndex = 1;

            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetButtonUp(CurType + PageIndex);
        }

        // Checked separately from PrevPage, so both can forward in the same frame.
        if (UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetButtonDown(MyGameEventManager.GameButton.NextPage.ToString()))
        {
            PageIndex = PageIndex + 1;
            if (PageIndex > 6)
                PageIndex = 6;

            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetButtonDown(CurType + PageIndex);
        }
        else if (UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetButtonUp(MyGameEventManager.GameButton.NextPage.ToString()))
        {
            PageIndex = PageIndex + 1;
            if (PageIndex > 6)
                PageIndex = 6;

            UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetButtonUp(CurType + PageIndex);
        }
    }

    public void OnBtnOpenRankUI()
    {
        // Statistics are requested first. Their callback updates the count text when it arrives,
        // and OnDisplayRanks reads the same dictionary, so whichever reply lands last decides the
        // text.
        OnGetChapterStatistics();

        // The game stays paused while the panel is open; OnBtnCloseRankUI resumes it.
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnPauseGame();

        m_gRankUI.SetActive(true);
        m_ChapterTab = 1;
        m_SortType = RankType.Time;
        OnGetRank(m_ChapterTab, m_SortType);
    }

    public void OnBtnCloseRankUI()
    {
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnResumeGame();

        m_gRankUI.SetActive(false);

        UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.SetButtonUp("Stage" + m_ChapterTab);
    }

    public void OnBtnSortType(int type)
    {
        // Takes the int form used by UI events; values outside 0 to 3 (Time through BossTime) are
        // ignored.
        if (type >= (int)RankType.Time && type <= (int)RankType.BossTime)
            OnBtnSortType((RankType)type);
    }

    public void OnBtnSortType(RankType type)
    {
        // Choosing the same sort type again sends no request.
        if (type == m_SortType)
            return;

        m_SortType = type;
        OnGetRank(m_ChapterTab, m_SortType);
    }

    public void OnBtnShowChapter(int chapter)
    {
        if (chapter == m_ChapterTab)
            return;

        m_ChapterTab = chapter;
        OnGetRank(m_ChapterTab, m_SortType);
    }

    void OnGetChapterStatistics()
    {
        string str_api = "get_chapter_statistics";
        MyAPIManager.s_MyAPIManager.Call(true, str_api, (obj) => 
        {
            if (obj.HasField("error"))
            {
                string err = obj.GetField("error").str;
                MyGameTools.ShowLog("API Error: " + err);
                return;
            }

            // Reads the fields chapter_1_statistics through chapter_6_statistics, truncating each
            // numeric value to int.
            for (int i = 1; i <= 6; i++)
            {
                string statistics = "chapter_" + i + "_statistics";

                if (obj.HasField(statistics))
                {
                    if (m_ChapterStatistics.ContainsKey(i))
                        m_ChapterStatistics[i] = (int)obj.GetField(statistics).n;
                    else
                        m_ChapterStatistics.Add(i, (int)obj.GetField(statistics).n);
                }
            }

            if (m_ChapterStatistics.ContainsKey(m_ChapterTab))
                m_CompleteCountText.text = m_ChapterStatistics[m_ChapterTab].ToString("###,###,##0");
        });
    }

    /// <summary>
    /// The sort type picks the endpoint, but the reply is parsed with the same min_time field names
    /// for every type. The chapter is sent as an extra call argument.
    /// </summary>
    public void OnGetRank(int chapter, RankType type)
    {
        string str_api = "get_min_time_rank";
        if (type == RankType.Time)
            str_api = "get_min_time_rank";
        else if (type == RankType.Damage)
            str_api = "get_max_hurt_rank";
        else if (type == RankType.UseEnergy)
            str_api = "get_use_energy_rank";
        else if (type == RankType.BossTime)
            str_api = "get_min_time_boss_rank";
        else return;

        MyAPIManager.s_MyAPIManager.Call(true, str_api, (obj) => 
        {
            if (obj.HasField("error"))
            {
                string err = obj.GetField("error").str;
                MyGameTools.ShowLog("API Error: " + err);
                return;
            }

            // When the reply has no user info, min_time stays 0, and OnDisplayRanks shows
            // localized text instead of a best time.
            RonMyRank myRank = new RonMyRank();
            if (obj.HasField("user_min_time_info"))
            {
                JSONObject user_info = obj.GetField("user_min_time_info");
                // Every number arrives as a string and goes through int.Parse, which throws on
                // non-numeric text.
                myRank = new RonMyRank(
                    int.Parse(user_info.GetField("Rank").str),
                    int.Parse(user_info.GetField("user_id").str),
                    user_info.GetField("user_name").str,
                    int.Parse(user_info.GetField("min_time_" + chapter).str));
            }

            List<RonRank> rank_list = new List<RonRank>();
            List<RonRank> top3_list = new List<RonRank>();

            rank_list.Clear();
            top3_list.Clear();

            // The top three come from their own list. Entries ranked 3 or better in the top-20 and
            // user-range lists are added to it as well, and OnDisplayRanks uses only its first
            // three elements, in list order.
            if (obj.HasField("min_time_rank_top3"))
            {
                foreach (var item in obj.GetField("min_time_rank_top3").list)
                {
                    top3_list.Add(new RonRank(
                        int.Parse(item.GetField("Rank").str),
                        int.Parse(item.GetField("user_id").str),
                        item.GetField("user_name").str,
                        int.Parse(item.GetField("min_time_" + chapter).str)));
                }
            }

            if (obj.HasField("min_time_rank_top20"))
            {
                foreach (var item in obj.GetField("min_time_rank_top20").list)
                {
                    RonRank r = new RonRank(
                        int.Parse(item.GetField("Rank").str),
                        int.Parse(item.GetField("user_id").str),
                        item.GetField("user_name").str,
                        int.Parse(item.GetField("min_time_" + chapter).str));

                    if (r.rank <= 3)
                        top3_list.Add(r);
                    else
                        rank_list.Add(r);
                }
            }


            // Entries around the player's own rank, split by rank in the same way.
            if (obj.HasField("min_time_rank_user_range"))
            {
                foreach (var item in obj.GetField("min_time_rank_user_range").list)
                {
                    RonRank r = new RonRank(
                        int.Parse(item.GetField("Rank").str),
                        int.Parse(item.GetField("user_id").str),
                        item.GetField("user_name").str,
                        int.Parse(item.GetField("min_time_" + chapter).str));

                    if (r.rank <= 3)
                        top3_list.Add(r);
                    else
                        rank_list.Add(r);
                }
            }

            OnDisplayRanks(chapter, type, rank_list.ToArray(), top3_list.ToArray(), myRank);
            MyGameTools.ShowLog("API Success: 取得排行-" + type.ToString());
        }, chapter);
    }

    public void OnSetRank(GameManagerControl.GameLog gameRecord)
    {
        // Nothing is uploaded while the player is offline.
        if (PlayerSaveData.s_PlayerData.IsLinkInternet == false)
            return;

        // Stage ID is turned into a chapter number before upload; chapter, total time, boss time,
        // highest damage and energy used are sent.
        int chapter = StageStaticData.s_StageMap[gameRecord.ChapterID].Chapter;
        float totalTime = gameRecord.TotalTime;
        int highestDamage = gameRecord.HighestDamage;
        int useEnergy = gameRecord.UseEnergy;
        int bossTime = gameRecord.BossTime;

        MyAPIManager.s_MyAPIManager.Call(false, "update_rank_data", (obj) =>
        {
            if (obj.HasField("error"))
            {
                string err = obj.GetField("error").str;
                MyGameTools.ShowLog("API Error: " + err);
                return;
            }

            // Success is logged only when the reply is a true boolean.
            if (obj.b)
            {
                MyGameTools.ShowLog("API Success: 上傳紀錄");
            }
        }, chapter, totalTime, bossTime, highestDamage, useEnergy);
    }

    public void OnDisplayRanks(int chapter, RankType type, RonRank[] ranks, RonRank[] top3, RonMyRank myRankInfo)
    {
        // Clears the rows from the previous request and hides the top slots, so a slot with no
        // entry stays hidden.
        MyGameTools.RemoveAllChildObject(m_tGrid);

        m_RankTOP1.gameObject.SetActive(false);
        m_RankTOP2.gameObject.SetActive(false);
        m_RankTOP3.gameObject.SetActive(false);

        // Top slots always format their value as minutes and seconds, whatever the sort type. The
        // player's own entry gets m_color_mine instead of the slot's default background.
        if (top3.Length > 0)
        {
            m_RankTOP1.SetContent(top3[0], ValueToTime(top3[0].value), GetColor(top3[0], m_RankTOP1.m_DefaultBG));
        }
        
        if (top3.Length > 1)
        {
            m_RankTOP2.SetContent(top3[1], ValueToTime(top3[1].value), GetColor(top3[1], m_RankTOP2.m_DefaultBG));
        }

        if (top3.Length > 2)
        {
            m_RankTOP3.SetContent(top3[2], ValueToTime(top3[2].value), GetColor(top3[2], m_RankTOP3.m_DefaultBG));
        }

        foreach (var rank in ranks)
        {
            RankObject rankObj = Instantiate(m_RankPrefab);

            rankObj.gameObject.SetActive(true);

            // Assigning parent this way keeps the world transform, so local scale is set back to
            // one afterwards.
            rankObj.transform.parent = m_tGrid;

            rankObj.transform.localScale = Vector3.one;

            rankObj.m_TextRank.text = rank.rank.ToString();

            rankObj.m_TextName.text = rank.user_name;

            rankObj.m_Image.color = GetColor(rank);

            // Time and BossTime values go through ValueToTime; other types show the raw number.
            if (type == RankType.Time)
            {
                rankObj.m_TextValue.text = ValueToTime(rank.value);
            }
            else if (type == RankType.BossTime)
            {
                rankObj.m_TextValue.text = ValueToTime(rank.value);
            }
            else
            {
                rankObj.m_TextValue.text = rank.value.ToString();
            }
            
        }

        // Scrolls back to the top for each new list.
        m_scoll.verticalNormalizedPosition = 1.0f;

        // The empty message appears only when both lists are empty.
        m_EmptyText.gameObject.SetActive((top3.Length + ranks.Length) == 0);
    
        if (m_ChapterStatistics.ContainsKey(m_ChapterTab))
        {
            m_CompleteCountText.text = m_ChapterStatistics[m_ChapterTab].ToString("###,###,##0");
        }
        else
        {
            m_CompleteCountText.text = "???";
        }
        
        // A min_time of 0 means no record, so localized text is shown instead.
        if (myRankInfo.min_time != 0)
            m_BestTimeText.text = ValueToTime(myRankInfo.min_time);
        else
            m_BestTimeText.text = MyLocalization.Get(77550);
    }

    /// <summary>
    /// Top-slot variant: the player's own entry gets m_color_mine, and any other entry keeps the
    /// given colour.
    /// </summary>
    Color GetColor(RonRank r, Color origin)
    {
        if (r.user_id == PlayerSaveData.s_PlayerData.UserID)
        {
            return m_color_mine;
        }
        
        return origin;
    }

    /// <summary>
    /// Row variant: the player's own entry takes priority, then rows alternate stripes, e.g. rank 4
    /// gets m_color1 and rank 5 gets m_color2.
    /// </summary>
    Color GetColor (RonRank r)
    {
        if (r.user_id == PlayerSaveData.s_PlayerData.UserID)
        {
            return m_color_mine;
        }

        return (r.rank % 2 != 0) ? m_color2 : m_color1;
    }

    /// <summary>
    /// Treats t as seconds: 125 gives 2 and 5, shown as "02:05". Minutes are not capped, so 3725
    /// gives "62:05".
    /// </summary>
    string ValueToTime(int t)
    {
        int min = t / 60;
        int sec = t - (min * 60);
        return string.Format("{0}:{1}", min.ToString("00"), sec.ToString("00"));
    }

    /// <summary>
    /// Sends the new display name; success is logged only when the reply is a true boolean.
    /// </summary>
    public void OnSetRankName(string strName)
    {
        MyAPIManager.s_MyAPIManager.Call(true, "update_rank_user_name", (obj) =>
        {
            if (obj.HasField("error"))
            {
                string err = obj.GetField("error").str;
                MyGameTools.ShowLog("API Error: " + err);
                return;
            }

            if (obj.b)
            {
                MyGameTools.ShowLog("API Success: 更改暱稱");
            }
        }, strName);
    }
}
