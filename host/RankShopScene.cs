// The leaderboard, nickname and account-name pages of a scene, as the host builds them: each stage
// scene holds the rank page (MyRankManager with its podium, rows, chapter tabs and sort buttons)
// and the event asking for a nickname; the menu shows the account name (userAccountNameUI); the
// nickname prompt "Prefab/CanvasNickName" (UserNameUI) and the board's row are assets. The shop
// needs no scene object: the billing manager is in the boot scene, the buy prompts in the menu's
// and the stage's own pages.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static class RankShopScene
    {
        public static void Create(string sceneName)
        {
            if (sceneName == "Menu")
            {
                userAccountNameUI account = Add<userAccountNameUI>("UserAccountName", Obj("CanvasAccountUI").transform);
                account.userAccountName = account.gameObject.AddComponent<Text>();
            }
            else if (StageStaticData.s_StageMap.Values.Any(s => s.Scene == sceneName))
            {
                RankPage();
                NickNameEvent();
            }
        }

        /// <summary>The rank page "CanvasRankUI", its panel "RankUI" closed until opened.</summary>
        static MyRankManager RankPage()
        {
            GameObject root = Obj("CanvasRankUI");
            root.SetActive(false);
            MyRankManager rank = root.AddComponent<MyRankManager>();
            GameObject page = Obj("RankUI", root.transform);
            Transform p = page.transform;
            rank.m_gRankUI = page;
            rank.m_TitleValue = Label("RankTitleValue", p, "Best time");
            rank.m_scoll = Add<ScrollRect>("RankScroll", p);
            rank.m_grid = Add<GridLayoutGroup>("RankGrid", rank.m_scoll.transform);
            rank.m_tGrid = rank.m_grid.gameObject.AddComponent<RectTransform>();
            rank.m_EmptyText = Label("RankEmptyText", p, "No ranking yet");
            rank.m_BestTimeText = Label("RankBestTime", p);
            rank.m_CompleteCountText = Label("RankCompleteCount", p);
            rank.m_RankTOP1 = Row("RankTop1", p, new Color(1f, 0.84f, 0f));
            rank.m_RankTOP2 = Row("RankTop2", p, new Color(0.75f, 0.75f, 0.75f));
            rank.m_RankTOP3 = Row("RankTop3", p, new Color(0.8f, 0.5f, 0.2f));
            rank.m_RankPrefab = Resources.Load<GameObject>("Prefab/RankObject").GetComponent<RankObject>();
            Set(rank, "m_color1", new Color(0.2f, 0.2f, 0.2f));
            Set(rank, "m_color2", new Color(0.3f, 0.3f, 0.3f));
            Set(rank, "m_color_mine", new Color(0.9f, 0.6f, 0.1f));
            for (int i = 1; i <= 6; i++)
            {
                int chapter = i;
                Btn("RankTab" + i, p, () => rank.OnBtnShowChapter(chapter));
            }
            string[] sorts = { "RankSortTime", "RankSortDamage", "RankSortEnergy", "RankSortBossTime" };
            for (int i = 0; i < sorts.Length; i++)
            {
                int type = i;
                Btn(sorts[i], p, () => rank.OnBtnSortType(type));
            }
            Btn("BtnCloseRank", p, rank.OnBtnCloseRankUI);
            page.SetActive(false);
            root.SetActive(true);
            return rank;
        }

        /// <summary>
        /// The stage's event that asks a player without a nickname for one (opens
        /// "Prefab/CanvasNickName"); no zone of its own here: it runs when called (host: event
        /// SetUserNameEvent Trigger).
        /// </summary>
        static void NickNameEvent()
        {
            GameObject go = Obj("SetUserNameEvent");
            go.SetActive(false);
            go.AddComponent<MyGameEventTirgger>().m_MyGameEventParameter = new MyGameEventParameter
            {
                MyGameEventType = MyTriggerEventType.SetUserName,
                ObjectList = new GameObject[0],
                EmitterList = new MonsterEmitter[0]
            };
            go.SetActive(true);
        }

        /// <summary>A board row: background, rank, name and value.</summary>
        static RankObject Row(string name, Transform parent, Color background)
        {
            RankObject row = Add<RankObject>(name, parent);
            row.m_Image = row.gameObject.AddComponent<Image>();
            row.m_TextRank = Label("Rank", row.transform);
            row.m_TextName = Label("Name", row.transform);
            row.m_TextValue = Label("Value", row.transform);
            row.m_DefaultBG = background;
            row.gameObject.SetActive(false);
            return row;
        }

        /// <summary>The board row and the nickname prompt, registered once.</summary>
        public static void RegisterPrefabs()
        {
            GameObject row = Obj("RankObject");
            Resources.RegisterPrefab("Prefab/RankObject", row);
            RankObject r = row.AddComponent<RankObject>();
            r.m_Image = row.AddComponent<Image>();
            r.m_TextRank = Label("Rank", row.transform);
            r.m_TextName = Label("Name", row.transform);
            r.m_TextValue = Label("Value", row.transform);
            row.SetActive(false);

            GameObject canvas = Obj("CanvasNickName");
            Resources.RegisterPrefab("Prefab/CanvasNickName", canvas);
            UserNameUI ui = canvas.AddComponent<UserNameUI>();
            Set(ui, "m_inputName", Add<InputField>("NickNameInput", canvas.transform));
            Label("NickNameTitle", canvas.transform, "Your name on the rank board");
            Btn("BtnSendName", canvas.transform, ui.OnBtnSendMyName);
            Btn("BtnSkipName", canvas.transform, ui.OnBtnSendDefault);
        }
    }
}
