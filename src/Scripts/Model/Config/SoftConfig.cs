/*
 * Editor-creatable asset holding an array of per-screen UI entries: name, numeric id, prefab path,
 * scale animation flag, background music, full-screen flag and whether stay time is recorded.
 * ConfigManager loads it under the UIViewConfig name.
 */
using System;

namespace  G.Model.Config{
    [UnityEngine.CreateAssetMenu(fileName = "UIViewConfig", menuName = "Config/UIViewConfigs")]
    public class UIViewConfigs : UnityEngine.ScriptableObject{
        public UIViewConfig[] uiViewConfigs;
    }

    [Serializable]
    public class UIViewConfig{
        [UnityEngine.Tooltip("界面名称")]
        public string name;

        [UnityEngine.Tooltip("界面序号")]
        public int id;

        [UnityEngine.Tooltip("界面prefab路径")]
        public string Path;

        [UnityEngine.Tooltip("打开时是否使用缩放动画1使用0不使用")]
        public bool ScaleAnim;

        [UnityEngine.Tooltip("界面的背景音乐")]
        public string BgMusic;

        [UnityEngine.Tooltip("是否是全屏")]
        public bool FullScreen;
        
        [UnityEngine.Tooltip("是否记录界面停留时间")]
        public bool stayTime;
        
    }
}
