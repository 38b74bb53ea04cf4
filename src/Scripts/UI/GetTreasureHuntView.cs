/*
 * Reward popup for a treasure hunt, showing either gold or lottery chances. onShow reads the type,
 * the amount and an id from args. Refresh grants the reward immediately and shows its amount and
 * icon. Receiving sends two analytics events and closes the view. The double-reward path registers
 * an ad listener and then requests the ad; only a successful result grants the same amount again
 * and closes with a toast.
 */
using System;
using F.Commercial;
using G.Model;
using G.UI;
using UnityEngine;
using UnityEngine.UI;

public class GetTreasureHuntView : BaseView
{
    private Image imgIcon;
    private Text txtCoin;
    private Button BtnDoubleReceive;
    private Text txtReceive;

    /// <summary>
    /// Coin is 1 and Lottery is therefore 2; this integer is what the analytics events send as
    /// "reward".
    /// </summary>
    public enum GetTreasureHuntViewType
    {
        Coin=1,
        Lottery
    }

    private GetTreasureHuntViewType type;

    private int coinNum;

    private int mId;

    private void Awake()
    {
        imgIcon = transform.Find("Canvas/imgCoin").GetComponent<Image>();
        txtCoin = transform.Find("Canvas/txtCoin").GetComponent<Text>();
        BtnDoubleReceive = transform.Find("Canvas/btnDoubleReceive").GetComponent<Button>();
        txtReceive = transform.Find("Canvas/txtReceive").GetComponent<Text>();
    }

    protected override void onFocus()
    {
        // The handlers are bound in onFocus by plain assignment, so refocusing replaces them
        // rather than stacking duplicates.
        PointerClickListener.Get(txtReceive.gameObject).onClick = OnReceive;
        PointerClickListener.Get(BtnDoubleReceive.gameObject).onClick = OnReceive;
    }

    protected override void onShow(params object[] args)
    {
        Canvas canvas = transform.Find("Canvas").GetComponent<Canvas>();
        RectTransform rect = canvas.transform as RectTransform;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = UiAnchor.UpperRight;
        rect.anchoredPosition = Vector2.zero;
        rect.sizeDelta = Vector2.zero;

        type = (GetTreasureHuntViewType) args[0];
        // Convert.ToInt32 accepts any convertible numeric argument, unlike the unboxing cast used
        // for the type.
        coinNum = Convert.ToInt32(args[1]);
        mId = Convert.ToInt32(args[2]);
        Refresh();
    }

    private void Refresh()
    {
        switch (type)
        {
            case GetTreasureHuntViewType.Coin:
                txtCoin.text = "金币x" + Utils.NumToAdvancedChinese(coinNum);
                txtReceive.text = "普通领取";
                // The reward is credited here on show, so it is kept even if the player never
                // presses a button.
                PlayerInfo.Instance.AddGold(coinNum, viewId);
                LoadImage(Utils.GetGoldIconPath(coinNum), imgIcon, () =>
                {
                    imgIcon.SetNativeSize();
                });
                break;
            case GetTreasureHuntViewType.Lottery:
                txtCoin.text = "抽奖机会x" + Utils.NumToAdvancedChinese(coinNum);
                txtReceive.text = "";
                DataStatistics.Instance.AddExchangeCount(coinNum);
                LoadImage("signCard", imgIcon, () =>
                {
                    imgIcon.SetNativeSize();
                });
                break;
        }

        // The receive text is hidden for every type once the reward is shown; a hidden object
        // receives no pointer clicks.
        txtReceive.gameObject.SetActive(false);
    }

    private void OnReceive(GameObject go)
    {
        DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "treasureHunt_reward", "reward",((int)type).ToString());
        DataStatistics.Instance.SendToAndroidJsonData_U2A("treasure_hunt", "event", "treasure_normal_get_clk", "treasure_id", mId.ToString());
        UIManager.Instance.CloseTopView();
    }

    private void OnDoubleReceiveClick(GameObject go)
    {
        DataStatistics.Instance.SendToAndroidJsonData_U2A("treasure_hunt", "event", "treasure_double_get_clk", "treasure_id", mId.ToString());
        DataStatistics.Instance.SendToAndroidData_U2A("event-treasurebox_double_click");
        // The same ad id is used to register the listener and to request the ad.
        int treasureDoubleId = 402058;
        // The listener is registered before RequestAd so that it is in place when the result
        // arrives.
        CommercialEventManager.Instance.RegisterAdListener(treasureDoubleId.ToString(), (isOk) =>
        {
            if (isOk)
            {
                // This grants coinNum a second time; together with the grant in Refresh, the
                // player ends with double the amount.
                switch (type)
                {
                    case GetTreasureHuntViewType.Coin:
                        PlayerInfo.Instance.AddGold(coinNum, viewId);
                        break;
                    case GetTreasureHuntViewType.Lottery:
                        DataStatistics.Instance.AddExchangeCount(coinNum);
                        break;
                }
                // The view closes only when isOk is true; a failed ad leaves the popup open.
                DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "treasureHunt_reward_double", "reward",((int)type).ToString());
                UIManager.Instance.CloseTopView();
                ToastTips.TipToast($"双倍奖励已领取",2);
            }
        });
        DataStatistics.Instance.RequestAd(treasureDoubleId);
    }

}
