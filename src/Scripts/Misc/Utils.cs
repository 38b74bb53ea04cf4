/*
 * Static helpers shared by the game: number and time conversion, child removal, UI and particle
 * adjustments, random integers, vector/string conversion, a short MD5 hash, a network check, a
 * SkillSelectConfig copier and a coroutine that posts a hashed value and a price to a web service.
 * The only shared state is the random generator and BasicTime. RequestPixelPaint must run as a
 * coroutine and reports through its callback, not a return value.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = System.Random;

public static class Utils
{
    /// <summary>
    /// Seeded once from the low 32 bits of the UTC tick count, so each run gets a different
    /// sequence.
    /// </summary>
    private static readonly Random m_random = new Random((int) DateTime.UtcNow.Ticks);

    /// <summary>
    /// From 10000 up the value is divided by 10000, shown with at most one decimal and given the 万
    /// suffix: 12345 becomes "1.2万" and 20000 becomes "2万". Smaller and negative numbers use plain
    /// ToString.
    /// </summary>
    public static string NumToAdvancedChinese(long num)
    {
        if (num >= 10000)
        {
            string str = (num / 10000f).ToString("0.#");
            str += "万";
            return str;
        }
        else
        {
            return num.ToString();
        }
    }

    public static void RemoveAllChild(GameObject obj)
    {
        RemoveAllChild(obj.transform);
    }

    /// <summary>
    /// Destroy takes effect only at the end of the frame. Detaching each child first drops
    /// childCount at once; without that step the loop would keep finding the same child.
    /// </summary>
    public static void RemoveAllChild(Transform tran)
    {
        while (tran.childCount > 0)
        {
            var t = tran.GetChild(0);
            t.SetParent(null);
            UnityEngine.Object.Destroy(t.gameObject);
        }
    }

    /// <summary>
    /// Index n-1 holds the Chinese numeral for n, from 1 through 40.
    /// </summary>
    public static readonly string[] ChaniStrNum = new string[]
    {
        "一", "二", "三", "四", "五", "六", "七", "八", "九", "十",
        "十一", "十二", "十三", "十四", "十五", "十六", "十七", "十八", "十九", "二十",
        "二十一", "二十二", "二十三", "二十四", "二十五", "二十六", "二十七", "二十八", "二十九", "三十",
        "三十一", "三十二", "三十三", "三十四", "三十五", "三十六", "三十七", "三十八", "三十九", "四十"
    };

    /// <summary>
    /// Accepts the formats ColorUtility parses, such as "#RRGGBB" or color names.
    /// </summary>
    public static Color StringToColor(string str)
    {
        var result = Color.white;
        try
        {
            ColorUtility.TryParseHtmlString(str, out result);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }

        return result;
    }

    public static DateTime BasicTime = new DateTime(1970, 1, 1, 0, 0, 0);

    /// <summary>
    /// The result is BasicTime plus seconds plus 8 hours, so 0 gives BasicTime shifted to 08:00.
    /// </summary>
    public static DateTime SecondsToDt(double seconds)
    {
        return BasicTime.AddSeconds(seconds).AddSeconds(8 * 60 * 60);
    }

    /// <summary>
    /// No 8-hour shift is removed here, so DateTimeToSeconds(SecondsToDt(s)) returns s + 28800.
    /// </summary>
    public static double DateTimeToSeconds(DateTime dt)
    {
        return (dt - BasicTime).TotalSeconds;
    }

    public static void SetAlpha(this Graphic target, float alpha)
    {
        var c = target.color;
        target.color = new Color(c.r, c.g, c.b, alpha);
    }


    /// <summary>
    /// Also activates the image's GameObject. When nativaSize is true, the image is resized to the
    /// sprite's pixel size.
    /// </summary>
    public static void SetSprite(this Image target, Sprite sprite, bool nativaSize = true)
    {
        target.sprite = sprite;
        target.gameObject.SetActive(true);
        if (nativaSize)
        {
            target.SetNativeSize();
        }
    }

    /// <summary>
    /// maxValue is exclusive: GetRandom(1, 4) returns 1, 2 or 3, and equal bounds return minValue.
    /// </summary>
    public static int GetRandom(int minValue, int maxValue)
    {
        return m_random.Next(minValue, maxValue);
    }

    public static void SetParticleRendererOrder(GameObject go, int order)
    {
        // Without includeInactive, only particle systems on active objects are found.
        var particleSystems = go.GetComponentsInChildren<ParticleSystem>();
        foreach (var item in particleSystems)
        {
            var renderer = item.GetComponent<Renderer>();
            renderer.sortingOrder = order;
        }
    }

    /// <summary>
    /// Hashes src encoded with Encoding.Default and writes the 16-byte digest as 32 lowercase hex
    /// characters. It returns the first spliteIndex characters (10 by default); a value above 32
    /// makes Substring throw.
    /// </summary>
    public static string GetMd5String(string src, int spliteIndex = 10)
    {
        using (var md5 = MD5.Create())
        {
            byte[] data = Encoding.Default.GetBytes(src);
            byte[] result = md5.ComputeHash(data);


            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < result.Length; i++)
            {
                sb.Append(result[i].ToString("x2"));
            }

            return sb.ToString().Substring(0, spliteIndex);
        }
    }

    /// <summary>
    /// Reads the token from DataStatistics. The price is the integer after the last '_' in content
    /// and stays 0 if that part isn't a number: "item_25" gives 25, "item" gives 0.
    /// </summary>
    public static IEnumerator RequestPixelPaint(string content, string type, Action<bool, string> back)
    {
        var token = DataStatistics.Instance.GetToken();
        var url =
            $"https://api.game-service.example/yellowpage_v3/matrix_general/pixel_paint/price/award?_token={token}";

        var md5 = Utils.GetMd5String(content);


        var parts = content.Split('_');

        int price = 0;

        if (parts.Length > 0)
        {
            int.TryParse(parts[parts.Length - 1], out price);
        }

        var obj = new MyJson.JsonNode_Object();
        obj["s_price"] = new MyJson.JsonNode_ValueString(md5);
        obj["price"] = new MyJson.JsonNode_ValueString(price.ToString());
        obj["type"] = new MyJson.JsonNode_ValueString(type);
        // The body is JSON, with all three values, price included, sent as strings.
        string body = obj.ToString();

        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(body);
        using (var unityWeb = new UnityWebRequest(url, "POST"))
        {
            unityWeb.uploadHandler = new UploadHandlerRaw(bodyRaw);
            unityWeb.downloadHandler = new DownloadHandlerBuffer();
            yield return unityWeb.SendWebRequest();
            // On an HTTP or network error, back gets false and the error text. On success it gets
            // true and a message with the token, body, response text and hash.
            if (unityWeb.isDone)
                if (unityWeb.isHttpError || unityWeb.isNetworkError)
                {
                    back?.Invoke(false, unityWeb.error);
                }
                else
                {
                    string result = $"success token:{token}   \rbody text:{body}   \rresult text:{unityWeb.downloadHandler.text} md5:{md5}";
                    back?.Invoke(true, result);
                }
        }
    }

    /// <summary>
    /// Writes each component with two decimals in invariant culture, for example "1.50,2.00,-3.25";
    /// StringToVector3 reads this format back and loses any precision past two decimals.
    /// </summary>
    public static string Vector3ToString(Vector3 position)
    {
        return string.Format("{0},{1},{2}", position.x.ToString("f2", CultureInfo.InvariantCulture), position.y.ToString("f2", CultureInfo.InvariantCulture),
            position.z.ToString("f2", CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Null or empty input gives Vector3.zero and parts that don't parse become 0; input with fewer
    /// than three comma-separated parts throws.
    /// </summary>
    public static Vector3 StringToVector3(string s)
    {
        if (string.IsNullOrEmpty(s))
            return Vector3.zero;
        var pos = s.Split(',');
        float.TryParse(pos[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x);
        float.TryParse(pos[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y);
        float.TryParse(pos[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var z);
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// Takes the ceiling of gold/10000 and caps it at 5: 15000 gives "signInIcon2", 60000 gives
    /// "signInIcon5" and 0 gives "signInIcon0".
    /// </summary>
    public static string GetGoldIconPath(int gold)
    {
        var icon = Mathf.CeilToInt(gold / 10000.0f) ;
        icon = icon > 5 ? 5 : icon;
        return $"signInIcon{icon}";
    }

    /// <summary>
    /// Checks only the reachability type Unity reports, not whether a server answers.
    /// </summary>
    public static bool CheckNetworkOk()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// A null or destroyed config returns null through Unity's bool conversion. Otherwise every
    /// field is copied, and weight is set to -1 when isHolder is true.
    /// </summary>
    public static SkillSelectConfig getClonedConfig(SkillSelectConfig config, bool isHolder = false)
    {
        SkillSelectConfig result = null;
        if (config)
        {
            result = new SkillSelectConfig();
            result.weight = config.weight;
            if (isHolder)
            {
                result.weight = -1;
            }

            result.enhanceType = config.enhanceType;
            result.subWeightSmall = config.subWeightSmall;
            result.subWeightBig = config.subWeightBig;
            result.addSmallMin = config.addSmallMin;
            result.addSmallMax = config.addSmallMax;
            result.addBigMin = config.addBigMin;
            result.addBigMax = config.addBigMax;
            result.enhanceDes = config.enhanceDes;
            result.enhanceFormatStr = config.enhanceFormatStr;
            result.randomResult = config.randomResult;
        }

        return result;
    }
}
