/*
 * Drives the main home screen: it shows the player's name and the current hero's head icon and
 * Spine animation, and opens the other panels from its buttons. Awake finds the child controls by
 * path, onFirst binds click handlers, and onShow refreshes the sign-in, treasure hunt and reward
 * box buttons and then the player and hero display. Notices registered in RegistEvent go through
 * AcceptEvent, which restarts button animations or opens the sign-in view and then calls Refresh.
 * While the view has focus, Update tracks touches so that 20 seconds without one starts an upgrade
 * guide, and it keeps a hand effect pinned to a hero bone each frame.
 */
using G.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using F;
using G.Model;
using MyJson;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

/// <summary>
/// MainViewSelectLevel 主界面，主要功能： 主角展示、主角选择、关卡信息展示
/// </summary>
public class MainView : BaseView
{
    /// <summary>
    /// 玩家头像
    /// </summary>
    private Image imgHead;

    /// <summary>
    /// 玩家名称
    /// </summary>
    private Text txtName;

    /// <summary>
    /// 英雄spine
    /// </summary>
    private SkeletonGraphic skeletonGraphicHero;
    /// <summary>
    /// 切换角色按钮
    /// </summary>
    private Button btnSelectHero;
    /// <summary>
    /// 宝箱按钮
    /// </summary>
    private Button btnReasureBox;

    /// <summary>
    /// 排行按钮
    /// </summary>
    private Button btnRank;
    /// <summary>
    /// 关卡界面按钮
    /// </summary>
    private Button btnCheckpoint;
    /// <summary>
    /// 设置按钮
    /// </summary>
    private Button btnOption;
    /// <summary>
    ///  话费抽奖按钮
    /// </summary>
    private Button mBtnPhoneReward;
    /// <summary>
    /// 签到按钮
    /// </summary>
    private Button btnSignIn;
    /// <summary>
    /// 签到上的感叹号
    /// </summary>
    private Image imgExclamation;
    /// <summary>
    /// 是否初始化签到模块
    /// </summary>
    private bool isSignInInit;
    /// <summary>
    /// 宝藏按钮
    /// </summary>
    private Button btnTreasureHunt;
    /// <summary>
    /// 前台标签
    /// </summary>
    private bool isFocus;
    /// <summary>
    /// 玩家点击屏幕的时间
    /// </summary>
    private float tagTime;
    /// <summary>
    /// 英雄特效
    /// </summary>
    private Spine.Bone handFxBone;

    /// <summary>
    /// Instance of the hero's bound effect, moved onto handFxBone's world position every frame in
    /// Update; it stays null until the asynchronous instantiate in InitSpineEffect completes.
    /// </summary>
    private GameObject handFxObject;

    private void Awake()
    {
        // 找到控件
        imgHead = transform.Find("imgHeadBg/imgHead").GetComponent<Image>();
        // Each path is relative to this view's transform, so renaming or moving a child in the
        // prefab makes Find return null and the GetComponent call throw here.
        txtName = transform.Find("imgHeadBg/txtName").GetComponent<Text>();
        skeletonGraphicHero = transform.Find("skeletonGraphicHero").GetComponent<SkeletonGraphic>();
        btnSelectHero = transform.Find("BottomLeft/btnHero").GetComponent<Button>();
        btnReasureBox = transform.Find("RightTop/btnRoot/btnReasureBox").GetComponent<Button>();
        btnRank = transform.Find("btnRank").GetComponent<Button>();
        btnCheckpoint = transform.Find("btnCheckpoint").GetComponent<Button>();
        btnOption = transform.Find("RightTop/btnOption").GetComponent<Button>();
        btnSignIn = transform.Find("RightTop/btnRoot/btnSignIn").GetComponent<Button>();
        imgExclamation = btnSignIn.transform.Find("Image").GetComponent<Image>();
        btnTreasureHunt = transform.Find("RightTop/btnRoot/btnTreasureHunt").GetComponent<Button>();

        // btnCoin is looked up but gets no handler, so no click on the coin area is bound.
        var btnCoin = transform.Find("RightTop/Coin/btnCoin").GetComponent<Button>();
        mBtnPhoneReward = transform.Find("phoneReward/btnReward").GetComponent<Button>();

        // The checkpoint glow is loaded once per view instance; its handle is recorded in
        // listHandle from the base view.
        F.AssetLoader.LoadAddressableAsync<GameObject>("ui_shouyewaifaguang", (AsyncOperationHandle<GameObject> handle) =>
        {
            listHandle.Add(handle);
            // Instantiate with worldPositionStays true keeps the prefab's world pose, so the next
            // line zeroes localPosition to centre the effect on the checkpoint button.
            var effectObj = UnityEngine.Object.Instantiate(handle.Result, btnCheckpoint.transform, true);
            effectObj.transform.localPosition = Vector3.zero;
            effectObj.SetActive(true);
            Utils.SetParticleRendererOrder(effectObj, 4);
        });
    }
    /// <summary>
    /// Resets the sign-in, focus and idle-timer state so the first onShow starts the server time
    /// request again and the idle timer starts from zero.
    /// </summary>
    protected override void OnInit()
    {
        isSignInInit = false;
        isFocus = false;
        tagTime = 0;
    }

    protected override void onFirst()
    {
        base.onFirst();

        // 点击事件绑定
        PointerClickListener.Get(mBtnPhoneReward.gameObject).onClick = OnLotteryClick;
        PointerClickListener.Get(btnRank.gameObject).onClick = OnRankClick;
        PointerClickListener.Get(skeletonGraphicHero.gameObject).onClick = OnSelectHeroClick;
        PointerClickListener.Get(btnSelectHero.gameObject).onClick = OnSelectHeroClick;
        PointerClickListener.Get(btnReasureBox.gameObject).onClick = OnTreasureBoxClick;
        PointerClickListener.Get(btnCheckpoint.gameObject).onClick = OnCheckpointClick;
        PointerClickListener.Get(btnOption.gameObject).onClick = OnOptionClick;
        PointerClickListener.Get(btnSignIn.gameObject).onClick = OnSignInClick;
        PointerClickListener.Get(btnTreasureHunt.gameObject).onClick = OnTreasureHuntClick;
        
        // Reports that the home page was opened; it runs only in onFirst, not on every show.
        DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "home_page");
    }

    protected override void onFocus()
    {
        base.onFocus();
        // Taking focus resets the idle timer, so the 20-second guide countdown in
        // CheckUpGradeGuide starts from the moment the view is focused.
        tagTime = Time.realtimeSinceStartup;
        isFocus = true;
    }

    /// <summary>
    /// 事件监听
    /// </summary>
    protected override void RegistEvent()
    {
        // UpdateGold and ChangeHero have no case in AcceptEvent, so for them only the common
        // Refresh call runs, which reloads the name, head icon and hero Spine.
        Singleton<Notification>.Instance.RegistNotice("UpdateGold", AcceptEvent);
        Singleton<Notification>.Instance.RegistNotice("ChangeHero", AcceptEvent);
        Singleton<Notification>.Instance.RegistNotice("PrivacyAgreement", AcceptEvent);
        Singleton<Notification>.Instance.RegistNotice("AddDay", AcceptEvent);
        Singleton<Notification>.Instance.RegistNotice("SignInSuccess", AcceptEvent);
        Singleton<Notification>.Instance.RegistNotice("CompensateSuccess", AcceptEvent);
        Singleton<Notification>.Instance.RegistNotice("UserRewardUpdate", AcceptEvent);
    }

    private void AcceptEvent(string messageName, object content)
    {
        switch (messageName)
        {
            case "AddDay":
                PlayRightTioBtnAnim();
                break;
            case "PrivacyAgreement":
                // The sign-in view pops up after privacy consent only when a network is reachable
                // and SignInDataMgr reports it has not been popped up yet.
                if (Application.internetReachability != NetworkReachability.NotReachable &&
                    !Singleton<SignInDataMgr>.Instance.IsPopUped)
                {
                    UIManager.Instance.ShowUIViewById((int)PanelDef.SevenDaySignInView, CanvasLayerOption.Overlay);
                }

                break;
            case "SignInSuccess":
                PlayRightTioBtnAnim();
                break;
            case "CompensateSuccess":
                PlayRightTioBtnAnim();
                break;
            case "UserRewardUpdate":
                ShowTreasureBoxBtn();
                break;
            default:
                break;
        }

        // Runs after every notice, including the ones that match no case.
        Refresh();
    }

    protected override void onShow(params object[] args)
    {
        base.onShow(args);
        // ShowTreasureHuntBtn and ShowTreasureBoxBtn each call PlayRightTioBtnAnim, so all three
        // right-top button animations are rebuilt twice on every show; DOKill in each keeps this
        // from stacking tweens.
        ShowTreasureHuntBtn();
        // 签到相關
        ShowSignInBtn();
        // 宝箱
        ShowTreasureBoxBtn();
        Refresh();
    }

    private void Refresh()
    {
        // 更新玩家 头像等级名称
        RefreshPlayerInfo();
        // 英雄形象
        RefreshHeroSpine();
    }

    /// <summary>
    /// The head icon address is built from the fighting hero id, e.g. id 3 gives "heroHead3"; the
    /// sprite is assigned in the load callback, so the old icon stays until loading ends.
    /// </summary>
    private void RefreshPlayerInfo()
    {
        // 玩家名
        txtName.text = PlayerInfo.Instance.Name;
        // 头像
        string headResPath = string.Format("heroHead{0}", HeroDataMgr.Instance.CurFightHeroId);
        F.MonoSingleton<AssetLoader>.Instance.LoadAssetASyncByAddressable<Sprite>(headResPath, (sp, loadHandle) =>
        {
            imgHead.sprite = sp;
        });
    }

    private void RefreshHeroSpine()
    {
        // The config is read once and captured by the callback, so a hero change during the load
        // still applies this config's scale and effect.
        HeroConfig config = HeroDataMgr.Instance.GetCurFightHeroConfig();

        AssetLoader.LoadAddressableAsync<SkeletonDataAsset>(config.skeletonDataAssetAddress, (AsyncOperationHandle<SkeletonDataAsset> handle) =>
        {
            listHandle.Add(handle);
            skeletonGraphicHero.skeletonDataAsset = handle.Result;
            // The idle animation is set as the starting animation before Initialize(true), which
            // rebuilds the skeleton from the new data asset.
            skeletonGraphicHero.startingAnimation = "ui_idle";
            skeletonGraphicHero.startingLoop = true;
            skeletonGraphicHero.gameObject.SetActive(true);

            // The handler removes itself after its first call, so the rect transform is matched to
            // the skeleton bounds once per load rather than every frame.
            skeletonGraphicHero.UpdateComplete += UpdateComplete;
            skeletonGraphicHero.Initialize(true);


            float scale = config.scale;
            skeletonGraphicHero.transform.localScale = new Vector3(scale, scale, scale);

            InitSpineEffect(config.bindEffectName, skeletonGraphicHero);
        });

        // The horizontal world position is set right away from the config, before the skeleton
        // asset has finished loading; only x changes and y and z keep their current values.
        Vector3 originData = skeletonGraphicHero.transform.position;
        originData.x = config.horiontalOffsetMainView;
        skeletonGraphicHero.transform.position = originData;
    }

    /// <summary>
    /// effectParam holds a bone name and an effect address separated by '|': index 0 is the bone
    /// looked up on the skeleton, index 1 the address to instantiate. An empty or null value leaves
    /// the old effect cleared and no new one attached.
    /// </summary>
    private void InitSpineEffect(string effectParam, SkeletonGraphic skeletonGraphicHero)
    {
        if (skeletonGraphicHero)
        {
            // Children of the hero Spine are cleared, each handed to AssetLoader.ReleaseInstance,
            // before the new effect is attached, so switching heroes does not stack effects.
            DestroyChild(skeletonGraphicHero.transform, effectCache =>
             {
                 AssetLoader.ReleaseInstance(effectCache);
             });
            if (!string.IsNullOrEmpty(effectParam))
            {
                var splitParam = effectParam.Split('|');

                // The bone is stored even before the effect finishes instantiating; Update moves
                // the effect only once both handFxBone and handFxObject are set.
                handFxBone = skeletonGraphicHero.Skeleton.FindBone(splitParam[0]);

                AssetLoader.InstantiateAsync(splitParam[1], (effectObj) =>
                {
                    handFxObject = effectObj;
                    // Parenting with worldPositionStays false and zeroing localPosition puts the
                    // effect at the Spine origin until Update first moves it onto the bone.
                    handFxObject.transform.SetParent(skeletonGraphicHero.transform, false);
                    handFxObject.transform.localPosition = Vector3.zero;
                    listInstanceObject.Add(handFxObject);
                });
            }
        }
    }

    private void UpdateComplete(ISkeletonAnimation skeletonAnimation)
    {
        // Resizes the Spine's rect transform to the skeleton bounds after the first update, when
        // the bounds are known.
        skeletonGraphicHero.MatchRectTransformWithBounds();
        skeletonGraphicHero.UpdateComplete -= UpdateComplete;
    }

    void Update()
    {
        // Touch tracking and the idle guide run only while the view has focus, which onFocus sets
        // and onLostFocus clears.
        if (isFocus)
        {
            MonitorTouch();
            CheckUpGradeGuide();
        }

        //同步特效
        if (handFxObject && handFxBone != null && skeletonGraphicHero)
        {
            // GetWorldPosition converts the bone's skeleton-space position through the Spine
            // transform, so the effect follows the animated bone every frame.
            handFxObject.transform.position = handFxBone.GetWorldPosition(skeletonGraphicHero.transform);
        }
    }

    private void MonitorTouch()
    {
        // Any touch during the frame pushes the idle deadline forward.
        if (Input.touchCount > 0)
        {
            tagTime = Time.realtimeSinceStartup;
        }

    }

    private void CheckUpGradeGuide()
    {
        // With focus taken at 100 s and no touch, this fires once the clock passes 120 s; tagTime
        // is reset before the guide check, so the guide is tried at most once every 20 seconds
        // even when its conditions fail.
        if (Time.realtimeSinceStartup - tagTime > 20f)
        {
            tagTime = Time.realtimeSinceStartup;
            // The guide is shown only if it is not already the upgrade guide and some hero is
            // below full level; it points at the hero button and calls OnSelectHeroClick.
            if (null != GuideMgr.Instance && !GuideMgr.Instance.IsUpGradeGuid && HeroDataMgr.Instance != null &&
                !HeroDataMgr.Instance.GetIsAllHeroFullLevel())
            {
                GuideMgr.Instance.BeginTipsGuid();
                GuideMgr.Instance.ShowUpGradeGuid(btnSelectHero.transform as RectTransform, OnSelectHeroClick);
            }
        }
    }

    #region Sign In

    public void ShowSignInBtn()
    {
        var isHaveNetWork = Application.internetReachability != NetworkReachability.NotReachable;
        // The server time is fetched only while sign-in is not yet set up; the flag is raised at
        // the start of GetServerTimeSp, so later shows do not start a second request.
        if (isHaveNetWork && !isSignInInit)
        {
            StartCoroutine(GetServerTimeSp());
        }

        // Without a network the sign-in button is hidden, and the badge stays hidden until
        // PlaySignInBtnAnim turns it on.
        btnSignIn.gameObject.SetActive(isHaveNetWork);
        imgExclamation.gameObject.SetActive(false);
    }

    private void OnSignInClick(GameObject go)
    {
        UIManager.Instance.ShowUIViewById((int)PanelDef.SevenDaySignInView, CanvasLayerOption.Overlay);
    }

    private IEnumerator GetServerTimeSp()
    {
        // Set before the request so a show during the wait does not start another request; it is
        // cleared on a failed request so the next ShowSignInBtn tries again.
        isSignInInit = true;
        var url = "http://server.example/yellowpage_v3/matrix_general/pixel_paint/visit_time";
        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        if (request.isHttpError || request.isNetworkError)
        {
            isSignInInit = false;
            Debug.Log(request.error);
        }
        else
        {
            var obj = (MyJson.JsonNode_Object)MyJson.MyJson.Parse(request.downloadHandler.text);
            // The "timestamp" field is read as a number of seconds and turned into a DateTime by
            // Utils.SecondsToDt; only year, month and day reach SignInDataMgr, so the time of day
            // is dropped.
            var visitTimeSp = obj["timestamp"].ToString();
            var currTimeSp = double.Parse(visitTimeSp);
            DateTime dtOld = Utils.SecondsToDt(currTimeSp);
            Singleton<SignInDataMgr>.Instance.InitSignInTime(new DateTime(dtOld.Year, dtOld.Month, dtOld.Day));
            // Once sign-in data is set, the right-top animations are refreshed and the sign-in
            // view opens if SignInDataMgr reports it has not been popped up yet.
            PlayRightTioBtnAnim();
            if (!Singleton<SignInDataMgr>.Instance.IsPopUped)
            {
                UIManager.Instance.ShowUIViewById((int)PanelDef.SevenDaySignInView, CanvasLayerOption.Overlay);
            }
        }
        request.Dispose();
    }

    private void PlaySignInBtnAnim(bool isPlay)
    {
        // Killing tweens and resetting the scale to one keeps a new loop from starting at an
        // already enlarged scale.
        btnSignIn.transform.DOKill();
        btnSignIn.transform.localScale = Vector3.one;
        if (isPlay)
        {
            // Adds 0.1 to each scale axis over 0.4 s with an endless yoyo, so the button pulses
            // between 1.0 and 1.1.
            btnSignIn.transform.DOBlendableScaleBy(new Vector3(0.1f, 0.1f, 0.1f), 0.4f).SetLoops(-1, LoopType.Yoyo);
        }

        imgExclamation.gameObject.SetActive(isPlay);
    }

    #endregion

    #region 宝藏

    #region 入口
    private void ShowTreasureHuntBtn()
    {
        btnTreasureHunt.gameObject.SetActive(true);
        PlayRightTioBtnAnim();
    }

    private void playTreasureHuntAnim()
    {
        var eventButton = btnTreasureHunt;
        eventButton.transform.DOKill();
        eventButton.transform.localScale = Vector3.one;

        // The pulse and the child "Image" badge both follow TreasureHuntDataMgr.Instance.IsPlay.
        if (TreasureHuntDataMgr.Instance.IsPlay)
        {
            eventButton.transform.DOBlendableScaleBy(new Vector3(0.1f, 0.1f, 0.1f), 0.4f).SetLoops(-1, LoopType.Yoyo);
        }

        eventButton.transform.Find("Image").GetComponent<Image>().gameObject
            .SetActive(TreasureHuntDataMgr.Instance.IsPlay);
    }

    private void OnTreasureHuntClick(GameObject go)
    {
        //上报
        F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "show_treasureHunt_click");
        UIManager.Instance.ShowUIViewByDef(PanelDef.TreasureHuntView, CanvasLayerOption.Overlay, null,
            TreasureHuntView.TreasureHuntViewOrigin.Main);
        
        // Clearing IsPlay and replaying the animation stops the pulse and hides the badge after
        // the first visit.
        TreasureHuntDataMgr.Instance.IsPlay = false;
        playTreasureHuntAnim();
    }
    #endregion
    
    #endregion

    /// <summary>
    /// Rebuilds the sign-in, treasure hunt and reward box animations together; each helper kills
    /// its own tweens first, so repeated calls do not stack.
    /// </summary>
    private void PlayRightTioBtnAnim()
    {
        PlaySignInBtnAnim(Singleton<SignInDataMgr>.Instance.GetIsOnMainViewJump());
        playTreasureHuntAnim();
        playTreasureBoxAnim();
    }

    /// <summary>
    /// 选择角色按钮状态变化
    /// </summary>
    /// <param name="go"></param>
    private void OnSelectHeroClick(GameObject go)
    {
        F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "hero_tap_click");
        UIManager.Instance.ShowUIViewById((int)PanelDef.HeroSelectView, CanvasLayerOption.Game);
        // The switch uses the clicked GameObject's name, which must match the "btnHero" and
        // "skeletonGraphicHero" children found in Awake; any other name only sends the tap event
        // and opens the view.
        switch (go.name)
        {
            case "btnHero": // 角色icon 进入选择角色
                F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "hero_tap_show");
                break;
            case "skeletonGraphicHero": // 切换角色
                F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "role_click");
                break;

        }
    }
    
    /// <summary>
    /// 播放宝箱动画
    /// </summary>
    private void playTreasureBoxAnim()
    {
        var eventButton = btnReasureBox;
        eventButton.transform.DOKill();
        eventButton.transform.localScale = Vector3.one;
        // The box pulses only while UserRewardCount is above zero; at zero it stays at scale one.
        if (PlayerInfo.Instance.UserRewardCount > 0)
        {
            eventButton.transform.DOBlendableScaleBy(new Vector3(0.1f, 0.1f, 0.1f), 0.4f).SetLoops(-1, LoopType.Yoyo);
        }
    }

    /// <summary>
    /// 宝箱按钮是否显示了
    /// </summary>
    private void ShowTreasureBoxBtn()
    {
        // The badge on the box follows the same UserRewardCount > 0 test as the pulse in
        // playTreasureBoxAnim.
        btnReasureBox.transform.Find("Image").GetComponent<Image>().gameObject
            .SetActive(PlayerInfo.Instance.UserRewardCount > 0);
        PlayRightTioBtnAnim();
    }

    /// <summary>
    /// 宝箱界面
    /// </summary>
    /// <param name="go"></param>
    private void OnTreasureBoxClick(GameObject go)
    {
        F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "box_tap_click");
        UIManager.Instance.ShowUIViewByDef(PanelDef.UserRewardView, CanvasLayerOption.Overlay);
        F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "box_tap_show");
    }

    private void OnLotteryClick(GameObject go)
    {
        Debug.Log("Lottery");
        F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "lottery_click");
        // The tap is reported before GoLottery_U2A is called on DataStatistics.
        F.MonoSingleton<DataStatistics>.Instance.GoLottery_U2A();
    }
    private void OnRankClick(GameObject go)
    {
        // The rank button only writes a log line and opens nothing.
        Debug.Log("Rank 功能未开启");
    }

    /// <summary>
    /// 关卡界面
    /// </summary>
    /// <param name="go"></param>
    private void OnCheckpointClick(GameObject go)
    {
        F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "pass_level_tab_click");
        Debug.Log("Checkpoint");
        // The level select and hero select views open on the Game canvas layer; the other panels
        // from this view use Overlay.
        UIManager.Instance.ShowUIViewById((int)PanelDef.LevelSelectView, CanvasLayerOption.Game);
        F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "pass_level_tab_show");

    }
    /// <summary>
    /// 设置界面
    /// </summary>
    /// <param name="go"></param>
    private void OnOptionClick(GameObject go)
    {
        F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "set_tab_click");
        UIManager.Instance.ShowUIViewById((int)PanelDef.OptionView, CanvasLayerOption.Overlay);
        F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "set_tab_show");

    }

    protected override void onLostFocus()
    {
        // Stops touch tracking and idle guide checks in Update until onFocus runs again.
        isFocus = false;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // stayTime comes from the base view; the stay event is sent only when it is positive and
        // DataStatistics has an instance.
        if (null != F.MonoSingleton<DataStatistics>.Instance && stayTime > 0)
        {
            F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "mainStayTime", "time", stayTime.ToString());
        }
    }

    /// <summary>
    /// Removes the same AcceptEvent registrations that RegistEvent adds.
    /// </summary>
    protected override void RemoveEvent()
    {
        Singleton<Notification>.Instance.RemoveNotice("UpdateGold", AcceptEvent);
        Singleton<Notification>.Instance.RemoveNotice("ChangeHero", AcceptEvent);
        Singleton<Notification>.Instance.RemoveNotice("AddDay", AcceptEvent);
        Singleton<Notification>.Instance.RemoveNotice("PrivacyAgreement", AcceptEvent);
        Singleton<Notification>.Instance.RemoveNotice("AddDay", AcceptEvent);
        Singleton<Notification>.Instance.RemoveNotice("SignInSuccess", AcceptEvent);
        Singleton<Notification>.Instance.RemoveNotice("CompensateSuccess", AcceptEvent);
        Singleton<Notification>.Instance.RemoveNotice("UserRewardUpdate", AcceptEvent);
    }
}
