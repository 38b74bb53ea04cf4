/*
 * Shows the privacy agreement prompt as two panels. View 1 is the first request and view 2 is the
 * follow-up shown after a decline. Agreeing on either panel records which panel was active, tells
 * PlayerInfo, and closes the view. Links on both panels open the agreement and policy pages
 * through DataStatistics.
 */
using G.Model;
using G.UI;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class PrivacyAgreementView : BaseView
{
    public GameObject goView1;
    public GameObject goView2;

    public Button btnAgree1;
    public Button btnAgree2;

    public Text txtAgreement1;
    public Text txtAgreement2;
    public Text txtPivacy1;
    public Text txtPivacy2;

    public Text txtUnagree;
    public Text txtKnow;

    /// <summary>
    /// Counts declines for this instance; it is not reset in onShow.
    /// </summary>
    int tagCount;

	private void Start()
	{
		PointerClickListener.Get(txtAgreement1.gameObject).onClick = OnAgreementClick;
		PointerClickListener.Get(txtAgreement2.gameObject).onClick = OnAgreementClick;

		PointerClickListener.Get(txtPivacy1.gameObject).onClick = OnPivacyClick;
		PointerClickListener.Get(txtPivacy2.gameObject).onClick = OnPivacyClick;

		//button;
		PointerClickListener.Get(btnAgree1.gameObject).onClick = OnBtnAgreeClick;
		PointerClickListener.Get(btnAgree2.gameObject).onClick = OnBtnAgreeClick;

		PointerClickListener.Get(txtUnagree.gameObject).onClick = OnUnagreeClick;
		PointerClickListener.Get(txtKnow.gameObject).onClick = OnKnowClick;
	}

    protected override void onShow(params object[] args)
    {
        // Every show starts on the first panel.
        goView1.SetActive(true);
        goView2.SetActive(false);
    }

	private void OnAgreementClick(GameObject go)
	{
		F.MonoSingleton<DataStatistics>.Instance.OpenWebPage_U2A("http://cdn.example/web_site/archers_war/user_agreement.html");
	}

	private void OnPivacyClick(GameObject go)
	{
		F.MonoSingleton<DataStatistics>.Instance.OpenWebPage_U2A("http://cdn.example/web_site/archers_war/privacy_policy.html");
	}

	private void OnBtnAgreeClick(GameObject go)
	{
		// The event name depends on which panel was visible when agree was clicked.
		string agreeKey = goView1.activeSelf ? "privacy_agreement_agree_1" : "privacy_agreement_second_agree_1";
		F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", new[] {"event", agreeKey });
        Singleton<PlayerInfo>.Instance.AgreePrivacyAgreement();
		UIManager.Instance.CloseTopView(true);
	}

	private void OnUnagreeClick(GameObject go)
	{

		// The first three declines (tagCount 0, 1 and 2) switch to the second panel; the fourth
		// calls Application.Quit.
		if (tagCount < 3)
		{
			tagCount++;
			goView1.SetActive(false);
			goView2.SetActive(true);
			//"privacy_agreement_second_1"
			F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", new[] { "event", "privacy_agreement_second_1"});
        }
		else
		{
			Application.Quit();
		}
		//"privacy_agreement_refuse_1"

		F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", new[] {"event", "privacy_agreement_refuse_1" });
	}

	/// <summary>
	/// Returns from the second panel to the first without changing tagCount.
	/// </summary>
	private void OnKnowClick(GameObject go)
	{
		goView1.SetActive(true);
		goView2.SetActive(false);

		//"privacy_agreement_second_refuse_1"
		F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", new[] { "event", "privacy_agreement_second_refuse_1"});
	}
}
