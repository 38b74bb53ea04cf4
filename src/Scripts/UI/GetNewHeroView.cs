/*
 * Popup announcing a newly obtained hero, driven by four show arguments: hero id, how the hero was
 * obtained, an ok callback and a cancel callback. onShow loads the hero's Spine skeleton and name
 * image asynchronously, then picks the visible buttons from the obtain type. Get, receive and
 * close all end in OnCloseClick, which closes the view and runs the cancel callback. Use first
 * makes the hero the fighting hero, then closes the view and runs the ok callback.
 */
using System;
using F;
using G.Model;
using G.UI;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class GetNewHeroView : BaseView
{
    private Image imgName;
    private Button btnGet;
    private Button btnReceive;
    private Button btnUse;
    private Button btnClose;

    private Action okAction;
    private Action cancelAction;

    private int messageHeroId;
    private RewardHeroGetWayType rewardHeroGetWayType;

    private SkeletonGraphic skeletonGraphicHero;

    private void Awake()
    {
        // The skeleton object is hidden at the end of Awake and is only activated once
        // ShowHeroSpine's asset load completes, so an empty skeleton never shows.
        skeletonGraphicHero = transform.Find("Canvas/skeletonGraphicHero").GetComponent<SkeletonGraphic>();
        imgName = transform.Find("Canvas/imgName").GetComponent<Image>();
        btnClose = transform.Find("Canvas/btnClose").GetComponent<Button>();
        btnGet = transform.Find("Canvas/btnGet").GetComponent<Button>();
        btnReceive = transform.Find("Canvas/btnReceive").GetComponent<Button>();
        btnUse = transform.Find("Canvas/btnUse").GetComponent<Button>();
        // The name image's parent, not the image itself, is pinned to the center.
        RectTransform rectTransform = imgName.transform.parent as RectTransform;
        rectTransform.anchorMin = UiAnchor.MiddleCenter;
        rectTransform.anchorMax = UiAnchor.MiddleCenter;
        rectTransform.anchoredPosition = Vector2.zero;
        skeletonGraphicHero.gameObject.SetActive(false);
    }

    protected override void onFirst()
    {
        base.onFirst();
        PointerClickListener.Get(btnGet.gameObject).onClick = OnGetClick;
        PointerClickListener.Get(btnClose.gameObject).onClick = OnCloseClick;
        PointerClickListener.Get(btnReceive.gameObject).onClick = OnCloseClick;
        PointerClickListener.Get(btnUse.gameObject).onClick = OnUseClick;
    }

    protected override void onShow(params object[] args)
    {
        // The arguments are read by position, and the first two are unboxing casts, which throw if
        // the wrong type is passed. The two callbacks use as, so a missing or non-Action value
        // becomes null and is skipped by the ?.Invoke calls.
        messageHeroId = (int)args[0];
        rewardHeroGetWayType = (RewardHeroGetWayType)args[1];
        if (rewardHeroGetWayType == RewardHeroGetWayType.SignIn)
        {
            DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "signIn_get_hero_show");
        }
        okAction = args[2] as Action;
        cancelAction = args[3] as Action;
        ShowHeroSpine();
        ShowHeroName();
        ShowButton();
    }

    private void ShowHeroSpine()
    {
        var heroConfig = HeroDataMgr.Instance.GetHeroConfig(messageHeroId);
        AssetLoader.LoadAddressableAsync<SkeletonDataAsset>(heroConfig.skeletonDataAssetAddress, handle =>
        {
            // The loaded handle is added to listHandle before the result is used.
            listHandle.Add(handle);
            skeletonGraphicHero.skeletonDataAsset = handle.Result;
            // The starting animation and loop are set before Initialize(true), so the rebuilt
            // skeleton starts looping "ui_idle".
            skeletonGraphicHero.startingAnimation = "ui_idle";
            skeletonGraphicHero.startingLoop = true;
            skeletonGraphicHero.gameObject.SetActive(true);
            skeletonGraphicHero.Initialize(true);
        });
    }

    private void ShowHeroName()
    {
        // For example, hero id 7 loads the sprite "ImageName7".
        string nameIconName = $"ImageName{messageHeroId}";
        LoadImage(nameIconName, imgName, () =>
        {
            imgName.SetNativeSize();
            imgName.gameObject.SetActive(true);
        });
    }

    private void ShowButton()
    {
        // 抽奖、签到获得英雄弹获取
        btnGet.gameObject.SetActive(rewardHeroGetWayType == RewardHeroGetWayType.Exchange ||
                                    rewardHeroGetWayType == RewardHeroGetWayType.SignIn);
        // ContinueFight shows receive and use. Any type other than Exchange, SignIn or
        // ContinueFight leaves only the close button.
        btnReceive.gameObject.SetActive(rewardHeroGetWayType == RewardHeroGetWayType.ContinueFight);
        btnUse.gameObject.SetActive(rewardHeroGetWayType == RewardHeroGetWayType.ContinueFight);
    }

    private void OnGetClick(GameObject go)
    {
        if (rewardHeroGetWayType == RewardHeroGetWayType.SignIn)
        {
            DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "signIn_get_hero_receieve");
        }
        else if (rewardHeroGetWayType == RewardHeroGetWayType.Exchange)
        {
            DataStatistics.Instance.SendToAndroidJsonData_U2A("archer_client", "event",
                "role_list_buy_get", "hero_id", messageHeroId.ToString());
        }
        // Getting shares the close path, so cancelAction runs here too, after the analytics event.
        OnCloseClick(go);
    }

    private void OnCloseClick(GameObject go)
    {
        UIManager.Instance.CloseTopView();
        // The view is closed before the callback runs, so the callback sees the view stack without
        // this popup.
        cancelAction?.Invoke();
    }

    private void OnUseClick(GameObject go)
    {
        // The fighting hero is switched before closing, so okAction runs with the new hero already
        // selected.
        HeroDataMgr.Instance.ChangeFightHeroId(messageHeroId);
        UIManager.Instance.CloseTopView();
        okAction?.Invoke();
    }
}
