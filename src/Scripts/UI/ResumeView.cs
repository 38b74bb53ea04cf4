/*
 * Shows a five-second countdown offering to resume. The callback given to SetOnEndAction receives
 * true when the resume button is pressed. It receives false when the close button is pressed or
 * the countdown runs out.
 */
using G.Model;
using UnityEngine;
using UnityEngine.UI;
using G.UI;
using DG.Tweening;
using System;
using F.Commercial;
using F;

public class ResumeView : BaseView
{
    /// <summary>
    /// Starts just above five so the first frame shows 5: CeilToInt(5.01) is 6, which the clamp
    /// cuts to 5.
    /// </summary>
    private float waitDuration = 5.01f;
    System.Action<bool> onEndAction;
    Button btnClose;
    Button btnResume;
    Text textTime;
    Color colorTime;
    bool stateWathcing;// 记录广告播放状态

    void Awake()
    {
        btnClose = transform.Find("Button_close").GetComponent<Button>();
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(Close);

        textTime = transform.Find("Effect_offset/Text_time").GetComponent<Text>();
        // The prefab's text color is kept so OnEnable can undo the red applied near the end of the
        // countdown.
        colorTime = textTime.color;

        btnResume = transform.Find("Button_resume").GetComponent<Button>();
        btnResume.onClick.AddListener(WatchVideo);

        DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "show_resume_view");
    }

    public void SetOnEndAction(System.Action<bool> onEnd)
    {
        onEndAction = onEnd;
    }

    void OnEnable()
    {
        // Reset on every enable so a reused view restarts the full countdown with its original
        // color.
        stateWathcing = false;
        waitDuration = 5.01f;
        textTime.color = colorTime;
    }

    void Update()
    {
        if (stateWathcing)
            return;

        if (waitDuration >= 0)
        {
            // With the ceiling below, a remaining 2.4 seconds shows "3" and is already red.
            if (waitDuration < 3)
                textTime.color = Color.red;

            textTime.text = Mathf.Clamp(Mathf.CeilToInt(waitDuration), 0, 5) + "";
            waitDuration -= Time.deltaTime;
        }
        else
        {
            // Once the timer is negative, this branch runs instead of the countdown: the callback
            // gets false, then the timeout event is sent.
            Close();
            DataStatistics.Instance.SendToAndroidJsonData_U2A("path_tools", "event", "resume_timeout");
        }
    }

    void WatchVideo()
    {
        UIManager.Instance.CloseViewById((int)PanelDef.ResumeView);
        if (onEndAction != null)
            onEndAction(true);
    }

    void Close()
    {
        if (onEndAction != null)
            onEndAction(false);

        UIManager.Instance.CloseViewById((int)PanelDef.ResumeView);
    }

    void OnApplicationFocus(bool focus)
    {
    }
}
