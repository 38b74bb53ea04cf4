/*
 * Runs the startup entry screen. It reads the stored privacy-agreement flag and shows the
 * agreement view if it is unset, otherwise the tip view. Once agreed, Update counts jumpTimer down
 * and loads scene index 1 one time. The agreement and privacy texts open web pages, agreeing saves
 * through PlayerInfo and starts the countdown, and disagreeing quits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EntryView : MonoBehaviour
{
    public GameObject agreeView;
    public GameObject tipView;
    public GameObject goView;
    public Button btnAgree;
    public Text txtAgreement;
    public Text txtPivacy;
    public Text txtUnagree;
    /// <summary>
    /// Seconds to wait after agreement before the next scene loads.
    /// </summary>
    public float jumpTimer = 3;

    private int tagCount;
    /// <summary>
    /// Cleared when loading begins, so LoadSceneAsync is called only once.
    /// </summary>
    private bool checking = true;
    private bool isAgree;

    // Start is called before the first frame update
    void Start()
    {
        PointerClickListener.Get(txtAgreement.gameObject).onClick = OnAgreementClick;
        PointerClickListener.Get(txtPivacy.gameObject).onClick = OnPivacyClick;
        PointerClickListener.Get(btnAgree.gameObject).onClick = OnBtnAgreeClick;
        PointerClickListener.Get(txtUnagree.gameObject).onClick = OnUnagreeClick;
        // Read under key "IsPrivacyAgreement" in the "player" group.
        isAgree = Singleton<DataSaver>.Instance.FetchBoolData("IsPrivacyAgreement", new string[] { "player" });
        Debug.LogError("isAgree: " + isAgree);
        if (!isAgree)
        {
            agreeView.SetActive(true);
            tipView.SetActive(false);

        }
        else
        {
            agreeView.SetActive(false);
            tipView.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (checking && isAgree)
        {
            // Counts down by real frame time: at 60 frames per second the default 3 seconds lasts
            // about 180 frames.
            jumpTimer -= Time.deltaTime;
            if (jumpTimer <= 0)
            {
                checking = false;
                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(1);
            }
        }
    }

    private void OnAgreementClick(GameObject go)
    {
        F.MonoSingleton<DataStatistics>.Instance.OpenWebPage_U2A("http://cdn.gamestudio.example/web_site/archers_war/user_agreement.html");
    }
    private void OnPivacyClick(GameObject go)
    {
        F.MonoSingleton<DataStatistics>.Instance.OpenWebPage_U2A("http://cdn.gamestudio.example/web_site/archers_war/privacy_policy.html");
    }
    private void OnBtnAgreeClick(GameObject go)
    {
        Singleton<G.Model.PlayerInfo>.Instance.AgreePrivacyAgreement();
        // Setting isAgree lets Update start the countdown in this same session, without a restart.
        isAgree = true;
        agreeView.SetActive(false);
        tipView.SetActive(true);
    }
    private void OnUnagreeClick(GameObject go)
    {
        Application.Quit();
    }

}
