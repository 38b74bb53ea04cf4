/*
 * Failure popup whose message depends on the origin passed as the first show argument. BuyHero
 * gets the not-enough-gold purchase text, and any other origin gets the upgrade text; the button
 * closes the top view.
 */
using G.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 升级/购买失败界面
/// </summary>
public class UpgradeUnsuccessfulView : BaseView
{
    public enum UpgradeUnsuccessfulViewOrigin
    {
        BuyHero,
        Upgrade
    }

    private Text txtTip;
    private Button btnClose;

    private void Awake()
    {
        txtTip = transform.Find("txtTip").GetComponent<Text>();
        btnClose = transform.Find("btnClose").GetComponent<Button>();
    }

    protected override void onFirst()
    {
        PointerClickListener.Get(btnClose.gameObject).onClick = OnCloseClick;
    }

    protected override void onShow(params object[] args)
    {
        // A missing first argument, or one that is not this enum, throws.
        var origin = (UpgradeUnsuccessfulViewOrigin)args[0];
        txtTip.text = origin == UpgradeUnsuccessfulViewOrigin.BuyHero
            ? "金币不足，无法购买该英雄"
            : "无法升级：已达最高等级或金币不足";
    }

    private void OnCloseClick(GameObject go)
    {
        UIManager.Instance.CloseTopView();
    }
}
