/*
 * Bridges the game and the hosting Android activity. Methods suffixed U2A, and most others, call
 * named Java methods on the current activity through a lazily fetched AndroidJavaObject. Methods
 * suffixed A2U take string arguments and forward them into game code: ad results go to
 * CommercialEventManager, and coin rewards go to PlayerInfo. GotoGame_A2U runs whichever single
 * action was last registered.
 */
using System;
using System.Text;
using F.Commercial;
using G.Model;
using MyJson;
using UnityEngine;
using UnityEngine.Networking;

public class DataStatistics : F.MonoSingleton<DataStatistics>
{
    private AndroidJavaObject ajo_;

    /// <summary>
    /// Fetched from UnityPlayer.currentActivity on first access and reused; every Java call in this
    /// class goes through it.
    /// </summary>
    private AndroidJavaObject ajo
    {
        get
        {
            if (ajo_ == null)
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                ajo_ = jc.GetStatic<AndroidJavaObject>("currentActivity");
            }

            return ajo_;
        }
    }


    public void SendToAndroidData_U2A(string str)
    {
        str = "archer_client-" + str;
        Debug.Log("SendToAndroidData_U2A with " + str);
        ajo.Call("record", str);
    }

    StringBuilder sb_common = new StringBuilder();

    /// <summary>
    /// Sends JSON with a path field plus a values array of key/value objects. Example: keyValues
    /// ("a","1","b") yield one entry, a=1; the unpaired "b" is dropped. With no keyValues, the
    /// values field is left out.
    /// </summary>
    public void SendToAndroidJsonData_U2A(string path = "archer_client",params string[] keyValues)
    {
        JsonNode_Object jsonNode_Object = new JsonNode_Object();
        jsonNode_Object["path"] = new JsonNode_ValueString(path);
        
        if (keyValues != null && keyValues.Length > 0)
        {
            JsonNode_Array jsonNode_Array = new JsonNode_Array();
            jsonNode_Object["values"] = jsonNode_Array;
            for (int i = 0; i < keyValues.Length; i+=2)
            {
                if (i + 1 < keyValues.Length)
                {
                    JsonNode_Object newOne = new JsonNode_Object();
                    newOne["key"] = new JsonNode_ValueString(keyValues[i]);
                    newOne["value"] = new JsonNode_ValueString(keyValues[i+1]);
                    jsonNode_Array.Add(newOne);
                }
            }
        }
        // The builder is shared across calls, so it is cleared before each use.
        sb_common.Clear();
        jsonNode_Object.ConvertToStringWithFormat(sb_common, 2);
        var jsonbuffer = sb_common.ToString();
        
        ajo.Call("recordJsonMapData", jsonbuffer);
    }
    
    public string GetToken()
    {
        var str = ajo.Call<string>("getToken");
        Debug.Log("token:" + str);
        return str;
    }

    /// <summary>
    /// Calls the same Java method as AddExchangeCount and adds only a log line.
    /// </summary>
    public void AddLotteryChance(int count)
    {
        ajo.Call("addExchangeCount", count);
        Debug.Log("count:" + count);
    }
    
    public void FinishProgram_U2A()
    {
        ajo.Call("finishActivity");
    }

    public void PassLevel_U2A(int level)
    {
        ajo.Call("gameLevelPass", level);
    }

    public void GetHero_U2A(int currentAll)
    {
        ajo.Call("heroGot", currentAll);
    }

    public void GoLottery_U2A()
    {
        ajo.Call("gotoLottery");
    }

    public void OpenWebPage_U2A(string url)
    {
        Debug.Log("OpenWebPage_U2A with " + url);
        ajo.Call("openUrl", url);
    }
    
    float lastReqAd = 0f;
    float reqMinInterval = 0.5f;
    /// <summary>
    /// Calls within reqMinInterval of the last accepted request are ignored. Example: a request
    /// accepted at 10.0s means a call at 10.3s is dropped and one at 10.6s goes through.
    /// </summary>
    public void RequestAd(int tu)
    {
        if (Time.realtimeSinceStartup - lastReqAd < reqMinInterval)
            return;
        lastReqAd = Time.realtimeSinceStartup;
        Debug.Log(string.Format("CallAd_U2A with {0}", tu));
        ajo.Call("startRewardAd", tu);
    }

    public string GetEzValue(string div, string param, string defaultValue)
    {
        Debug.Log("GetEzValue with div:" + div + " param:" + param + " value:" + defaultValue);
        var ezStr = ajo.Call<string>("getEzValue", div, param, defaultValue);
        return ezStr;
    }
    
    public void AdResultSuccess_A2U(string tu)
    {
        Debug.Log("AdResultSuccess_A2U with " + tu);
        CommercialEventManager.Instance.NotifyAdResult(tu, true, true);
    }
    
    public void AdResultFailed_A2U(string tu)
    {
        Debug.Log("AdResultFailed_A2U with " + tu);
        CommercialEventManager.Instance.NotifyAdResult(tu, false, true);
    }
    
    public void RewardCoin_A2U(string num)
    {
        // Text that does not parse as an int adds no gold.
        if (int.TryParse(num, out var value))
        {
            PlayerInfo.Instance.AddGold(value);
        }
    }
    
    public void TokenUpdate_A2U()
    {
    }

    public void ResumeGame_A2U()
    {
    }

    public void GotoGame_A2U()
    {
        goToGameStartAction?.Invoke();
    }
    
    public void AddExchangeCount(int num)
    {
        ajo.Call("addExchangeCount", num);
    }

    public void RefreshTreasureConfig()
    {
        ajo.Call("refreshTreasureConfig");
    }

    public int RollTreasure()
    {
        var treasureItemIndex = ajo.Call<int>("rollTreasure");
        return treasureItemIndex;
    }

    Action goToGameStartAction;
    /// <summary>
    /// Replaces any earlier callback, because only one is held.
    /// </summary>
    public void RegGoToGameStartAction(Action call)
    {
        goToGameStartAction = call;
    }
}
