/*
 * Shows a message by creating a new Text object on the System canvas layer in built-in Arial,
 * which is destroyed after the given seconds (two by default).
 */
using G.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 屏幕上方的短暂文字提示（联网提示等）
/// </summary>
public static class ToastTips
{
    public static void TipToast(string tipText, float seconds = 2f)
    {
        var go = new GameObject(PanelDef.Panel_toast_tip.ToString());
        go.transform.SetParent(UIManager.Instance.GetCanvasLayer(CanvasLayerOption.System).transform, false);
        var text = go.AddComponent<Text>();
        text.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        text.text = tipText;
        Object.Destroy(go, seconds);
    }
}
