/*
 * Sends HTTP requests as coroutines on this singleton and hands the outcome to a callback. Requset
 * starts the coroutine. StartRequest builds the URL, sends the request, reports success with the
 * response bytes or failure with null, then disposes the request.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class HttpRequestUtil : F.MonoSingleton<HttpRequestUtil>
{
    IEnumerator StartRequest(string url, Action<bool, byte[]> back, string method = "GET", bool useTimeStamp = true,
        byte[] upLoadData = null, params string[] paramData)
    {
        // Example: paramData ("a","1","b","2") gives base?a=1&b=2&time=<unix seconds>. With no
        // parameters, the URL becomes base?&time=<unix seconds>.
        url = url + "?" + ConvertStringsToUrlParam(paramData) + (useTimeStamp ? "&time=" + DateTimeOffset.Now.ToUnixTimeSeconds() : "");
        UnityWebRequest unityWeb = new UnityWebRequest(url, method);
        if (upLoadData != null)
            unityWeb.uploadHandler = new UploadHandlerRaw(upLoadData);
        unityWeb.downloadHandler = new DownloadHandlerBuffer();
        yield return unityWeb.SendWebRequest();
        if (unityWeb.isDone)
        {
            // Either an HTTP error status or a network error is reported as (false, null).
            if (unityWeb.isHttpError || unityWeb.isNetworkError)
                back?.Invoke(false, null);
            else
            {
                back?.Invoke(true, unityWeb.downloadHandler.data);
                Debug.Log(unityWeb.downloadHandler.text);
                Debug.Log("url:" + url);
            }
        }
        unityWeb.Dispose();
    }

    public void Requset(string url, Action<bool, byte[]> back, string method = "GET", bool useTimeStamp = true,
        byte[] upLoadData = null, params string[] paramData)
    {
        StartCoroutine(StartRequest(url, back, method, useTimeStamp, upLoadData, paramData));
    }

    /// <summary>
    /// Joins pairs as key=value separated by &amp;, dropping an unpaired last entry and the final
    /// &amp;. Keys and values are inserted as given. Example: ("a","1","b") gives "a=1".
    /// </summary>
    private string ConvertStringsToUrlParam(params string[] strs)
    {
        if (strs != null && strs.Length > 0)
        {
            string ret = string.Empty;
            for (int index = 0; index < strs.Length; index += 2)
            {
                if (index + 1 < strs.Length)
                {
                    ret += strs[index] + "=" + strs[index + 1] + "&";
                }
            }
            return ret.Length > 0 ? ret.Substring(0,ret.Length-1) : ret;
        }

        return "";
    }
}
