/*
 * Connects the game to native analytics, sharing and rating code on Android and iOS, and fetches a
 * remote configuration. Awake keeps the object across scenes, gets the Android activity and runs
 * Init. Init calls three native init routines and, when the network is reachable, starts the
 * config download that fills mjJsonData for getJsonInfo. Each public call branches on the
 * platform: Android calls a Java method on the current activity, iOS calls a native "__Internal"
 * function, and other platforms log or do nothing. Share and appraise store a C# callback that the
 * native side triggers by messaging the object named "MELNETO".
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Linq;
using System.Net.Http;


public class MELNETO : MonoBehaviour
{
    static MELNETO()
    {

    }
    /// <summary>
    /// Set in Awake, so the last instance to wake overwrites it, and it stays null until some
    /// instance has woken.
    /// </summary>
    public static MELNETO instance;
    /// <summary>
    /// Used both for the native MJ_init56a call and as the gameid query value of the remote config
    /// request.
    /// </summary>
    public string m_GameId = "YOUR_GAME_ID";        //对应项目id
    public string m_AppId = "YOUR_APP_ID";   //对应App id
    public string m_AppName = "lwzs";     //对应App 简称
    /// <summary>
    /// Fields prefixed m_i_ are read only on iOS and m_a_ only on Android; each platform's channel
    /// is also passed as the channel argument to MJ_initTT.
    /// </summary>
    public string m_i_UmengKey = "YOUR_IOS_UMENG_APPKEY";       //对应的iOS友盟appkey
    public string m_i_UmengChannel = "Appstore";    //对应的iOS渠道 
    public string m_i_TTKey = "";
    public string m_a_UmengKey = "YOUR_ANDROID_UMENG_APPKEY";     //对应的安卓友盟appkey
    public string m_a_UmengChannel = "TapTap";      //对应的android渠道
    public string m_a_TTKey = "";

    /// <summary>
    /// On iOS these entry points resolve against native code linked into the app binary; on
    /// Android, Java methods of the same names are called on the activity instead.
    /// </summary>
    [DllImport("__Internal", EntryPoint = "MJ_initUmeng")]
    private static extern void MJ_initUmeng(string umengkey, string umengChannel);


    [DllImport("__Internal", EntryPoint = "MJ_init56a")]
    private static extern void MJ_init56a(string gameId, string appId);

    [DllImport("__Internal", EntryPoint = "MJ_send56aEvent")]
    private static extern void MJ_send56aEvent(string msg1, string msg2);

    [DllImport("__Internal", EntryPoint = "MJ_initTT")]
    private static extern void MJ_initTT(string appid, string channel,string appname);

    /// <summary>
    /// 记录游戏注册事件
    /// </summary>
    /// <param name="value">注册账号类型</param>
    [DllImport("__Internal", EntryPoint = "MJ_TTeventRegister")]
    private static extern void MJ_TTeventRegister(string value);

    /// <summary>
    /// 记录游戏内购买事件行为
    /// </summary>
    /// <param name="type">购买类型</param>
    /// <param name="name">购买产品名称</param>
    /// <param name="ID">购买产品ID</param>
    /// <param name="number">购买产品数量</param>
    /// <param name="amount">购买总金额(消耗的货币总量)</param>
    [DllImport("__Internal", EntryPoint = "MJ_TTeventPurchase")]
    private static extern void MJ_TTeventPurchase(string type, string name, string ID, int number,long amount);

    /// <summary>
    /// 记录购买玩家达到特定等级事件行为
    /// </summary>
    /// <param name="level">等级数值</param>
    [DllImport("__Internal", EntryPoint = "MJ_TTeventUpdateLevel")]
    private static extern void MJ_TTeventUpdateLevel(int level);

    /// <summary>
    /// 自定义事件上报
    /// </summary>
    /// <param name="strEvent">事件字符串</param>
    /// <param name="param">参数名称</param>
    /// <param name="value">参数值</param>
    [DllImport("__Internal", EntryPoint = "MJ_TTevent")]
    private static extern void MJ_TTevent(string strEvent, string param, string value);



    #region i og/x
    /// <summary>
    /// Used only on the iOS branch; the Android branches call MJ_toolShare and MJ_toolAppraise
    /// rather than these names.
    /// </summary>
    [DllImport("__Internal", EntryPoint = "MJ_share")]
    private static extern void MJ_share(string imgPath, string callbackClass, string callbackFunSuccess);

    [DllImport("__Internal", EntryPoint = "MJ_appraise")]
    private static extern void MJ_appraise(string callbackClass, string callbackFunSuccess);

    [DllImport("__Internal", EntryPoint = "MJ_getBottomHeight")]
    private static extern float MJ_getBottomHeight();

    [DllImport("__Internal", EntryPoint = "MJ_getJsonInfo")]
    private static extern string MJ_getJsonInfo(string value);
    #endregion

    /// <summary>
    /// Assigned only on Android, in Awake; every Android branch calls through it, so those calls
    /// need Awake to have run first.
    /// </summary>
    AndroidJavaObject currentActivity;
    /// <summary>
    /// Only the most recent callback is kept, so a second share started before the first completes
    /// replaces the earlier callback.
    /// </summary>
    System.Action shareCompleteCallback;
    System.Action appraiseCompleteCallback;
    /// <summary>
    /// Starts empty and is replaced when the config request completes; until then getJsonInfo falls
    /// back to "0" for every key.
    /// </summary>
    JsonData mjJsonData = new JsonData();   //服务器上的json数据
    // Use this for initialization
    void Awake()
    {
        // Keeps the object across scene loads so native callbacks sent to the "MELNETO" object still
        // find it.
        DontDestroyOnLoad(this);
        instance = this;

        // Gets the activity before Init so the Android branches there have an object to call.
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        }

        Init();
    }

    public void Init()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // The Android channel is reused as the channel for the TT routine, alongside the TT
            // key and app name.
            currentActivity.Call("MJ_initUmeng", m_a_UmengKey, m_a_UmengChannel);
            currentActivity.Call("MJ_init56a", m_GameId, m_AppId);
            currentActivity.Call("MJ_initTT", m_a_TTKey, m_a_UmengChannel, m_AppName);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            MJ_initUmeng(m_i_UmengKey, m_i_UmengChannel);
            MJ_init56a(m_GameId, m_AppId);
            MJ_initTT(m_i_TTKey, m_i_UmengChannel, m_AppName);
        }

        // The config is requested only here, so skipping it leaves getJsonInfo on its defaults
        // unless Init is called again.
        if(Application.internetReachability != NetworkReachability.NotReachable)
        {
            Request56aJson();
        }
    }

    /// <summary>
    /// Not awaited by Init, which returns at the first await; the data arrives later, so reads made
    /// before then see the old value.
    /// </summary>
    async void Request56aJson()
    {
        try
        {
            // Every platform other than iPhone, including the editor, requests the "a" config.
            var ty = Application.platform == RuntimePlatform.IPhonePlayer ? "i" : "a";
            HttpClient httpClient = new HttpClient();
            var url = "http://config.example/capi/config?gameid=" + m_GameId + "&type=" + ty;
            HttpResponseMessage response = await httpClient.GetAsync(url);
            string msg = await response.Content.ReadAsStringAsync();
            // The whole response is stored before errno is checked, so with errno 100 only the
            // info object is kept, and with any other errno mjJsonData holds the full response.
            mjJsonData = JsonMapper.ToObject(msg);
            if ((int)mjJsonData["errno"] == 100)
            {
                mjJsonData = mjJsonData["info"];
            }
        }
        catch (Exception e)
        {
            // Request, parse and lookup exceptions are only logged, and mjJsonData keeps whatever
            // was last assigned.
            Debug.Log(e);
        }
    }

    /// <summary>
    /// 发送打点
    /// </summary>
    public void Send56aEvent(string msg1, string msg2)
    {
        // Outside Android and iOS the event is only logged, which lets it be traced in the editor.
        if (Application.platform == RuntimePlatform.Android)
        {
            currentActivity.Call("MJ_send56aEvent", msg1, msg2);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            MJ_send56aEvent(msg1, msg2);
        }
        else
        {
            Debug.Log("发送56aEvent!Id:" + msg1 + ",param:" + msg2);
        }
    }

    

    /// <summary>
    /// Joins the pairs into one query-style string sent as msg2. For example, eveId "lv" with (a,1)
    /// and (b,2) sends "&amp;a=1&amp;b=2". With no pairs an empty string is sent, and keys and
    /// values are appended as they are.
    /// </summary>
    public void Send56aEvent(string eveId, params KeyValuePair<string, string>[] paramValuePair)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (var item in paramValuePair)
        {
            sb.Append("&" + item.Key + "=" + item.Value);
        }

        Send56aEvent(eveId, sb.ToString());
    }

    /// <summary>
    /// 拿服务器下来的key值参数
    /// </summary>
    public string getJsonInfo(string key)
    {
        // Any JSON value is returned through ToString. A missing key gives the string "0" rather
        // than null, so callers that parse numbers get zero.
        if (mjJsonData.ContainsKey(key))
        {
            return mjJsonData[key].ToString();
        }
        return "0";
    }

    /// <summary>
    /// 记录游戏注册事件
    /// </summary>
    /// <param name="value">注册账号类型</param>
    public void TTeventRegister(string value)
    {
        // Unlike Send56aEvent, the TT calls do nothing at all on platforms other than Android and
        // iOS.
        if (Application.platform == RuntimePlatform.Android)
        {
            currentActivity.Call("MJ_TTeventRegister", value);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            MJ_TTeventRegister(value);
        }
    }


    /// <summary>
    /// 记录游戏内购买事件行为
    /// </summary>
    /// <param name="type">购买类型</param>
    /// <param name="name">购买产品名称</param>
    /// <param name="ID">购买产品ID</param>
    /// <param name="number">购买产品数量</param>
    /// <param name="amount">购买总金额(消耗的货币总量)</param>
    public void TTeventPurchase(string type, string name, string ID, int number, long amount)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            currentActivity.Call("MJ_TTeventPurchase", type, name, ID, number, amount);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            MJ_TTeventPurchase(type, name, ID, number, amount);
        }
    }


    /// <summary>
    /// 记录购买玩家达到特定等级事件行为
    /// </summary>
    /// <param name="level">等级数值</param>
    public void TTeventUpdateLevel(int level)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            currentActivity.Call("MJ_TTeventUpdateLevel", level);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            MJ_TTeventUpdateLevel(level);
        }
    }


    /// <summary>
    /// 自定义事件上报
    /// </summary>
    /// <param name="strEvent">事件字符串</param>
    /// <param name="param">参数名称</param>
    /// <param name="value">参数值</param>
    public void TTevent(string strEvent, string param, string value)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            currentActivity.Call("MJ_TTevent", strEvent, param, value);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            MJ_TTevent(strEvent, param, value);
        }
    }

    #region 友盟
    /// <summary>
    /// 分享
    /// </summary>
    public void share(System.Action complete, string imgPath)
    {
        // Stored before the native call so the callback is already in place whenever the native
        // side reports completion.
        shareCompleteCallback = complete;

        if (Application.platform == RuntimePlatform.Android)
        {
            // The native side receives the object name "MELNETO" and the method name to call back,
            // so the GameObject must carry that name for ShareCompleteCallback to be reached.
            currentActivity.Call("MJ_toolShare", imgPath, "MELNETO", "ShareCompleteCallback");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            MJ_share(imgPath, "MELNETO", "ShareCompleteCallback");
        }
    }

    /// <summary>
    /// Called by the native side by name; msg is ignored, and a null callback is skipped.
    /// </summary>
    public void ShareCompleteCallback(string msg)
    {
        Debug.Log("MJ_Unity ShareCompleteCallback");
        if (shareCompleteCallback != null)
        {
            shareCompleteCallback();
        }
    }

    /// <summary>
    /// 评价
    /// </summary>
    public void appraise(System.Action complete)
    {
        appraiseCompleteCallback = complete;


        if (Application.platform == RuntimePlatform.Android)
        {
            // Android passes rate_url from the remote config, which is "0" if the config has not
            // loaded or lacks that key; the iOS call takes no URL.
            currentActivity.Call("MJ_toolAppraise", getJsonInfo("rate_url"), "MELNETO", "AppraiseCompleteCallback");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            MJ_appraise("MELNETO", "AppraiseCompleteCallback");
        }
    }

    public void AppraiseCompleteCallback(string msg)
    {
        Debug.Log("MJ_Unity AppraiseCompleteCallback");
        if (appraiseCompleteCallback != null)
        {
            appraiseCompleteCallback();
        }
    }
    #endregion

    /// <summary>
    /// Only iOS asks the native side; Android and every other platform get 0.
    /// </summary>
    public float getBottomHeight()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return 0.0f;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return MJ_getBottomHeight();
        }

        return 0;
    }

    /// <summary>
    /// Static and independent of instance, so it can run before Awake; off Android it only logs the
    /// message.
    /// </summary>
    public static void ShowAndroidToast(string msg)
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            Debug.Log(msg);
            return;
        }

        //Unity获取当前activity
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");

        //类型Toast类对
        AndroidJavaClass toastClass = new AndroidJavaClass("android.widget.Toast");


        // The toast is built and shown inside a runnable posted through runOnUiThread, because
        // Android UI objects must be created on the UI thread.
        AndroidJavaRunnable showToastRunnable = () =>
        {

            AndroidJavaObject toastObject = toastClass.CallStatic<AndroidJavaObject>(
                    "makeText",
                    currentActivity,
                    msg,
                    toastClass.GetStatic<int>("LENGTH_LONG"));
            toastObject.Call("show");
        };
        currentActivity.Call("runOnUiThread", showToastRunnable);
    }
}
