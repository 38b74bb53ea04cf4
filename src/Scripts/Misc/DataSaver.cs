/*
 * Keeps player data as an in-memory JSON object tree, loaded from a file under the persistent data
 * path when the singleton is constructed and written back only when Flush is called. Each
 * CacheData and Fetch call takes a key plus an optional chain of parent names, which GetNode walks
 * from the root, creating missing levels. Fetch methods return 0, false or an empty string for
 * absent keys. ClearCache deletes the file and empties the tree.
 */
using System.IO;
using System.Text;
using MyJson;
using UnityEngine;

public class DataSaver : Singleton<DataSaver>
{
    private JsonNode_Object dataRoot;
    StringBuilder sb = new StringBuilder();

    private string _saveFilePath;
    string fileName = "player_data_cache.json";

    /// <summary>
    /// The combined path is built on first use and reused afterwards.
    /// </summary>
    string saveFilePath
    {
        get
        {
            if (string.IsNullOrEmpty(_saveFilePath))
                _saveFilePath = Path.Combine(Application.persistentDataPath, fileName);
            return _saveFilePath;
        }
    }

    public DataSaver()
    {
        if (dataRoot == null)
        {
            TryLoadOrInitData();
        }
    }

    /// <summary>
    /// A missing file, empty text, a parse exception or a root that is not a JSON object all end
    /// with dataRoot set to a new empty object.
    /// </summary>
    private void TryLoadOrInitData()
    {
        //✔检查存档文件是否存在
        if (File.Exists(saveFilePath))
        {
            var json = File.ReadAllText(saveFilePath);
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    dataRoot = MyJson.MyJson.Parse(json) as JsonNode_Object;
                }
                catch (System.Exception)
                {
                }
                if (dataRoot == null)
                {
                    dataRoot = new JsonNode_Object();
                }
            }
            else
            {
                dataRoot = new JsonNode_Object();
            }
        }
        else
        {
            dataRoot = new JsonNode_Object();
        }
    }

    public void CacheData(string dataValue, string keyName, params string[] depthNodes)
    {
        var node = GetNode(depthNodes);
        node[keyName] = new JsonNode_ValueString(dataValue);
    }

    public void CacheData(double dataValue, string keyName, params string[] depthNodes)
    {
        var node = GetNode(depthNodes);
        node[keyName] = new JsonNode_ValueNumber(dataValue);
    }

    /// <summary>
    /// Booleans are stored as number nodes and read back through AsBool in FetchBoolData.
    /// </summary>
    public void CacheData(bool dataValue, string keyName, params string[] depthNodes)
    {
        var node = GetNode(depthNodes);
        node[keyName] = new JsonNode_ValueNumber(dataValue);
    }

    public string FetchStringData(string dataKey, params string[] depthNodes)
    {
        var node = GetNode(depthNodes);
        if (!node.ContainsKey(dataKey))
        {
            return "";
        }

        return (node[dataKey] as JsonNode_ValueString).AsString();
    }

    public int FetchIntData(string dataKey, params string[] depthNodes)
    {
        var node = GetNode(depthNodes);
        if (!node.ContainsKey(dataKey))
        {
            return 0;
        }

        // The cast truncates toward zero, so a stored 2.9 reads back as 2.
        return (int)(node[dataKey] as JsonNode_ValueNumber).AsDouble();
    }

    public float FetchFloatData(string dataKey, params string[] depthNodes)
    {
        var node = GetNode(depthNodes);
        if (!node.ContainsKey(dataKey))
        {
            return 0f;
        }

        return (float)(node[dataKey] as JsonNode_ValueNumber).AsDouble();
    }

    public bool FetchBoolData(string dataKey, params string[] depthNodes)
    {
        var node = GetNode(depthNodes);
        if (!node.ContainsKey(dataKey))
        {
            return false;
        }

        return (node[dataKey] as JsonNode_ValueNumber).AsBool();
    }

    public bool UnContainsKey(string dataKey, params string[] depthNodes)
    {
        var node = GetNode(depthNodes);
        return !node.ContainsKey(dataKey);
    }

    public void Flush()
    {
        if (dataRoot != null)
        {
            sb.Clear();
            // Serialises the whole tree with indentation 2 into the reused builder.
            dataRoot.ConvertToStringWithFormat(sb, 2);
            var data = sb.ToString();

            // FileMode.Create truncates an existing file, so each flush replaces the whole save
            // file.
            using (var fileStream = File.Open(saveFilePath, FileMode.Create))
            {
                var bytes = System.Text.Encoding.UTF8.GetBytes(data);
                fileStream.Write(bytes, 0, bytes.Length);
            }
        }
    }

    /// <summary>
    /// Example: GetNode("player", "stats") returns root["player"]["stats"], adding an empty object
    /// for either level that is absent; with no names it returns the root. Fetch methods and
    /// UnContainsKey use it too, so reads can add empty levels to the tree.
    /// </summary>
    JsonNode_Object GetNode(params string[] nodeDepth)
    {
        JsonNode_Object ret = dataRoot;
        if (nodeDepth != null && nodeDepth.Length > 0)
        {
            for (int index = 0; index < nodeDepth.Length; index++)
            {
                var keyValue = nodeDepth[index];
                if (!ret.ContainsKey(keyValue))
                {
                    ret[keyValue] = new JsonNode_Object();
                }

                ret = ret[keyValue] as JsonNode_Object;
            }
        }

        return ret;
    }
    /// <summary>
    /// 清除数据
    /// </summary>
    public void ClearCache()
    {
        if (File.Exists(saveFilePath))
        {
            File.Delete(saveFilePath);
        }
        // The new empty tree is written to disk only on the next Flush.
        dataRoot = new JsonNode_Object();
    }
}
