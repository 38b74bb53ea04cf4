/*
 * Loads game configuration ScriptableObjects and serves them by name. LoadAllConfig fills the
 * bundle path maps, stores the completion callback and starts one Addressables load per single
 * config and one label load per config list. Each load raises configNum, and when the cached
 * single and list entries together reach that count, the completion callback fires once and is
 * cleared. CheckServerConfigCache can instead fetch an asset bundle, cache it on disk keyed by a
 * PlayerPrefs timestamp, and refill both caches from it, falling back to the local loads on any
 * failure. Callbacks registered per name fire as each config arrives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using F;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace  G.Model.Config{
    public class ConfigManager : Singleton<ConfigManager> {
        /// <summary>
        /// Holds single configs by name, filled by LoadConfig or from the bundle. List configs are
        /// kept separately in configListCache by label.
        /// </summary>
        private readonly Dictionary<string, ScriptableObject> configCache = new Dictionary<string, ScriptableObject>();
        private readonly Dictionary<string, List<ScriptableObject>> configListCache = new Dictionary<string, List<ScriptableObject>>();

        /// <summary>
        /// Maps config name to its lowercased asset path in the downloaded bundle. The list map
        /// holds path prefixes that get a 1-based index and ".asset" appended.
        /// </summary>
        private Dictionary<string, string> configLoadFromAbMap = new Dictionary<string, string>();
        private Dictionary<string, string> configsLoadFromAbMap = new Dictionary<string, string>();
        /// <summary>
        /// Number of loads started. It is compared against the number of filled cache entries to
        /// tell when all loads have finished.
        /// </summary>
        private int configNum;
        private Action loadAllcompelet;
        /// <summary>
        /// Set once all local loads finish, so later LoadLocalConfig calls do nothing.
        /// </summary>
        private bool isLoadLocalConfig;

        private bool isLoadConfigFromLocal = true;
        /// <summary>
        /// Sent as the "version" field of the server request.
        /// </summary>
        public string configVersionNum = "2";

        /// <summary>
        /// The maps are filled first because the bundle refill reads them. The callback is stored
        /// before loading so the completion check can see it.
        /// </summary>
        public void LoadAllConfig(Action _loadAllcompelet){
            InitConfigAbLoadMap();
            loadAllcompelet = _loadAllcompelet;
            LoadLocalConfig();
        }

        private void LoadLocalConfig(){
            // Returns at once only if a full local load has already completed.
            if (isLoadLocalConfig) return;
            // Nine loads start here, so from a fresh start configNum reaches 9, and completion
            // fires when five single entries and four list entries are cached.
            LoadConfig<UIViewConfigs>(ControlConfig.UIViewConfig);
            LoadConfig<SignInConfigs>(ControlConfig.SignInConfig);
            LoadConfig<HeroConfigs>(ControlConfig.heroConfigName);
            LoadConfig<HitConfig>(ControlConfig.hitConfigName);
            LoadConfig<HitConfig>(ControlConfig.unhitConfigName);
            LoadListConfigByLabel<LevelGroupConfig>(ControlConfig.levelConfigName);
            LoadListConfigByLabel<InteractiveObjectConifg>(ControlConfig.interactiveObjectConfig);
            LoadListConfigByLabel<SkillSelectConfig>(ControlConfig.skillSelectConfig);
            LoadListConfigByLabel<SkillSelectConfig>(ControlConfig.skillSelectPauseConfig);
        }

        private void InitConfigAbLoadMap(){
            // Lowercased full asset paths, used as names for LoadAsset on the downloaded bundle.
            configLoadFromAbMap[ControlConfig.UIViewConfig] = "Assets/Config/UIViewConfig.asset".ToLower();
            configLoadFromAbMap[ControlConfig.SignInConfig] = "Assets/Config/SignInConfig.asset".ToLower();
            configLoadFromAbMap[ControlConfig.heroConfigName] = "Assets/Config/HeroConfig.asset".ToLower();
            configLoadFromAbMap[ControlConfig.hitConfigName] = "Assets/Config/HitConfig.asset".ToLower();
            configLoadFromAbMap[ControlConfig.unhitConfigName] = "Assets/Config/UnHitConfig.asset".ToLower();
            // List entries are prefixes. OnConfigDataLoad appends 1, 2, 3 and so on plus ".asset",
            // for example levelgroupconfig_1.asset.
            configsLoadFromAbMap[ControlConfig.levelConfigName] = "Assets/Config/__LevelGroupRoot/LevelGroupConfig_".ToLower();
            configsLoadFromAbMap[ControlConfig.interactiveObjectConfig] =
                "Assets/Config/__InteractiveObjectConfig/InteractiveObjectConifg_".ToLower();
            configsLoadFromAbMap[ControlConfig.skillSelectConfig] = "Assets/Config/__SkillSelect/SkillSelectConfig_".ToLower();
            configsLoadFromAbMap[ControlConfig.skillSelectPauseConfig] =
                "Assets/Config/__SkillPauseSelect/SkillSelectConfig_".ToLower();
        }

        private void LoadConfig<T>(string configName) where T : ScriptableObject{
            // Each started load adds one to the total that completion is compared against.
            ++configNum;
            AssetLoader.Instance.LoadAssetASyncByAddressable(configName, (T result, AsyncOperationHandle loadHandle) =>{
                // Dictionary.Add throws if the name is already cached, for example when the same
                // config is loaded twice.
                configCache.Add(configName, result);
                TryCallOnLoadCompletAction(configName);
                // Example: after four of five singles and all four lists, 4 + 4 = 8 < 9 and
                // nothing fires. The ninth arrival makes it 9 and completes the load.
                if (loadAllcompelet != null && (configCache.Count + configListCache.Count >= configNum)){
                    OnLoadAllConfig();
                }
            });
        }

        private void LoadListConfigByLabel<T>(string cfgName) where T : ScriptableObject{
            ++configNum;
            // Loads every asset carrying the label. The null per-asset callback means only the
            // whole result is handled.
            Addressables.LoadAssetsAsync<T>(cfgName, null).Completed += backResult =>{
                var configlist = new List<ScriptableObject>();
                foreach (var vo in backResult.Result){
                    configlist.Add(vo);
                }

                // Assigned with the indexer, so a repeated label overwrites the entry instead of
                // throwing.
                configListCache[cfgName] = configlist;
                TryCallOnLoadCompletAction(cfgName);
                if (loadAllcompelet != null && (configCache.Count + configListCache.Count >= configNum)){
                    OnLoadAllConfig();
                }
            };
        }

        private void OnLoadAllConfig(){
            // The callback is cleared after it runs, so it runs once; the null check in the
            // loaders then stops repeats.
            isLoadLocalConfig = true;
            loadAllcompelet();
            loadAllcompelet = null;
        }

        private void TryCallOnLoadCompletAction(string cfgName){
            // Only one callback per name is kept, and it stays registered after firing, so it runs
            // again on each later load of that name, including the bundle refill.
            if (actionCallBacks.ContainsKey(cfgName)){
                var call = actionCallBacks[cfgName];
                if (call != null)
                    call();
            }
        }

        public void RegistOnConfigLoadCallBack(string cfgName, Action callBack){
            // Replaces any earlier callback registered for the same name.
            actionCallBacks[cfgName] = callBack;
        }

        private readonly Dictionary<string, Action> actionCallBacks = new Dictionary<string, Action>();

        public T GetConfig<T>(string configName) where T : ScriptableObject{
            // Returns null when the name is missing or the stored object is not a T.
            if (configCache.TryGetValue(configName, out var result)) return result as T;
            return null;
        }

        /// <summary>
        /// Always returns a new list, empty for an unknown label. Entries that are not T become
        /// null.
        /// </summary>
        public List<T> GetListConfigByLabel<T>(string cfgName) where T : ScriptableObject{
            var list = new List<T>();
            if (configListCache.ContainsKey(cfgName))
                foreach (var vo in configListCache[cfgName])
                    list.Add(vo as T);
            return list;
        }

        private string ezCfgCache_;

        /// <summary>
        /// Reads the text file from Resources on first use. If it is missing or empty, every access
        /// tries again.
        /// </summary>
        private string ezCfgCache{
            get{
                if (string.IsNullOrEmpty(ezCfgCache_)){
                    LoadEzConifg(ControlConfig.ezCfgFileName);
                }

                return ezCfgCache_;
            }
        }

        private void LoadEzConifg(string cfgName){
            var ezCfge = Resources.Load<TextAsset>(cfgName);
            if (ezCfge){
                ezCfgCache_ = ezCfge.text;
                // Fires any callback registered under the file name once its text is read.
                TryCallOnLoadCompletAction(cfgName);
            }
        }

        /// <summary>
        /// 获取测试结果
        /// </summary>
        public bool GetEzTestState(int index = 0){
            // The index picks one line of the file. That line needs at least three comma-separated
            // fields, which are trimmed and passed to DataStatistics; for example, index 1 with a
            // second line "a, b, c" queries a, b and c.
            if (!string.IsNullOrEmpty(ezCfgCache)){
                var values = ezCfgCache.Split('\n');
                for (var i = 0; i < values.Length; i++){
                    if (index == i){
                        var vos = values[i].Split(',');
                        if (vos.Length > 2){
                            // Only the exact, case-sensitive string "true" counts as on. A missing
                            // or short line gives false.
                            return "true".Equals(DataStatistics.Instance.GetEzValue(vos[0].Trim(), vos[1].Trim(), vos[2].Trim()));
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 获取测试结果
        /// </summary>
        public string GetEzTestResult(int index = 0){
            // Uses the same line and field rules as GetEzTestState, but returns the raw value.
            if (!string.IsNullOrEmpty(ezCfgCache)){
                var values = ezCfgCache.Split('\n');
                for (var i = 0; i < values.Length; i++){
                    if (index == i){
                        var vos = values[i].Split(',');
                        if (vos.Length > 2){
                            return DataStatistics.Instance.GetEzValue(vos[0].Trim(), vos[1].Trim(), vos[2].Trim());
                        }
                    }
                }
            }

            // Returns an empty string when the line is missing or has fewer than three fields.
            return string.Empty;
        }

        /// <summary>
        /// Overwrites the cooldown on every hero's skill data in the cached config. Nothing happens
        /// if the hero config is not yet cached or has no entries.
        /// </summary>
        internal void SetSkillCDDuration(float duration){
            var configs = GetConfig<HeroConfigs>(ControlConfig.heroConfigName);
            if (!configs) return;
            if (configs.heroConfigs == null || configs.heroConfigs.Length == 0) return;
            foreach (var heroConfig in configs.heroConfigs){
                heroConfig.skillData.skillCDInterval = duration;
            }
        }

        public ConfigManager(){
        }

        /// <summary>
        /// PlayerPrefs key holding the create_time of the last downloaded bundle.
        /// </summary>
        private string timeStampKey = "config_time_stamp";
        private string serverConfigCache = "config_file_name";

        private void CheckServerConfigCache(){
            // Key and value pairs in sequence, sent with the request. The token comes from
            // DataStatistics.
            var post = new string[]{"_token", DataStatistics.Instance.GetToken(),
                "current_version", "1",
                "version", configVersionNum,
                "type", "sheshou"
            };
            HttpRequestUtil.Instance.Requset(ControlConfig.configUrl,
                (bool ok, byte[] jsonData) => {
                    if (ok){
                        try{
                            string jsonString = Encoding.UTF8.GetString(jsonData);
                            var js = MyJson.MyJson.Parse(jsonString) as MyJson.JsonNode_Object;
                            var msgKey = "err_msg";
                            var msgResult = "result";
                            // Only an err_msg of "OK" counts as success. Anything else falls back
                            // to the local loads.
                            if (js.ContainsKey(msgKey) &&
                                "OK".Equals(((MyJson.JsonNode_ValueString) js[msgKey]).ToString())
                            ){
                                var jsData = (MyJson.JsonNode_Object) js[msgResult];
                                var configLoadUrl = ((MyJson.JsonNode_ValueString)jsData["zip"]).ToString();
                                var conFigTimeStamp = ((MyJson.JsonNode_ValueString) jsData["create_time"]).ToString();
                                var fromCacheTimeStamp = PlayerPrefs.GetString(timeStampKey);
                                
                                // A timestamp equal to the stored one means the file on disk is
                                // current. It is read from persistentDataPath under the URL's file
                                // name, and a missing file falls back to the local configs.
                                if (conFigTimeStamp.Equals(fromCacheTimeStamp)){
                                    var fileName = Path.GetFileName(configLoadUrl);
                                    var path = Path.Combine(Application.persistentDataPath, fileName);
                                    if (File.Exists(path)){
                                        var dataBytes = File.ReadAllBytes(path);
                                        OnConfigDataLoad(dataBytes);
                                    }
                                    else{
                                        LoadLocalConfig();
                                    }
                                }
                                else{
                                    HttpRequestUtil.Instance.Requset(configLoadUrl, (bool downloaded, byte[] data) =>{
                                        if (downloaded){
                                            // The file is written and the timestamp saved only
                                            // after a successful download, so a failed download
                                            // leaves the previous cache as it was.
                                            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, Path.GetFileName(configLoadUrl)), data);
                                            PlayerPrefs.SetString(timeStampKey, conFigTimeStamp);
                                            OnConfigDataLoad(data);
                                        }
                                        else{
                                            Debug.LogError("load config error ,use local config:" + configLoadUrl);
                                            LoadLocalConfig();
                                        }
                                    });
                                }
                            }else{
                                LoadLocalConfig();
                                Debug.LogError("Back code error ,use local config"+jsonString);
                            }
                        }
                        catch (Exception e){
                            // Any parse or cast error, for example a missing result field, ends in
                            // the local fallback.
                            Debug.LogError("Parese fail , use local config , exception:" + e);
                            LoadLocalConfig();
                        }
                    }
                    else{
                        Debug.LogError("Request LoadServerConfig fail ,use local config");
                        LoadLocalConfig();
                    }
                }, "GET", true, null, post);
        }
        public AssetBundle configAb;

        private void OnConfigDataLoad(byte[] data){
            try{
                // Both caches are cleared before refilling, so the bundle replaces everything
                // loaded locally. A null bundle leaves the caches untouched.
                configAb = AssetBundle.LoadFromMemory(data);
                if (configAb != null){
                    configCache.Clear();
                    configListCache.Clear();
                    foreach (var kpv in configLoadFromAbMap){
                        var cfg = configAb.LoadAsset<ScriptableObject>(kpv.Value);
                        // A config missing from the bundle is left out of the cache, but its
                        // callback still fires.
                        if (cfg){
                            configCache[kpv.Key] = cfg;
                        }

                        TryCallOnLoadCompletAction(kpv.Key);
                    }

                    foreach (var kpv in configsLoadFromAbMap){
                        // Loads index 1, 2, 3 and so on until the first missing asset, so a gap
                        // ends the list; files 1, 2 and 4 yield two entries. The list is created
                        // before the null check, so a label with no assets still gets an empty
                        // list.
                        for ( var i = 1 ; i < Int32.MaxValue ; i++){
                            var path = $"{kpv.Value}{i}.asset";
                            var cfg = configAb.LoadAsset<ScriptableObject>(path);
                            if (!configListCache.ContainsKey(kpv.Key)){
                                configListCache[kpv.Key] = new List<ScriptableObject>();
                            }
                            if (cfg == null) break;
                            configListCache[kpv.Key].Add(cfg);
                        }
                        TryCallOnLoadCompletAction(kpv.Key);
                    }

                    // Completion here neither clears the callback nor sets isLoadLocalConfig.
                    loadAllcompelet?.Invoke();
                }
            }
            catch (Exception e){
                Debug.LogError(e);
            }
        }
    }
}
