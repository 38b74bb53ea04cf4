/*
 * Shows the seven-day sign-in panel. It draws each day's card from SignInDataMgr's configs and
 * per-day states. It handles today's sign-in, make-up sign-ins and the hero reward. Opening the
 * view calls Refresh. The "AddDay" notice also calls Refresh, and "AddHero" opens the new-hero
 * view. Each click handler updates SignInDataMgr and PlayerInfo, calls Refresh and may open
 * GetSignRewardView. State lives in the SignInDataMgr singleton, so the view only mirrors it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using F;
using F.Commercial;
using G.Model;
using G.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class SevenDaySignInView : BaseView
{
    /// <summary>
    /// One card per day in order; index i is day i + 1, and the last card uses a separate shard
    /// layout.
    /// </summary>
    public List<GameObject> goList = new List<GameObject>();
    private Button btnClose;
    public Image imgGou;
    // 签到按钮
    public Button btnSignIn;
    public Button btnCompensate; //补偿按钮
    public Button btnVide;
    public Button btnSignIned;
    private void Awake()
    {
        btnClose = transform.Find("btnClose").GetComponent<Button>();
    }

    protected override void onFirst()
    {
        // Handlers are bound through PointerClickListener, which replaces any earlier onClick
        // rather than adding to it.
        PointerClickListener.Get(btnClose.gameObject).onClick = OnCloseClick;
        PointerClickListener.Get(btnSignIn.gameObject).onClick = OnSignInClick;
        PointerClickListener.Get(btnCompensate.gameObject).onClick = OnCompensateClick;
        PointerClickListener.Get(btnSignIned.gameObject).onClick = OnSignInedClick;
    }

    protected override void onShow(params object[] args)
    {
        base.onShow(args);
        DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "show_signIn_1");
        // OnPopUp runs only while IsPopUped is false, so showing the view again does not repeat
        // it.
        if (!Singleton<SignInDataMgr>.Instance.IsPopUped)
        {
            Singleton<SignInDataMgr>.Instance.OnPopUp();
        }
        Refresh();
    }

    protected override void RegistEvent()
    {
        // These subscriptions are paired with RemoveNotice in RemoveEvent using the same names and
        // handler.
        Singleton<Notification>.Instance.RegistNotice("AddDay", AcceptEvent);
        Singleton<Notification>.Instance.RegistNotice("AddHero", AcceptEvent);
    }

    private void AcceptEvent(string messageName, object[] content)
    {
        // "AddHero" forwards its payload to the new-hero view; the only other registered notice,
        // "AddDay", redraws the cards.
        if (messageName == "AddHero")
        {
            UIManager.Instance.ShowUIViewByDef(PanelDef.GetNewHeroView, CanvasLayerOption.Overlay, null, content);
        }
        else
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        RefreshItem();
        imgGou.gameObject.SetActive(Singleton<SignInDataMgr>.Instance.IsVide);
        bool signIn = Singleton<SignInDataMgr>.Instance.GetToDaySignIned();
        bool isActiveAndVide = Singleton<SignInDataMgr>.Instance.GetIsOnMainViewJump(); ;

        // The make-up button needs both today's sign-in done and GetIsOnMainViewJump true. The
        // sign-in and signed-in buttons are exact opposites, so one of them is always visible.
        btnCompensate.gameObject.SetActive(signIn && isActiveAndVide);
        btnSignIn.gameObject.SetActive(!signIn);
        btnSignIned.gameObject.SetActive(signIn);
    }

    void RefreshItem()
    {
        for (int i = 0; i < goList.Count; i++)
        {
            // Tweens from an earlier refresh are killed before the scale and alpha are reset, so
            // looping tweens do not stack on repeated refreshes.
            goList[i].transform.DOKill();
            goList[i].transform.localScale = Vector3.one;
            int day = (i + 1);
            Text txtDay = goList[i].transform.Find("txtDay").GetComponent<Text>();
            // The day label is built from ChaniStrNum at index i, which needs at least as many
            // entries as goList.
            txtDay.text = "第" + Utils.ChaniStrNum[i] + "天";
            SignInConfig config = Singleton<SignInDataMgr>.Instance.GetSignInConfig(day);
            Text txtGold = goList[i].transform.Find("txtGold").GetComponent<Text>();
            // Hero rewards show a fixed hero name instead of a gold amount.
            if (config.type == SignRewardType.Hero)
            {
                txtGold.text = "王母娘娘";
            }
            else
            {
                txtGold.text = Utils.NumToAdvancedChinese(config.RewardGold);
            }
            // The state code chooses the visuals: 1 dims the card and shows the received marks, 2
            // shows the make-up mark with a dimmed icon, and 3 gets the pulsing highlight and
            // rotating ring. Any other value draws the card at full alpha.
            int signInState = Singleton<SignInDataMgr>.Instance.GetSignInState(i);

            Image imgSlect = goList[i].transform.Find("imgSlect").GetComponent<Image>();
            imgSlect.gameObject.SetActive(signInState == 3);
            imgSlect.DOKill();
            // Alpha is set back to 1 after DOKill so the yoyo fade starts from full opacity and
            // swings between 1 and 0.5 every 2 seconds.
            imgSlect.SetAlpha(1);
            if (signInState == 3)
            {
                imgSlect.DOFade(0.5f, 2).SetLoops(-1, LoopType.Yoyo);
            }
            goList[i].transform.Find("received").gameObject.SetActive(signInState == 1);
            goList[i].transform.Find("imgReceived").GetComponent<Image>().gameObject.SetActive(signInState == 1);
            // Every card except the last uses the full layout; with seven cards, days 1–6 go here
            // and day 7 takes the shard branch.
            if (day < goList.Count)
            {
                Image imgIcon = goList[i].transform.Find("imgIcon").GetComponent<Image>();
                CanvasGroup lottery = goList[i].transform.Find("lottery").GetComponent<CanvasGroup>();
                Image imgLottery = lottery.transform.Find("imgLottery").GetComponent<Image>();
                Text txtLotteryNum = lottery.transform.Find("txtLotteryNum").GetComponent<Text>();
                Text txtLotteryGold = lottery.transform.Find("txtLotteryGold").GetComponent<Text>();
                Image imgCompensate = goList[i].transform.Find("imgCompensate").GetComponent<Image>();
                Image imgGuangquan = goList[i].transform.Find("imgGuangquan").GetComponent<Image>();
                imgGuangquan.transform.DOKill();
                imgGuangquan.transform.localEulerAngles = Vector3.zero;
                if (signInState == 3)
                {
                    // Turns the ring by -180 degrees over 10 seconds and repeats without end; the
                    // earlier DOKill and angle reset stop turns from building up.
                    imgGuangquan.transform.DOLocalRotate(new Vector3(0, 0, -180), 10).SetLoops(-1);
                }
                imgGuangquan.gameObject.SetActive(signInState == 3);
                imgCompensate.gameObject.SetActive(signInState == 2);
                switch (signInState)
                {
                    case 1:
                        txtDay.SetAlpha(0.33f);
                        txtGold.SetAlpha(0.33f);
                        imgLottery.SetAlpha(0.33f);
                        lottery.alpha = 0.33f;
                        imgIcon.SetAlpha(0.33f);
                        break;
                    case 2:
                        txtDay.SetAlpha(1);
                        txtGold.SetAlpha(1);
                        imgLottery.SetAlpha(0.33f);
                        lottery.alpha = 1f;
                        imgIcon.SetAlpha(0.33f);
                        break;
                    default:
                        txtDay.SetAlpha(1);
                        txtGold.SetAlpha(1);
                        imgLottery.SetAlpha(1);
                        lottery.alpha = 1;
                        imgIcon.SetAlpha(1);
                        break;
                }
                txtLotteryNum.text = string.Format("抽奖机会x{0}", config.RewadLottery);
                txtLotteryGold.text = Utils.NumToAdvancedChinese(config.RewardGold);
                // These two conditions are complements for a whole-number lottery count. A card
                // with lottery chances that is not a hero shows the lottery group. Any other card
                // shows the plain gold text.
                txtGold.gameObject.SetActive(config.RewadLottery < 1 || config.type == SignRewardType.Hero);
                lottery.gameObject.SetActive(config.RewadLottery > 0 && config.type != SignRewardType.Hero);

            }
            else
            {
                Text txtLotteryNum = goList[i].transform.Find("txtLotteryNum").GetComponent<Text>();
                CanvasGroup Shard = goList[i].transform.Find("Shard").GetComponent<CanvasGroup>();
                CanvasGroup Lottery = goList[i].transform.Find("Lottery").GetComponent<CanvasGroup>();
                // The lottery count on the last card appears only when IsReceieveShard is set;
                // otherwise it is blank.
                txtLotteryNum.text = Singleton<SignInDataMgr>.Instance.IsReceieveShard ? string.Format("抽奖机会x{0}", config.RewadLottery) : "";

                if (signInState == 1)
                {
                    txtDay.SetAlpha(0.33f);
                    txtGold.SetAlpha(0.33f);
                    txtLotteryNum.SetAlpha(0.33f);
                    Lottery.alpha = 0.33f;
                    Shard.alpha = 0.33f;
                }
                else
                {
                    txtDay.SetAlpha(1f);
                    txtGold.SetAlpha(1f);
                    txtLotteryNum.SetAlpha(1f);
                    Lottery.alpha = 1f;
                    Shard.alpha = 1f;
                }
                // The last card always shows the fixed 100000 gold, matching the amount
                // OnSignInClick grants in its shard branch.
                txtGold.text = Utils.NumToAdvancedChinese(100000L);
                Shard.gameObject.SetActive(true);
                Lottery.gameObject.SetActive(false);
            }

        }
    }

    private void OnSignInClick(GameObject go)
    {
        // GetIsRewardShard fills day through ref; the -1 start value means nothing happens unless
        // it writes a positive day.
        int day = -1;
        bool isReceieveShard = Singleton<SignInDataMgr>.Instance.GetIsRewardShard(ref day);
        SignInConfig config = Singleton<SignInDataMgr>.Instance.GetSignInConfig(day);
        if (day > 0 && !Singleton<SignInDataMgr>.Instance.GetIsReceieved(day))
        {
            DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "signIn_click_", "day", day.ToString(), "vide", Singleton<SignInDataMgr>.Instance.IsVide.ToString());
            if (isReceieveShard)
            {
                // In the shard branch, SendSeverReceieveShard is handed to SetLastSignInTime as
                // its callback, and the gold is a fixed 100000 instead of config.RewardGold.
                Singleton<SignInDataMgr>.Instance.SetLastSignInTime(day, SendSeverReceieveShard);
                //领取碎片，金币
                if (config.type != SignRewardType.Hero)
                {
                    Singleton<PlayerInfo>.Instance.AddGold(100000, viewId);
                    UIManager.Instance.ShowUIViewById((int)PanelDef.GetSignRewardView, CanvasLayerOption.UIEffect, null, GetSignRewardViewType.SignShard, day);
                }
            }
            else
            {
                Singleton<SignInDataMgr>.Instance.SetLastSignInTime(day, null);
                //领取金币，抽奖机会
                if (config.type != SignRewardType.Hero)
                {
                    UIManager.Instance.ShowUIViewById((int)PanelDef.GetSignRewardView, CanvasLayerOption.UIEffect, null, GetSignRewardViewType.SignLottery, day);
                    Singleton<PlayerInfo>.Instance.AddGold(config.RewardGold, viewId);
                }
            }
            DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "signIn_success", "day", day.ToString(), "vide", Singleton<SignInDataMgr>.Instance.IsVide.ToString());
            // Redrawing before SignInVide marks the day as signed before any hero flow or reward
            // view opens.
            Refresh();
            SignInVide(config);
        }
    }

    private void ReceievedHero(SignInConfig config)
    {
        // Non-hero configs fall through with no effect, so callers can pass any config here.
        if (config.type == SignRewardType.Hero)
        {
            // Hero id 11 is checked first. If it is already owned, the reward is converted to
            // config.RewardGold, and the toast text does not read that value.
            if (Singleton<HeroDataMgr>.Instance.GetIsHasHero(11))
            {
                Singleton<PlayerInfo>.Instance.AddGold(config.RewardGold, (int)PanelDef.SevenDaySignInView);
                ToastTips.TipToast("已经拥有王母娘娘英雄，直接兑换成5万金币", 2f);
                // The Vide reward view opens only when both IsVide and IsVideOk are set. This
                // check happens in both the owned and the newly added case.
                if (Singleton<SignInDataMgr>.Instance.IsVide && Singleton<SignInDataMgr>.Instance.IsVideOk)
                {
                    UIManager.Instance.ShowUIViewByDef(PanelDef.GetSignRewardView, CanvasLayerOption.UIEffect, null, GetSignRewardViewType.Vide);
                }
            }
            else
            {
                // The reward view opens from AddHero's completion callback, so it appears only
                // after the hero grant finishes.
                Singleton<HeroDataMgr>.Instance.AddHero(11, RewardHeroGetWayType.SignIn, 1, null, () =>
                {
                    if (Singleton<SignInDataMgr>.Instance.IsVide && Singleton<SignInDataMgr>.Instance.IsVideOk)
                    {
                        UIManager.Instance.ShowUIViewByDef(PanelDef.GetSignRewardView, CanvasLayerOption.UIEffect, null, GetSignRewardViewType.Vide);
                    }
                    return;
                });
            }
        }
    }

    private void OnSignInedClick(GameObject go)
    {
        ToastTips.TipToast("今日已签到，请明天再来吧", 3f);
    }

    private void SignInVide(SignInConfig config)
    {
        ReceievedHero(config);
    }


    private void SendSeverReceieveShard()
    {
        // The request runs as a coroutine on this view, so the callback needs the view's
        // GameObject to stay active until the request returns.
        StartCoroutine(Utils.RequestPixelPaint("pixel_paint_100", "signin_price", (isOk, strErr) =>
        {
            if (isOk)
            {
                // The cards are redrawn before SetReceieveShardData is called.
                Refresh();
                Singleton<SignInDataMgr>.Instance.SetReceieveShardData();
            }
            else
            {
                // On failure only a log and a toast happen; no shard data is stored.
                Debug.Log(strErr);
                ToastTips.TipToast("网络信号较弱，请稍后再试", 2f);
            }
        }));
    }

    private void OnCompensateClick(GameObject go)
    {
        // The make-up day comes from SignInDataMgr. It is marked signed before its config is read,
        // and then the hero grant and redraw follow.
        int day = Singleton<SignInDataMgr>.Instance.GetCompensateSignInDay();
        Singleton<SignInDataMgr>.Instance.SetCompensateSignIn(day);
        SignInConfig config = Singleton<SignInDataMgr>.Instance.GetSignInConfig(day);
        ReceievedHero(config);
        Refresh();
        // Hero make-ups are handled by ReceievedHero above, so the make-up reward view opens only
        // for non-hero days.
        if (config.type != SignRewardType.Hero)
        {
            UIManager.Instance.ShowUIViewById((int)PanelDef.GetSignRewardView, CanvasLayerOption.UIEffect, null, GetSignRewardViewType.Compensate, day);
        }
    }

    private void OnVideClick(GameObject go)
    {
        Singleton<SignInDataMgr>.Instance.IsVide = !Singleton<SignInDataMgr>.Instance.IsVide;
        imgGou.gameObject.SetActive(Singleton<SignInDataMgr>.Instance.IsVide);
    }
    private void OnCloseClick(GameObject go)
    {
        UIManager.Instance.CloseTopView();
    }

    protected override void RemoveEvent()
    {
        Singleton<Notification>.Instance.RemoveNotice("AddDay", AcceptEvent);
        Singleton<Notification>.Instance.RemoveNotice("AddHero", AcceptEvent);
        // The null check on CommercialEventManager.Instance lets this teardown run even when that
        // manager is gone.
        if (CommercialEventManager.Instance != null)
        {
            CommercialEventManager.Instance.UnRegisterAdListener(402013.ToString());
            CommercialEventManager.Instance.UnRegisterAdListener(402012.ToString());
        }

    }

}
