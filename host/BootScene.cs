// The boot scene as the host builds it: the managers MyGameLogin needs, with the references
// between them, inspector values of a release build, and the start, loading and message pages.
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    public static class BootScene
    {
        /// <summary>The build's version (the login's m_Version).</summary>
        public const string Version = "1.0.0";

        /// <summary>Builds the boot scene pointed at the game server's url (of the TV build when tv); returns the login object.</summary>
        public static MyGameLogin Create(string serverUrl, bool tv = false)
        {
            RegisterPrefabs();
            GameObject root = Obj("GameRoot");
            root.SetActive(false);
            Transform r = root.transform;
            root.AddComponent<DeletelAllKey>();

            Obj("FungusLocalization", r, "FungusLocalization").AddComponent<Fungus.Localization>();

            MyAPIManager api = Add<MyAPIManager>("MyAPIManager", r);
            Set(api, "m_ServerURL", serverUrl);
            api.gameObject.AddComponent<FBSociety>();
            MyInAppPurchaseManager iap = Add<MyInAppPurchaseManager>("MyInAppPurchaseManager", r);
            iap.m_FakeBuyUI = Obj("FakeBuyUI", iap.transform);
            iap.m_FakeBuyUI.SetActive(false);

            SceneManagerControl scene = Add<SceneManagerControl>("SceneManagerControl", r);
            scene.m_CanvasStartPageUI = Add<CanvasGroup>("CanvasStartPageUI", r);
            scene.m_StartPageText = Label("StartPageText", scene.m_CanvasStartPageUI.transform);
            scene.m_StartPageStoryI = Obj("StartPageStoryI", scene.m_CanvasStartPageUI.transform);
            scene.m_StartPageStoryII = Obj("StartPageStoryII", scene.m_CanvasStartPageUI.transform);
            scene.m_StartPageStoryI.SetActive(false);
            scene.m_StartPageStoryII.SetActive(false);
            scene.m_StartPageAnim = scene.m_CanvasStartPageUI.gameObject.AddComponent<Animator>();
            scene.m_CanvasStartPageUI.gameObject.SetActive(false);
            scene.m_CanvasLoadingUI = Add<CanvasGroup>("CanvasLoadingUI", r);
            scene.m_LoadingPageText = Label("LoadingPageText", scene.m_CanvasLoadingUI.transform);
            scene.m_LoadingAnim = scene.m_CanvasLoadingUI.gameObject.AddComponent<Animator>();
            scene.m_CanvasLoadingUI.gameObject.SetActive(false);
            scene.m_CanvasBlackUI = Add<CanvasGroup>("CanvasBlackUI", r);
            scene.m_CanvasBlackUI.gameObject.SetActive(false);
            scene.m_CanvasStoryEndUI = Add<CanvasGroup>("CanvasStoryEndUI", r);
            Label("ContentText", Obj("ImageMsg", scene.m_CanvasStoryEndUI.transform).transform).gameObject.AddComponent<LocalizeUI>();
            scene.m_CanvasStoryEndUI.gameObject.SetActive(false);
            GameObject buySuccess = Obj("BuySuccessUI", r);
            Btn("BtnBuySuccessOK", buySuccess.transform, scene.OnBtnBuySuccessLoadScene);
            buySuccess.SetActive(false);
            Set(scene, "m_gBuySuccessUI", buySuccess);
            Set(scene, "m_reporter", Add<Reporter>("Reporter", r).gameObject);
            scene.themeBGM = Add<AudioSource>("ThemeBGM", r);
            scene.themeBGM.clip = new AudioClip();
            scene.themeBGM.loop = true;

            MyPoolSoundManage sound = Add<MyPoolSoundManage>("MyPoolSoundManage", r);
            Set(sound, "m_BGM", Add<AudioSource>("BGM", sound.transform));
            Add<MyPoolGameObjectManage>("MyPoolGameObjectManage", r);
            Add<MyGameItemManager>("MyGameItemManager", r);
            Add<MyTaskManagerControl>("MyTaskManagerControl", r);

            MsgControlUI msg = Add<MsgControlUI>("CanvasMsgUI", r);
            msg.m_Panel = Obj("MsgPanel", msg.transform);
            msg.m_MsgText = Label("MsgText", msg.m_Panel.transform);
            msg.m_MsgImage = Add<Image>("MsgImage", msg.m_Panel.transform);
            msg.m_OKButton = Btn("MsgOK", msg.m_Panel.transform);
            msg.m_OKText = msg.m_OKButton.GetComponentInChildren<Text>(true);
            msg.m_OKText.text = "OK";
            msg.m_CancelButton = Btn("MsgCancel", msg.m_Panel.transform);
            msg.m_CancelText = msg.m_CancelButton.GetComponentInChildren<Text>(true);
            msg.m_CancelText.text = "Cancel";

            MyGameLogin login = Add<MyGameLogin>("MyGameLogin", r);
            login.m_MyStaticDataManager = login.gameObject.AddComponent<MyStaticDataManager>();
            login.m_MyAPIManager = api;
            login.m_MyInAppPurchaseManager = iap;
            login.m_Version = Version;
            login.m_serverMode = ServerMode.ReleaseServer;
            Set(login, "m_isVersionTV", tv);
            login.m_Language = MyLanguage.English;
            login.m_isLogin = true;
            login.m_isDownload = false;
            login.m_isPayment = true;
            login.m_isPassPayment = false;
            login.VersionText = Label("VersionText", r);
            login.m_RegisterPage = Obj("RegisterPage", scene.m_CanvasStartPageUI.transform);
            Btn("BtnGuest", login.m_RegisterPage.transform, login.OnBtnByGuest);
            Btn("BtnFacebook", login.m_RegisterPage.transform, login.OnBtnByFB);
            login.m_RegisterPage.SetActive(false);

            root.SetActive(true);
            return login;
        }

        /// <summary>The boot's prefabs loaded by name: the network wait and error pages.</summary>
        static void RegisterPrefabs()
        {
            GameObject loading = Obj("CanvasNatLoadingUI");
            Resources.RegisterPrefab("Prefab/CanvasNatLoadingUI", loading);
            Label("Text", loading.transform, "Loading...");
            GameObject error = Obj("CanvasNatErrorUI");
            Resources.RegisterPrefab("Prefab/CanvasNatErrorUI", error);
            Label("Text", error.transform, "Network error");
        }
    }
}
