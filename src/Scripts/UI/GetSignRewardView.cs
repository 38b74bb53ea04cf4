/*
 * Shows the rewards for a sign-in day, or a fixed gold bonus when shown with type Vide. args[0] is
 * the view type. For types other than Vide, args[1] is the day index whose SignInConfig supplies
 * the lottery text, the gold text and the gold icon. Closing after a SignLottery or SignShard
 * claim reopens this same view as Vide when both SignInDataMgr flags are set.
 */
using G.Model;
using G.UI;
using UnityEngine;
using UnityEngine.UI;

public class GetSignRewardView : BaseView
{
    private Button btnClose;

    public Image imgLottery;
    public Text txtLottery;
    public Image imgGold;
    public Text txtGold;
    public Image imgShard;
    public Text txtShard;

    private GetSignRewardViewType type;

    private void Awake()
    {
        btnClose = transform.Find("btnClose").GetComponent<Button>();
    }

    protected override void onFirst()
    {
        PointerClickListener.Get(btnClose.gameObject).onClick = OnCloseClick;
    }

    protected override void onShow(params object[] args)
    {
        // The gold icon stays hidden until its sprite finishes loading; each LoadImage callback
        // reactivates it.
        imgGold.gameObject.SetActive(false);
        type = (GetSignRewardViewType)args[0];
        if (type == GetSignRewardViewType.Vide)
        {
            ShowVide();
            return;
        }

        int index = (int)args[1];
        ShowSignReward(index);
    }

    private void ShowVide()
    {
        // The Vide reward is gold only, so the lottery and shard widgets are hidden.
        imgLottery.gameObject.SetActive(false);
        txtLottery.gameObject.SetActive(false);
        imgShard.gameObject.SetActive(false);
        txtShard.gameObject.SetActive(false);
        txtGold.text = "金币 x" + Utils.NumToAdvancedChinese(5000);
        LoadImage("signInIcon1", imgGold, () =>
        {
            imgGold.SetNativeSize();
            imgGold.gameObject.SetActive(true);
        });
    }

    private void ShowSignReward(int dayIndx)
    {
        SignInConfig signInConfig = SignInDataMgr.Instance.GetSignInConfig(dayIndx);
        // The text is cleared first so that a day without a lottery reward shows nothing rather
        // than the previous day's text.
        txtLottery.text = "";
        if (signInConfig.RewadLottery > 0)
        {
            txtLottery.text = $"抽奖机会x{signInConfig.RewadLottery}";
        }
       
        txtGold.text = "金币 x" + Utils.NumToAdvancedChinese(signInConfig.RewardGold);
        // The icon index uses integer division. For example, 30000 gives signInIcon3, 9999 gives
        // signInIcon0, and 50000 gives signInIcon5; anything above 50000 is capped at signInIcon5.
        if (signInConfig.RewardGold< 50001)
        {
            LoadImage($"signInIcon{signInConfig.RewardGold/10000}", imgGold, () =>
            {
                imgGold.SetNativeSize();
                imgGold.gameObject.SetActive(true);
            });
        }
        else
        {
            LoadImage("signInIcon5", imgGold, () =>
            {
                imgGold.SetNativeSize();
                imgGold.gameObject.SetActive(true);
            });
        }
    }

    private void OnCloseClick(GameObject go)
    {
        if (type == GetSignRewardViewType.SignLottery||
            type == GetSignRewardViewType.SignShard)//普通领取后 需要弹出
        {
            if (SignInDataMgr.Instance.IsVide && SignInDataMgr.Instance.IsVideOk)
            {
                UIManager.Instance.CloseTopView();
                // The reopened view has type Vide, so its own close takes the final else branch
                // and cannot chain again.
                UIManager.Instance.ShowUIViewByDef(PanelDef.GetSignRewardView,CanvasLayerOption.UIEffect,null,GetSignRewardViewType.Vide);
            }
            else
            {
                UIManager.Instance.CloseTopView();
            }
        }
        else
        {
            UIManager.Instance.CloseTopView();
        }
    }
}
