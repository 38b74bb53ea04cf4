/*
 * Runs a tutorial overlay with two modes. A tips guide highlights a copy of a UI element and
 * forwards the click to whatever lies beneath. Fight guides store their progress in saved player
 * data. Awake registers the static Instance and finds child images and texts by fixed names, Start
 * hides the overlay, and the Begin methods reactivate it. IsGameGuideIng and IsUpGradeGuid gate
 * the two modes; EndGameGuid clears the state, flushes saved data and runs the completion callback
 * set by the active Show method.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System;

/// <summary>
/// Keys under which fight guide progress is saved in the player data.
/// </summary>
public class GuideConstants
{
    public const string FightGuide1 = "FightGuide1";
    public const string FightGuide2 = "FightGuide2";
    public const string FightGuide3 = "FightGuide3";
}

public class GuideMgr : MonoBehaviour, IPointerClickHandler
{
    public static GuideMgr Instance { get; private set; }

    private string guideName = string.Empty;
    /// <summary>
    /// Step of the first fight guide, read from saved data; the guide ends once it passes 2.
    /// </summary>
    private int guideStep = 1;
    private Image imgBg;
    private Image imgMaskBox;

    private Transform gestureAperture;
    private Image imgGesture1;
    private Image imgGesture2;
    private Image imgAperture;

    public bool IsGameGuideIng { get; private set; }
    public bool IsUpGradeGuid { get; private set; }
    /// <summary>
    /// Set by each fight Show method and run once by EndGameGuid.
    /// </summary>
    private Action endGuideCb;

    private RectTransform tsfToast;
    private Text txtToast;
    private Image imgCdTime;
    private Text txtCdTime;

    /// <summary>
    /// Repeating countdown for the second fight guide, held in a field so it can unregister itself.
    /// </summary>
    Action cDAction;

    private Image imgToast;

    void Awake()
    {
        Instance = this;
        
        imgBg = transform.GetComponent<Image>();
        imgMaskBox = transform.Find("imgMaskBox").GetComponent<Image>();

        gestureAperture = transform.Find("GestureAperture");
        imgGesture1 = gestureAperture.Find("Gesture1").GetComponent<Image>();
        imgGesture2 = gestureAperture.Find("Gesture2").GetComponent<Image>();
        imgAperture = gestureAperture.Find("Aperture").GetComponent<Image>();

        tsfToast = transform.Find("Toast") as RectTransform;
        // Toast children are looked up only when Toast exists, yet the Show methods use them
        // without a check.
        if (tsfToast != null)
        {
            txtToast = tsfToast.Find("txtToast").GetComponent<Text>();
            imgCdTime = tsfToast.Find("imgCdTime").GetComponent<Image>();
            txtCdTime = tsfToast.Find("txtCdTime").GetComponent<Text>();
        }

        imgToast = transform.Find("imgToast").GetComponent<Image>();
    }

    void Start()
    {
        endGuideCb = null;
        cDAction = null;

        this.gameObject.SetActive(false);
    }

    #region Tips
    public void BeginTipsGuid()
    {
        // A running fight guide takes precedence, so the tips guide does not start while one is
        // active.
        if (!IsGameGuideIng)
        {
            imgBg.color = new Color32(0, 0, 0, 0);
            IsUpGradeGuid = true;
            gameObject.SetActive(true);
        }
    }

    public void ShowUpGradeGuid(RectTransform rectTransform, VoidDelegate @delegate)
    {
        // Does nothing unless BeginTipsGuid ran first.
        if (!IsUpGradeGuid)
            return;

        Utils.RemoveAllChild(imgMaskBox.transform);

        var imgMaskBoxTransform = imgMaskBox.rectTransform;
        imgMaskBoxTransform.sizeDelta = rectTransform.sizeDelta;

        Vector3 tagPosition = rectTransform.position;

        imgMaskBox.transform.position = tagPosition;
        gestureAperture.transform.position = tagPosition;
        imgAperture.transform.localPosition = new Vector3(62, -45, 0);

        gestureAperture.GetComponent<Animator>().enabled = true;
        gestureAperture.gameObject.SetActive(true);

        tsfToast.gameObject.SetActive(false);
        imgToast.gameObject.SetActive(false);

        // Clones the target and resets the copy to the mask box centre at unit scale, so the
        // highlight sits over the real element; the delegate becomes the copy's click handler.
        RectTransform targetCopy = GameObject.Instantiate(rectTransform, imgMaskBox.transform, true);
        targetCopy.sizeDelta = rectTransform.sizeDelta;
        targetCopy.localScale = Vector3.one;
        targetCopy.localPosition = Vector3.zero;

        PointerClickListener.Get(targetCopy.gameObject).onClick = @delegate;
    }

    public void EndTipsGuid()
    {
        if (IsUpGradeGuid)
        {
            IsUpGradeGuid = false;
            gameObject.SetActive(false);
            Utils.RemoveAllChild(imgMaskBox.transform);
        }
    }
    #endregion

    #region GameGuide
    void BeginGameGuid()
    {
        imgBg.color = new Color32(0, 0, 0, 130);
        IsGameGuideIng = true;
        gameObject.SetActive(true);
    }
    public bool IsNeedShowFightFirstGuide()
    {
        // The first guide is needed while its saved step is below 3; finishing it saves a step of
        // at least 3.
        return Singleton<DataSaver>.Instance.FetchIntData(GuideConstants.FightGuide1, "player") < 3;
    }
    public void ShowFightFirstGuide(Vector3 beginPos, Action completeCb)
    {
        BeginGameGuid();
        guideName = GuideConstants.FightGuide1;
        guideStep = Singleton<DataSaver>.Instance.FetchIntData(guideName, "player");

        gestureAperture.GetComponent<Animator>().enabled = false;

        imgGesture1.gameObject.SetActive(false);
        imgGesture2.gameObject.SetActive(false);
        imgToast.gameObject.SetActive(false);

        imgCdTime.gameObject.SetActive(false);
        txtCdTime.gameObject.SetActive(false);

        txtToast.text = "向人物后方拖动武器，瞄准射击";
        tsfToast.anchoredPosition = new Vector2(0, -365);
        tsfToast.gameObject.SetActive(true);
        
        gestureAperture.gameObject.SetActive(true);

        imgAperture.transform.position = beginPos;
        // Moves the aperture by (-230, -50) over 1.5 s and loops forever, until endGuideCb kills
        // the tween.
        Tweener twnMove = imgAperture.transform
            .DOBlendableLocalMoveBy(new Vector3(-230, -50, 0), 1.5f);
        twnMove?.SetLoops(-1);
        endGuideCb = () =>
        {
            twnMove?.Kill();
            completeCb?.Invoke();
        };
    }

    void CompleteFightFirstGuideStep()
    {
        // Progress is saved only when the step exceeds 2, so a guide left midway resumes from the
        // last saved value. For example, starting from 1, two calls reach 3, which is saved and
        // ends the guide.
        guideStep++;
        if (guideStep > 2)
        {
            Singleton<DataSaver>.Instance.CacheData(guideStep, GuideConstants.FightGuide1, "player");
            EndGameGuid();
        }
    }

    public bool IsNeedShowFightSecondGuide()
    {
        return !Singleton<DataSaver>.Instance.FetchBoolData(GuideConstants.FightGuide2, "player");
    }
    public void ShowFightSecondGuide(float skillCdTime, Action completeCb)
    {
        BeginGameGuid();
        guideName = GuideConstants.FightGuide2;

        imgToast.gameObject.SetActive(false);
        gestureAperture.gameObject.SetActive(false);

        tsfToast.anchoredPosition = new Vector2(0, 211);
        txtToast.text = "武器冷却中，耐心等待恢复";
        tsfToast.gameObject.SetActive(true);
        
        base.gameObject.SetActive(true);

        endGuideCb = () => {
            completeCb?.Invoke();
        };

        // Uses real time, so the countdown ignores timeScale; it runs one second past the cooldown
        // before ending.
        float tagTime = Time.realtimeSinceStartup;
        float delayTime = skillCdTime + 1;
        cDAction = () => {
            // With a 4 s cooldown, at 1 s elapsed the text shows 3 and the fill is 0.75. After 4 s
            // the countdown display hides, and at 5 s the timer unregisters, the guide is saved as
            // done and then ended.
            float atTime = skillCdTime - (Time.realtimeSinceStartup - tagTime);
            float delayAtTime = delayTime - (Time.realtimeSinceStartup - tagTime);
            if (delayAtTime <= 0)
            {
                Singleton<Scheduler>.Instance.UnRegTimer(cDAction);
                Singleton<DataSaver>.Instance.CacheData(true, guideName, "player");
                EndGameGuid();
            }
            else
            {
                txtCdTime.text = atTime.ToString("0.#");
                imgCdTime.fillAmount = atTime / skillCdTime;
            }

            txtCdTime.gameObject.SetActive(atTime > 0);
            imgCdTime.gameObject.SetActive(atTime > 0);
        };
        // Repeats every 0.1 s until the callback unregisters itself.
        Singleton<Scheduler>.Instance.AddTimer(cDAction, 0.1f, true);
    }

    public void CompleteFightGuideStep()
    {
        if (IsGameGuideIng)
        {
            // Only the first fight guide advances on player actions; the second ends from its
            // timer.
            if (guideName == GuideConstants.FightGuide1)
            {
                CompleteFightFirstGuideStep();
            }
        }
    }

    void EndGameGuid()
    {
        guideName = string.Empty;
        guideStep = 0;
        IsGameGuideIng = false;
        gameObject.SetActive(false);
        // Flushes cached progress before the callback runs, so completion handlers see the saved
        // state.
        Singleton<DataSaver>.Instance.Flush();
        endGuideCb?.Invoke();
    }
    #endregion

    public void OnPointerClick(PointerEventData eventData)
    {
        if (IsUpGradeGuid)
        {
            // Forwards submit and click to the UI under the pointer, then closes the tips overlay.
            PassEvent(eventData, ExecuteEvents.submitHandler);
            PassEvent(eventData, ExecuteEvents.pointerClickHandler);
            EndTipsGuid();
        }
    }

    private void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function)
    where T : IEventSystemHandler
    {
        // Raycasts every UI object under the pointer and executes the event on each one except the
        // current raycast target, which is the object that received this click.
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(data, results);
        GameObject current = data.pointerCurrentRaycast.gameObject;
        for (int i = 0; i < results.Count; i++)
        {
            if (current != results[i].gameObject)
            {
                ExecuteEvents.Execute(results[i].gameObject, data, function);
            }
        }
    }

}
