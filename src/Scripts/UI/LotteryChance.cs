/*
 * Offers an extra lottery chance in exchange for watching an ad. onShow fills the message from
 * args[0] and, if given, takes a source tag from args[1] that suffixes the statistics events. The
 * Open button registers an ad result listener, requests the ad and reports the click. A successful
 * result grants one chance, swaps the window for the congratulation panel and wires its two
 * buttons. The close button reports a different event depending on whether an ad succeeded.
 */
using DG.Tweening;
using F;
using F.Commercial;
using G.UI;
using UnityEngine;
using UnityEngine.UI;

public class LotteryChance : BaseView
{
    private Transform lotteryChance;
    private Transform congratulationChance;
    private Transform windowsBg;
    private Transform tranClose;
    private Text lotteryText;
    /// <summary>
    /// Set only after a successful ad; it chooses which close event is sent.
    /// </summary>
    private bool isResult = false;

    void Awake()
    {
        lotteryChance = transform;
        InitObject();
        InitEvent();
    }
    protected override void onShow(params object[] args)
    {
        string name = args[0] as string;
        lotteryText.text = "恭喜" + name + "成功";
        if(args.Length > 1)
        {
            string src = args[1] as string;
            eventName = src;
            DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "show_red_packet_" + src);
        }
    }
    private void InitObject()
    {
        congratulationChance = transform.Find("congratulation_chance");
        windowsBg = transform.Find("Windows_bg");
        tranClose = transform.Find("lottery_close");
        lotteryText = transform.Find("Windows_bg/upgrade").GetComponent<Text>();
    }

    private void OnEnable()
    {
        
    }
    /// <summary>
    /// Stays empty unless onShow received a second argument, so event names then end right after
    /// their prefix.
    /// </summary>
    private string eventName = "";
    private void InitEvent()
    {
        var openBtn = lotteryChance.Find("Windows_bg/Open").GetComponent<Button>();
        // Pulses the button by 0.2 on each axis over one second, back and forth with no end.
        openBtn.transform.DOBlendableScaleBy(new Vector3(0.2f, 0.2f, 0.2f), 1f).SetLoops(-1, LoopType.Yoyo);
        openBtn.onClick.AddListener(() =>
        {
            // Listener and request both use ad id 402020; a true result maps to "success",
            // anything else to "fail".
            CommercialEventManager.Instance.RegisterAdListener("402020", (isOk) =>
            {
                OnOpenLotteryWatchVideoOver(isOk == true ? "success" : "fail", eventName);
            });
            DataStatistics.Instance.RequestAd(402020);
            DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "open_red_packet_" + eventName);
        });

        var closeBtn = tranClose.GetComponent<Button>();
        closeBtn.onClick.AddListener(() =>
        {
            UIManager.Instance.CloseTopView(true);

            if(isResult)
            {
                DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "close_red_packet_success" + eventName);
            }
            else
            {
                DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "close_red_packet" + eventName);
            }
        });
    }


    private void OnOpenLotteryWatchVideoOver(string parame,string src="")
    {
        // A "fail" result changes nothing, leaving the window and its Open button as they were.
        if ("success".Equals(parame))
        {
            isResult = true;
            DataStatistics.Instance.AddLotteryChance(1);
            windowsBg.gameObject.SetActive(false);
            congratulationChance.gameObject.SetActive(true);
            DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "show_red_packet_success_" + src);

            var goMainBtn = congratulationChance.Find("Button_get").GetComponent<Button>();
            // Listeners are cleared first so repeated successes do not stack duplicate handlers.
            goMainBtn.onClick.RemoveAllListeners();
            goMainBtn.onClick.AddListener(() =>
            {
                UIManager.Instance.CloseViewById((int)PanelDef.LotteryChance, true);
                DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "click_know_red_packet_success_"+src);
            });

            var lotteryBtn = congratulationChance.Find("Button_go").GetComponent<Button>();
            lotteryBtn.onClick.RemoveAllListeners();
            lotteryBtn.onClick.AddListener(() =>
            {
                // Starts the lottery through DataStatistics before closing this view by its panel
                // id.
                DataStatistics.Instance.GoLottery_U2A();

                UIManager.Instance.CloseViewById((int)PanelDef.LotteryChance, true);
                DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "click_go_lottery_red_packet_success_"+ eventName);
            });
        }
    }
}
