/*
 * Treasure hunt panel. It labels each child of Prizes from the treasure hunt config with the same
 * index, shows the hunt count, and runs a hunt through TreasureHuntDataMgr with OnHuntComplete as
 * the callback. Gold and lottery results open GetTreasureHuntView. Hero results call AddHero, and
 * the resulting AddHero notice is turned into GetNewHeroView by AcceptEvent only when the panel
 * was opened with origin Main.
 */
using G.Model;
using G.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 夺宝界面
/// </summary>
public class TreasureHuntView : BaseView
{
    public enum TreasureHuntViewOrigin
    {
        Main,
        HeroSelect
    }

    private Button btnClose;
    private Button btnHunt;
    private Text txtHuntCount;
    private Transform prizes;

    /// <summary>
    /// Set from the first show argument; it decides whether this view or the opener shows a new
    /// hero.
    /// </summary>
    private TreasureHuntViewOrigin origin;

    private void Awake()
    {
        btnClose = transform.Find("btnClose").GetComponent<Button>();
        btnHunt = transform.Find("btnHunt").GetComponent<Button>();
        txtHuntCount = transform.Find("txtHuntCount").GetComponent<Text>();
        prizes = transform.Find("Prizes");
    }

    protected override void onFirst()
    {
        PointerClickListener.Get(btnClose.gameObject).onClick = OnCloseClick;
        PointerClickListener.Get(btnHunt.gameObject).onClick = OnHuntClick;
    }

    protected override void onShow(params object[] args)
    {
        base.onShow(args);
        // args[0] must be a boxed TreasureHuntViewOrigin; an empty array or another type throws
        // here.
        origin = (TreasureHuntViewOrigin)args[0];
        RefreshPrizes();
        Refresh();
    }

    protected override void RegistEvent()
    {
        Singleton<Notification>.Instance.RegistNotice("AddHero", AcceptEvent);
    }

    // 从英雄界面打开时，由英雄界面弹出获得英雄
    private void AcceptEvent(string messageName, object[] content)
    {
        if (origin == TreasureHuntViewOrigin.Main)
        {
            UIManager.Instance.ShowUIViewByDef(PanelDef.GetNewHeroView, CanvasLayerOption.Overlay, null, content);
        }
    }

    private void RefreshPrizes()
    {
        // The number of Prizes children sets how many configs are read, starting at index 0.
        for (int i = 0; i < prizes.childCount; i++)
        {
            TreasureHuntConfig config = TreasureHuntDataMgr.Instance.GetTreasureHuntConfig(i);
            Transform item = prizes.GetChild(i);
            Text txtName = item.Find("txtName").GetComponent<Text>();
            // Other prize types leave the name text as it is in the layout, but the icon is still
            // loaded.
            switch (config.TeasureHuntType)
            {
                case TreasureHuntType.Gold:
                    txtName.text = "金币x" + Utils.NumToAdvancedChinese(config.Value);
                    break;
                case TreasureHuntType.Lottory:
                    txtName.text = "抽奖机会x" + config.Value;
                    break;
                case TreasureHuntType.hero:
                    txtName.text = HeroDataMgr.Instance.GetHeroConfig(config.Value).name;
                    break;
            }
            LoadImage(config.Path, item.Find("imgIcon").GetComponent<Image>());
        }
    }

    private void Refresh()
    {
        // Refreshed on show and after every hunt, before the reward is shown.
        txtHuntCount.text = $"已夺宝{TreasureHuntDataMgr.Instance.HuntCount}次";
    }

    private void OnHuntClick(GameObject go)
    {
        OnTreasureHunt();
    }

    public void OnTreasureHunt()
    {
        TreasureHuntDataMgr.Instance.TreasureHunt(OnHuntComplete);
    }

    public void OnTreasureHuntTest(int index)
    {
        // Same flow as OnTreasureHunt, but the prize index is given by the caller.
        TreasureHuntDataMgr.Instance.TreasureHuntTest(index, OnHuntComplete);
    }

    private void OnHuntComplete(TreasureHuntConfig config, int index)
    {
        Refresh();
        switch (config.TeasureHuntType)
        {
            case TreasureHuntType.Gold:
            case TreasureHuntType.Lottory:
                // Gold and lottery share one result view and differ only in its type argument; the
                // value and config ID are passed on.
                var viewType = config.TeasureHuntType == TreasureHuntType.Gold
                    ? GetTreasureHuntView.GetTreasureHuntViewType.Coin
                    : GetTreasureHuntView.GetTreasureHuntViewType.Lottery;
                UIManager.Instance.ShowUIViewByDef(PanelDef.GetTreasureHuntView, CanvasLayerOption.UIEffect, null,
                    viewType, config.Value, config.Id);
                break;
            case TreasureHuntType.hero:
                // No view is opened here; the new hero view comes from the AddHero notice handled
                // in AcceptEvent.
                HeroDataMgr.Instance.AddHero(config.Value, RewardHeroGetWayType.Exchange);
                break;
        }
    }

    private void OnCloseClick(GameObject go)
    {
        UIManager.Instance.CloseTopView();
    }

    protected override void RemoveEvent()
    {
        Singleton<Notification>.Instance.RemoveNotice("AddHero", AcceptEvent);
    }
}
