/*
 * Daily chest panel. It shows how many chests remain, from PlayerInfo.UserRewardCount, and asks
 * PlayerInfo to grant one when Receive is pressed. The count text is refreshed on show and on
 * every UserRewardUpdate notice.
 */
using G.Model;
using G.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 每日宝箱界面：每天可领取 10 次，每次 1 万金币
/// </summary>
public class UserRewardView : BaseView
{
    private Text txtCount;
    private Button btnReceive;
    private Button btnClose;

    private void Awake()
    {
        txtCount = transform.Find("txtCount").GetComponent<Text>();
        btnReceive = transform.Find("btnReceive").GetComponent<Button>();
        btnClose = transform.Find("btnClose").GetComponent<Button>();
    }

    protected override void onFirst()
    {
        PointerClickListener.Get(btnReceive.gameObject).onClick = OnReceiveClick;
        PointerClickListener.Get(btnClose.gameObject).onClick = OnCloseClick;
    }

    protected override void RegistEvent()
    {
        Singleton<Notification>.Instance.RegistNotice("UserRewardUpdate", AcceptEvent);
    }

    protected override void RemoveEvent()
    {
        Singleton<Notification>.Instance.RemoveNotice("UserRewardUpdate", AcceptEvent);
    }

    private void AcceptEvent(string messageName, object[] content)
    {
        Refresh();
    }

    protected override void onShow(params object[] args)
    {
        base.onShow(args);
        Refresh();
    }

    private void Refresh()
    {
        int count = PlayerInfo.Instance.UserRewardCount;
        // A count of zero or below shows the all-claimed text.
        txtCount.text = count > 0 ? $"今日还可领取 {count} 个宝箱" : "今日宝箱已领完，请明天再来";
    }

    private void OnReceiveClick(GameObject go)
    {
        // The text is not updated here; it changes only through Refresh, on show or on a
        // UserRewardUpdate notice.
        PlayerInfo.Instance.ReceivedUserReward();
    }

    private void OnCloseClick(GameObject go)
    {
        UIManager.Instance.CloseTopView();
    }
}
