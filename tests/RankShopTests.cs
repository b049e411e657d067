// Leaderboard and nickname, shop, Facebook link and share.
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using Facebook.Unity;
using Soomla.Store;

namespace Game.Tests
{
    public class RankShopTests
    {
        /// <summary>
        /// One HttpClient is shared by the whole class, and each request is completed synchronously
        /// through .Result.
        /// </summary>
        static readonly HttpClient s_Http = new HttpClient();

        /// <summary>Another device's call to the stand-in server (user id and key first, as the game sends them).</summary>
        static JsonNode Post(string method, params string[] parameters)
        {
            // Every parameter goes out as a JSON string, so numbers such as times or chapter
            // values must already be formatted by the caller.
            JsonArray list = new JsonArray();
            foreach (string p in parameters)
            {
                list.Add(p);
            }
            // The body names the service and method and carries the parameters array. The reply
            // body is parsed and returned whole, so each caller indexes it by the fields that
            // method answers with.
            JsonObject body = new JsonObject { ["serviceName"] = "roninterface", ["methodName"] = method, ["parameters"] = list };
            HttpResponseMessage reply = s_Http.PostAsync(World.Server.Url, new StringContent(body.ToJsonString(), Encoding.UTF8, "text/json")).Result;
            return JsonNode.Parse(reply.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Another player registered on another device; returns its user id and key.</summary>
        static string[] OtherPlayer()
        {
            // The id and auth key read from user_info are the two values every later Post for this
            // player must pass first.
            JsonNode info = Post("register", "1", "other.device")["user_info"];
            return new[] { info["user_id"].GetValue<string>(), info["user_authkey"].GetValue<string>() };
        }

        static string Text(string name)
        {
            // GameObject.Find returns null for a missing object, so the GetComponent call then
            // throws and fails the test at that point.
            return GameObject.Find(name).GetComponent<Text>().text;
        }

        /// <summary>A new guest in stage 120001, started.</summary>
        static GameManagerControl ToStage()
        {
            World.ToMenu(120001);
            World.Click("BtnChapter1");
            World.Wait(0.6f);
            World.Click("BtnLoadStage");
            // Polls in 0.1 s steps, up to 400 times, until the load sets InGame. If it never does,
            // the scene check below fails.
            for (int i = 0; i < 400 && !PlayerSaveData.s_PlayerData.InGame; i++)
            {
                World.Wait(0.1f);
            }
            Assert.Equal("scene01", SceneManager.GetActiveScene().name);
            // Callers rely on the stage being started and not paused after the start button and
            // one second.
            World.Click("BtnClickToStart");
            World.Wait(1);
            GameManagerControl gm = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl;
            Assert.True(gm.IsGameStart);
            Assert.False(gm.IsGamePause);
            return gm;
        }

        static void EnterName(string name)
        {
            // The name is typed straight into the input field and sent. The 0.3 s wait gives the
            // server round trip time to bring up its message.
            GameObject.Find("NickNameInput").GetComponent<InputField>().text = name;
            World.Click("BtnSendName");
            World.Wait(0.3f);
        }

        static object VerifyArgs()
        {
            // Reads LastValues through Host.Build.Get. The shop test casts it to object[] and
            // indexes it.
            return Host.Build.Get(MyAPIManager.s_MyAPIManager, "LastValues");
        }

        // ---- the leaderboard and nickname ------------------------------------------------

        [Fact]
        public void TheBoardShowsACompletedRunWithTheOwnRowMarkedAndTheNicknameRefusedWhenTaken()
        {
            // A fresh server holds only the other player's data: one rank entry and the nickname
            // the local player will try to take.
            World.NewServer();
            string[] bob = OtherPlayer();
            Post("update_rank_data", bob[0], bob[1], "1", "1", "1");
            Post("add_user_nick_name", bob[0], bob[1], "Bob");

            // The local guest plays about three seconds before OnGameComplete. Its time therefore
            // ranks below the other player's, which shows as 00:01.
            GameManagerControl gm = ToStage();
            World.Wait(2);
            gm.OnGameComplete();
            World.Wait(0.5f);

            // The stage asks for a nickname: a taken one is refused and the prompt stays.
            GameObject.Find("SetUserNameEvent").GetComponent<MyGameEventTirgger>().Trigger();
            World.Wait(0.1f);
            Assert.True(World.Shown("CanvasNickName(Clone)"));
            EnterName("Bob");
            Assert.Equal("This name is already taken.", World.MessageText());
            World.Click("MsgOK");
            Assert.True(World.Shown("CanvasNickName(Clone)"));
            // A refused name leaves UserName empty and the prompt open. Only an accepted name is
            // saved, and only then does the prompt close.
            Assert.Equal("", (string)PlayerSaveData.s_PlayerData.UserName);
            EnterName("Alice");
            Assert.Equal("Your name has been set.", World.MessageText());
            World.Click("MsgOK");
            World.Wait(0.1f);
            Assert.False(World.Shown("CanvasNickName(Clone)"));
            Assert.Equal("Alice", (string)PlayerSaveData.s_PlayerData.UserName);

            // Opening the settings and then the rank board leaves the game paused.
            gm.m_MainUI.OnBtnOpenSetting();
            gm.m_SystemUI.OnBtnOpenRank();
            World.Wait(0.3f);
            Assert.True(gm.IsGamePause);
            MyRankManager rank = MyGameEventManager.s_MyGameEventManager.m_MyRankManager;
            // The other player's entry is first. The own entry is second and tinted with
            // m_color_mine, which the first row must not have. With two entries the third podium
            // slot is hidden.
            Assert.Equal("Bob", rank.m_RankTOP1.m_TextName.text);
            Assert.Equal("00:01", rank.m_RankTOP1.m_TextValue.text);
            Assert.Equal("Alice", rank.m_RankTOP2.m_TextName.text);
            Assert.Equal("2", rank.m_RankTOP2.m_TextRank.text);
            Assert.Equal((Color)Host.Build.Get(rank, "m_color_mine"), rank.m_RankTOP2.m_Image.color);
            Assert.NotEqual((Color)Host.Build.Get(rank, "m_color_mine"), rank.m_RankTOP1.m_Image.color);
            Assert.False(rank.m_RankTOP3.gameObject.activeSelf);
            // The best-time label beside the board repeats the own row's value, and
            // RankCompleteCount reads 2.
            Assert.Equal(rank.m_RankTOP2.m_TextValue.text, Text("RankBestTime"));
            Assert.Equal("2", Text("RankCompleteCount"));
            Assert.False(World.Shown("RankEmptyText"));

            // The second tab has no entries, so the empty text shows and the best time falls back
            // to the no-record label.
            World.Click("RankTab2");
            World.Wait(0.3f);
            Assert.True(World.Shown("RankEmptyText"));
            Assert.Equal("No record yet", Text("RankBestTime"));
            World.Click("BtnCloseRank");
            Assert.False(World.Shown("RankUI"));
        }

        [Fact]
        public void BoardRowsBelowThePodiumAndTheBossTimeSortFollowTheServer()
        {
            // A guest login gives the local player an id and key on the fresh server, which the
            // own update_rank_data call below uses.
            World.NewServer();
            World.ToLoginPage();
            World.Click("BtnGuest");
            World.Wait(1);
            // Five other players post values 10 to 14 and 50 down to 46, and the local player
            // posts 12.5 and 47.
            for (int i = 0; i < 5; i++)
            {
                string[] p = OtherPlayer();
                Post("update_rank_data", p[0], p[1], "3", (10 + i).ToString(), (50 - i).ToString());
            }
            Post("update_rank_data", PlayerSaveData.s_PlayerData.UserID.ToString(), PlayerSaveData.s_PlayerData.UserAuthkey, "3", "12.5", "47");
            // scene03 is loaded directly and its rank UI switched on by hand, so the board is read
            // without playing the stage.
            SceneManager.LoadScene("scene03");
            World.Wait(0.1f);
            MyRankManager rank = GameObject.Find("CanvasRankUI").GetComponent<MyRankManager>();
            rank.m_gRankUI.SetActive(true);
            rank.OnGetRank(3, MyRankManager.RankType.Time);
            World.Wait(0.3f);
            // Podium 10, 11, 12; the rows 12 (own, marked), 13, 14.
            Transform grid = rank.m_tGrid;
            Assert.Equal(3, grid.childCount);
            Assert.Equal("4", grid.GetChild(0).GetComponent<RankObject>().m_TextRank.text);
            // The own 12.5 shows as 00:12 in the first grid row, at rank 4 behind the three podium
            // entries.
            Assert.Equal("00:12", grid.GetChild(0).GetComponent<RankObject>().m_TextValue.text);
            Assert.Equal((Color)Host.Build.Get(rank, "m_color_mine"), grid.GetChild(0).GetComponent<RankObject>().m_Image.color);

            // On the boss-time board the lowest value, 46, is first, and the own best reads 47.
            rank.OnGetRank(3, MyRankManager.RankType.BossTime);
            World.Wait(0.3f);
            Assert.Equal("00:46", rank.m_RankTOP1.m_TextValue.text);
            Assert.Equal("00:47", Text("RankBestTime"));
        }

        [Fact]
        public void AFinishedRunsDamageAndEnergyReachTheirBoards()
        {
            World.NewServer();
            World.ToLoginPage();
            World.Click("BtnGuest");
            World.Wait(1);
            // The other player's entry carries two more values than in the time test, 100 and 40.
            // The own run adds HighestDamage 250 and UseEnergy 30 through its GameLog.
            string[] other = OtherPlayer();
            Post("update_rank_data", other[0], other[1], "3", "20", "10", "100", "40");
            SceneManager.LoadScene("scene03");
            World.Wait(0.1f);
            MyRankManager rank = GameObject.Find("CanvasRankUI").GetComponent<MyRankManager>();
            // OnSetRank submits the run from its GameLog with ChapterID 120003. The damage and
            // energy boards are then read for chapter 3 and must include it.
            rank.OnSetRank(new GameManagerControl.GameLog { ChapterID = 120003, TotalTime = 30, BossTime = 12, HighestDamage = 250, UseEnergy = 30 });
            World.Wait(0.3f);
            rank.m_gRankUI.SetActive(true);
            Color mine = (Color)Host.Build.Get(rank, "m_color_mine");
            foreach (MyRankManager.RankType type in new[] { MyRankManager.RankType.Damage, MyRankManager.RankType.UseEnergy })
            {
                rank.OnGetRank(3, type);
                World.Wait(0.3f);
                // On both boards the own row is first, in the own colour, and the other player's
                // entry is rank 2.
                Assert.Equal(mine, rank.m_RankTOP1.m_Image.color);
                Assert.Equal("2", rank.m_RankTOP2.m_TextRank.text);
            }
        }

        // ---- the shop --------------------------------------------------------------------

        [Fact]
        public void InPlayPurchasesAreCancelledByBillingAndAPaidOneIsRefusedByTheServer()
        {
            GameManagerControl gm = ToStage();
            Dictionary<int, MyGameItem> bag = MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag;
            // A missing item counts as 0, so the before and after counts of potion 10001 compare
            // whether or not the bag held it.
            int energy = bag.ContainsKey(10001) ? bag[10001].itemNumber : 0;

            // The energy offer pauses the game. After billing cancels, the pause is lifted and the
            // bag is unchanged.
            gm.OnOpenBuyEnergyItemUI();
            Assert.True(gm.IsGamePause);
            Assert.Equal("Buy energy potions?", World.MessageText());
            World.Click("MsgOK");
            Assert.Equal("Purchase cancelled.", World.MessageText());
            Assert.False(gm.IsGamePause);
            Assert.Equal(energy, bag.ContainsKey(10001) ? bag[10001].itemNumber : 0);
            World.Click("MsgOK");

            // MarkNextPurchasePaid lets billing report the next purchase as paid. The anger item
            // 10008 still does not change, buying stays possible and no success page shows, as the
            // server refuses the purchase.
            StoreInventory.MarkNextPurchasePaid();
            gm.OnOpenBuyAngerItemUI();
            int anger = bag.ContainsKey(10008) ? bag[10008].itemNumber : 0;
            World.Click("MsgOK");
            World.Wait(0.5f);
            Assert.Equal(anger, bag.ContainsKey(10008) ? bag[10008].itemNumber : 0);
            Assert.True(MyInAppPurchaseManager.s_IAP.CanBuy);
            Assert.False(World.Shown("BuySuccessUI"));
        }

        [Fact]
        public void TheShopListsTheServersGoodsAndAPaidPurchaseNoLongerCarriesACancelledStage()
        {
            World.ToLoginPage();
            World.Click("BtnGuest");
            World.Wait(1);
            MyInAppPurchaseManager iap = MyInAppPurchaseManager.s_IAP;
            // After a guest login the purchase manager must be ready. Purchase ids equal the item
            // ids as strings, and good 10008 grants 5 of item 10008.
            Assert.True(iap.IsInit && iap.CanBuy);
            Assert.Equal("10001", iap.GetPurchaseID(10001));
            Assert.Equal("20002", iap.GetPurchaseID(20002));
            Assert.Equal(10008, iap.m_VirtualGoodMap["10008"][0].itemID);
            Assert.Equal(5, iap.m_VirtualGoodMap["10008"][0].itemNumber);

            // Buying 20002 for stage 120002 is cancelled. The next, paid purchase of 10001 is sent
            // with 0 in its fourth argument, so the cancelled stage is not carried over and no
            // 20002 reaches the bag.
            iap.BuyStoreItem("20002", 120002);
            Assert.Equal("Purchase cancelled.", World.MessageText());
            StoreInventory.MarkNextPurchasePaid();
            iap.BuyStoreItem("10001");
            object[] verify = (object[])VerifyArgs();
            Assert.Equal("10001", verify[1]);
            Assert.Equal(0, verify[3]);
            World.Wait(0.5f);
            Assert.False(MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.MyGameItemBag.ContainsKey(20002));
        }

        // ---- Facebook --------------------------------------------------------------------

        [Fact]
        public void FacebookLinksFromTheLoginPageAfterACancelledLoginLeftTheButtonsUsable()
        {
            // A new prefs file gives a login page with no account. With no Facebook user signed
            // in, the first press leaves the button usable and the account empty.
            string prefs = World.NewPrefsFile();
            World.ToLoginPage(prefsFile: prefs);
            World.Click("BtnFacebook");
            World.Wait(1);
            Assert.True(World.Shown("BtnFacebook"));
            Assert.Equal("", (string)PlayerSaveData.s_PlayerData.UserAccount);

            // SetSignedInUser makes the next login succeed as that user. The link sets IsBindFB
            // and FBUserID, and two seconds later the game has moved on to Menu.
            FB.SetSignedInUser("fb-1001");
            World.Click("BtnFacebook");
            World.Wait(1);
            Assert.Equal("Facebook account linked.", World.MessageText());
            Assert.True(PlayerSaveData.s_PlayerData.IsBindFB);
            Assert.Equal("fb-1001", (string)PlayerSaveData.s_PlayerData.FBUserID);
            string account = PlayerSaveData.s_PlayerData.UserAccount;
            World.Wait(2);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);

            // Another device signed in with the same Facebook user gets the same account.
            World.ToLoginPage();
            // A second login page without that prefs file plays another device. The same Facebook
            // user must get back the account saved above.
            FB.SetSignedInUser("fb-1001");
            World.Click("BtnFacebook");
            World.Wait(3);
            Assert.Equal(account, (string)PlayerSaveData.s_PlayerData.UserAccount);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AFacebookUserBoundElsewhereWhileTheLoginPageRegistersAsksBeforeTakingIt()
        {
            World.NewServer();
            World.ToLoginPage();
            FB.SetSignedInUser("fb-3003");
            StringWriter log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            try
            {
                // The loop watches the captured console for the register call, for up to 300
                // frames. Only then does the other player bind the same user, so that bind lands
                // while this device is still registering.
                World.Click("BtnFacebook");
                // Another device binds the same Facebook user while this one registers.
                for (int i = 0; i < 300 && !log.ToString().Contains("methodName: register"); i++)
                {
                    World.Wait(Host.Commands.Frame);
                }
                string[] other = OtherPlayer();
                Post("save_fb_user_id", other[0], other[1], "fb-3003");
                World.Wait(1);
            }
            finally
            {
                Console.SetOut(console);
            }
            // The clash comes back as a question. Accepting it takes the Facebook user over and
            // links it.
            Assert.Equal("This Facebook account is linked to another player. Use it anyway?", World.MessageText());
            World.Click("MsgOK");
            World.Wait(1);
            Assert.Equal("Facebook account linked.", World.MessageText());
            Assert.True(PlayerSaveData.s_PlayerData.IsBindFB);
        }

        [Fact]
        public void TheSystemMenuLinksFacebookAndTheGameOverShareGivesALife()
        {
            GameManagerControl gm = ToStage();
            // The system menu is opened by hand. With no Facebook user signed in, OnBtnFB neither
            // pauses the game nor binds anything.
            gm.m_SystemUI.SetActive(true);
            World.Wait(0.1f);
            gm.m_SystemUI.OnBtnFB();
            Assert.False(gm.IsGamePause);
            Assert.False(PlayerSaveData.s_PlayerData.IsBindFB);

            // The Facebook user is already bound to another account: the player takes it over.
            string[] other = OtherPlayer();
            Post("save_fb_user_id", other[0], other[1], "fb-2002");
            FB.SetSignedInUser("fb-2002");
            gm.m_SystemUI.OnBtnFB();
            // With a signed-in user the press pauses the game during the link. Once the takeover
            // is accepted and the confirmation dismissed, the pause is lifted.
            Assert.True(gm.IsGamePause);
            World.Wait(0.3f);
            Assert.Equal("This Facebook account is linked to another player. Use it anyway?", World.MessageText());
            World.Click("MsgOK");
            World.Wait(0.3f);
            Assert.Equal("Facebook account linked.", World.MessageText());
            World.Click("MsgOK");
            Assert.True(PlayerSaveData.s_PlayerData.IsBindFB);
            Assert.False(gm.IsGamePause);
            // get_user_account_password answers an unknown Facebook id with an error field, and a
            // known one with an array whose first entry names the local account.
            Assert.Equal("ERROR_0010", Post("get_user_account_password", "fb-none")["error"].GetValue<string>());
            Assert.Equal((string)PlayerSaveData.s_PlayerData.UserAccount, Post("get_user_account_password", "fb-2002")[0]["user_account"].GetValue<string>());

            // Game over, then 5.5 s for the share offer. Accepting it adds exactly one life and
            // resumes the game.
            float life = gm.GameLife;
            gm.OnGameOver();
            World.Wait(5.5f);
            Assert.Equal("Share on Facebook to get one more life?", World.MessageText());
            World.Click("MsgOK");
            World.Wait(0.1f);
            Assert.Equal(life + 1, gm.GameLife);
            Assert.False(gm.IsGamePause);
        }
    }
}
