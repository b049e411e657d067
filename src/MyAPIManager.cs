/*
 * Sends JSON remote-procedure requests to the game server and hands the parsed reply to a
 * callback. Init picks the API and patch download addresses, SetIDandAuthkey copies the saved user
 * credentials that most methods need, and Call records the request and starts the send coroutine.
 * That coroutine builds the body, posts it, and shows or hides the loading and network-error
 * overlays. Failed register and login calls are retried on a timer through ReConnect; every other
 * failure reaches the callback as an empty JSONObject.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Belrotro;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class MyAPIManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake; Call starts its coroutine on this instance.
    /// </summary>
    public static MyAPIManager s_MyAPIManager;

    GameObject m_CanvasNatLoadingUI;

    private string m_apiURL = string.Empty;
    private string m_downloadURL = string.Empty;
    public string ApiURL { get { return m_apiURL; } }
    public string DownloadURL { get { return m_downloadURL; } }

    private ObscuredInt UserID = 0;
    private ObscuredString UserAuthkey = string.Empty;

    //store last call method
    private string LastMethodName;
    private object[] LastValues;
    private System.Action<JSONObject> LastCallback;

	//是否有讀取圖示
	public bool LastIsShowLoading;
    
	//連線失敗次數
	private int m_ConnectFailCount;
	//可重新連接次數
	private int m_ConnectFailLimit = 3;
	//重新連接時間
	public float ReConnectTime = 10f;

    [SerializeField]
    private bool isUseHTTPS;

    //server address set by the boot scene; when given, the fixed addresses below are not used
    [SerializeField]
    private string m_ServerURL;

    private GameObject m_CanvasNatErrorUI;

    private Coroutine m_ReConnectCoroutine;
    /// <summary>
    /// Prefix for the built addresses; after Init in development mode it always gives the secure
    /// scheme, because that case forces isUseHTTPS on.
    /// </summary>
    string httpStr { get { return isUseHTTPS ? "https://" : "http://"; } }

    void Awake()
    {
        s_MyAPIManager = this;      
    }

	// Use this for initialization
	public void Init (ServerMode server_mode)
    {
        // A boot-scene address overrides server_mode entirely and returns before any Android
        // plugin call; the download address keeps only its scheme and host, because the absolute
        // "/patches/" path replaces whatever path m_ServerURL had.
        if (!string.IsNullOrEmpty(m_ServerURL))
        {
            m_apiURL = m_ServerURL;
            m_downloadURL = new System.Uri(new System.Uri(m_ServerURL), "/patches/").ToString();
            return;
        }
        switch (server_mode)
        {            
            case ServerMode.ReleaseServer:

                // Passes the current Unity activity to the plugin's trust method; AndroidJavaClass
                // calls only work on an Android player.
                if (isUseHTTPS)
                {
                    AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

                    AndroidJavaClass jc2 = new AndroidJavaClass("com.galrorix.ssl.SSLUtil");
                    AndroidJavaObject pluginInstance = jc2.CallStatic<AndroidJavaObject>("getInstance");
                    pluginInstance.Call("trust",jo);
                }
                m_apiURL = httpStr + "api.game.example/ron/Amfphp/index.php?contentType=application/json";
                break;
            case ServerMode.TestServer:
                m_apiURL = "http://203.0.113.10/ron/Amfphp/index.php?contentType=application/json";
                break;
            case ServerMode.DevelopmenServer:
                // Forced on, so the check below always passes and httpStr yields the secure
                // scheme.
                isUseHTTPS = true;

                if (isUseHTTPS)
                {
                    AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

                    AndroidJavaClass jc2 = new AndroidJavaClass("com.galrorix.ssl.SSLUtil");
                    AndroidJavaObject pluginInstance = jc2.CallStatic<AndroidJavaObject>("getInstance");
                    pluginInstance.Call("trust", jo);
                }
                m_apiURL = httpStr + "test.game.example/ron/Amfphp/index.php?contentType=application/json";
                break;
            // An unlisted mode leaves m_apiURL empty while still setting the download address.
            default:
                break;
        }

        m_downloadURL = "http://203.0.113.10/ron/patches/";
	}
    /// <summary>
    /// Must run after the player data holds a user ID and auth key; until then send refuses every
    /// method outside its exempt list.
    /// </summary>
    public void SetIDandAuthkey()
    {
        UserID = PlayerSaveData.s_PlayerData.UserID;
        UserAuthkey = PlayerSaveData.s_PlayerData.UserAuthkey;
    }
	//call server part
	//paramters: method _ args
	//arguments: parameters - values
	//1.add method name argument
	//2.add method paramters arguments
	//return json string
    public void Call(bool isShowLoading,string methodName, System.Action<JSONObject> callback, params object[] values)//params is store @values
	{
        //store last event call
        LastMethodName = methodName;
        LastCallback = callback;
        LastValues = values;
		// ReConnect reads this flag, so a retry follows the loading choice of the most recent
		// Call, not necessarily of the failed one.
		LastIsShowLoading = isShowLoading;
		if(isShowLoading){
			ShowLoading();
		}
        s_MyAPIManager.StartCoroutine(send(LastMethodName,LastCallback,LastValues));
	}

    IEnumerator send(string methodName, System.Action<JSONObject> callback, object[] values)
    {


        JSONObject parameters = new JSONObject(JSONObject.Type.ARRAY);

        //these methods do not need authkey and userid
        if (methodName != "register" 
            && methodName != "login" 
            && methodName != "get_store_price_info"
            && methodName != "get_user_account_password")
        {
            // Exempt methods skip this block; all others get the ID and key as the first two
            // parameters, and without them the coroutine stops here with no request sent and no
            // callback.
            if (UserID != 0 && UserAuthkey != string.Empty)
            {
                parameters.Add(UserID.ToString());
                parameters.Add(UserAuthkey.ToString());
            }
            else
            {
                Debug.LogError("UserID 和 UserAuthkey沒設定");
                yield break;
            }
        }

        // Nested JSONObjects keep their structure; anything else is sent as its ToString text, and
        // a null value throws. Example: Call(false, "x", cb, 5, "a") for a logged-in user gives
        // parameters [id, key, "5", "a"].
        foreach (object value in values)
        {
            if (value is JSONObject)
            {
                parameters.Add(value as JSONObject);
            }
            else
            {
                parameters.Add(value.ToString());
            }
        }

        JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
        obj.AddField("serviceName", "roninterface");
        obj.AddField("methodName", methodName);
        obj.AddField("parameters", parameters); //parameters is an array
        string rawData = obj.print(false);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "text/json");
        headers.Add("Content-Encoding", "UTF-8");
        // Content-Length is set by hand on every platform except Android.
        if (Application.platform != RuntimePlatform.Android)
        {
            headers.Add("Content-Length", Encoding.UTF8.GetByteCount(rawData).ToString());
        }

        UTF8Encoding utf8 = new UTF8Encoding();
        WWW request = new WWW(ApiURL, utf8.GetBytes(rawData), headers);

        MyGameTools.ShowLog("APIManager Request=>methodName: " + methodName);
 
        // Suspends until the WWW post finishes; error is null only on a successful transfer.
        yield return request;

        if (request.error == null)
        {
            MyGameTools.ShowLog("APIManager Response=>methodName: " + methodName + " =>Data: " + request.text);

            // Trimmed before parsing; a successful reply also hides any network-error overlay left
            // by earlier retries.
            JSONObject resultData = new JSONObject(request.text.Trim(), -2, false, false);//remove all whitespace before and after

            CloseNatErrorUI();
            if (callback != null)
                callback(resultData);
        }
        else
        {
            Debug.LogError("APIManager Send Error: " + request.error);

            if (methodName == "register" || methodName == "login")
            {
                // Only register and login retry, and only while the player data reports an
                // internet link; the error overlay stays up and a new attempt starts every
                // ReConnectTime seconds with no limit, as each failure schedules another.
                if (PlayerSaveData.s_PlayerData.IsLinkInternet)
                {
                    ShowNatErrorUI();
                    StartCoroutine(ReConnect(methodName, callback, values));
                }
                else
                {
                    if (callback != null)
                        callback(new JSONObject());
                }
            }
            else
            {
                // Callers get an empty JSONObject on failure, so they must test fields with
                // HasField before reading them.
                if (callback != null)
                    callback(new JSONObject());
            }
        }

        // Runs on success and failure alike, so the loading overlay hides even while a retry is
        // pending; the retried Call shows it again if its flag is set.
        CloseLoading();
    }

	public IEnumerator ReConnect(string methodName, System.Action<JSONObject> callback, object[] values)
	{
        yield return Yielders.GetWaitForSeconds(ReConnectTime);
        Call(LastIsShowLoading, methodName, callback, values);
	}

    void ShowLoading()
    {
        // The prefab is instantiated once and afterwards only toggled; the error overlay below
        // works the same way.
        if (m_CanvasNatLoadingUI == null)
        {
            m_CanvasNatLoadingUI = Instantiate(MyGameTools.GetAsset("CanvasNatLoadingUI","Prefab",false));
        }
        m_CanvasNatLoadingUI.SetActive(true);
    }
    void CloseLoading()
    {
        if (m_CanvasNatLoadingUI == null)
        {
            return;
        }
        m_CanvasNatLoadingUI.SetActive(false);
    }

    public void ShowNatErrorUI()
    {
        if (m_CanvasNatErrorUI == null)
        { 
            m_CanvasNatErrorUI = Instantiate(MyGameTools.GetAsset("CanvasNatErrorUI", "Prefab", false));
        }
        m_CanvasNatErrorUI.SetActive(true);
    }

    public void CloseNatErrorUI()
    {
        if (m_CanvasNatErrorUI == null)
        {
            return;
        }
        m_CanvasNatErrorUI.SetActive(false);
    }

}
