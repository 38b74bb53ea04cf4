/*
 * Builds one hero card in the checkout hero-selection list. Refresh sets which controls show from
 * whether the player owns the hero and whether it is the current fighting hero. It then loads the
 * card's background sprite and, once that arrives, the hero's icon sprite. The try button logs a
 * statistic, registers a rewarded-ad listener, then requests the ad; on success the hero becomes
 * the trial hero and "ChangeHero" is broadcast. OnDestroy raises a flag so late load callbacks
 * release their own handles, then unregisters the ad listener and releases every kept handle.
 * Refresh relies on the widgets Awake finds, so it must run after Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

public class CheckoutViewSelectHeroItem : MonoBehaviour
{
    private Image imgBg;
    private Image imgIcon;
    private Image imgFree;
    private Button btnChange;
    private Button btnTry;
    private Button btnFighting;

    private Text txtName;

    private int heroId;
    /// <summary>
    /// Holds only handles whose sprites were applied while the card was alive; they are all
    /// released together in OnDestroy.
    /// </summary>
    private readonly List<AsyncOperationHandle> listHandles = new List<AsyncOperationHandle>();
    /// <summary>
    /// Checked inside each async callback, so a load that finishes after destruction releases its
    /// handle instead of writing to destroyed images.
    /// </summary>
    private bool isDestroy;

    private void Awake()
    {
        Init();
        RegistEvet();
    }

    private void Init()
    {
        isDestroy = false;
        imgBg = transform.Find("dynamicBg").GetComponent<Image>();
        imgIcon = transform.Find("dynamicBg/imgIcon").GetComponent<Image>();
        imgFree = transform.Find("imgFree").GetComponent<Image>();
        btnChange = transform.Find("btnChange").GetComponent<Button>();
        btnTry = transform.Find("btnTry").GetComponent<Button>();
        btnFighting = transform.Find("btnFighting").GetComponent<Button>();
        txtName = transform.Find("txtName").GetComponent<Text>();

        // Background and icon start hidden, before any sprite has been loaded.
        imgBg.gameObject.SetActive(false);
        imgIcon.gameObject.SetActive(false);
    }

    private void RegistEvet()
    {
        PointerClickListener.Get(btnChange.gameObject).onClick = OnBtnChangeClick;
        PointerClickListener.Get(btnTry.gameObject).onClick = OnBtnTryClick;
    }
    public void Refresh(int _heroId)
    {
        heroId = _heroId;
        // Three cases: the current fighting hero shows only the fighting mark; an owned hero that
        // is not fighting shows the change button; an unowned hero that is not fighting shows the
        // try button and the free tag.
        btnChange.gameObject.SetActive(Singleton<G.Model.HeroDataMgr>.Instance.GetIsHasHero(heroId) && heroId != Singleton<G.Model.HeroDataMgr>.Instance.CurFightHeroId);
        btnTry.gameObject.SetActive(heroId != Singleton<G.Model.HeroDataMgr>.Instance.CurFightHeroId && !Singleton<G.Model.HeroDataMgr>.Instance.GetIsHasHero(heroId));
        imgFree.gameObject.SetActive(heroId != Singleton<G.Model.HeroDataMgr>.Instance.CurFightHeroId && !Singleton<G.Model.HeroDataMgr>.Instance.GetIsHasHero(heroId));
        btnFighting.gameObject.SetActive(heroId == Singleton<G.Model.HeroDataMgr>.Instance.CurFightHeroId);
        txtName.text = Singleton<G.Model.HeroDataMgr>.Instance.GetHeroConfig(heroId).name;
        // An owned hero gets the red background, any other hero the yellow one.
        F.AssetLoader.LoadAddressableAsync<Sprite>(Singleton<G.Model.HeroDataMgr>.Instance.GetIsHasHero(heroId) ? "tryhero_bg_red" : "tryhero_bg_yellow", (AsyncOperationHandle<Sprite> handle) =>
        {
            if (isDestroy)
            {
                F.AssetLoader.ReleaseHandle(handle);
                return;
            }
            listHandles.Add(handle);
            Utils.SetSprite(imgBg, handle.Result, true);
            // The icon load starts only after the background has loaded and the card is still
            // alive. The key is read from the heroId field at that moment, so heroId 7 gives
            // "tryhero_7".
            F.AssetLoader.LoadAddressableAsync<Sprite>(string.Format($"tryhero_{heroId}"), (AsyncOperationHandle<Sprite> _hendle) =>
            {
                if (isDestroy)
                {
                    F.AssetLoader.ReleaseHandle(_hendle);
                    return;
                }
                listHandles.Add(_hendle);
                Utils.SetSprite(imgIcon, _hendle.Result, true);
            });
        });
    }
    //切换
    private void OnBtnChangeClick(GameObject go)
    {
        Singleton<G.Model.HeroDataMgr>.Instance.ChangeFightHeroId(heroId);
    }
    //试用
    private void OnBtnTryClick(GameObject go)
    {
        // The try click is logged before the ad is requested.
        F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", new string[] { "event", "tryhero", "heroId", heroId.ToString() });
        int rewardedId = 402103;
        var lisitenerKey = rewardedId.ToString();
        // The listener is registered before RequestAd so the ad result has a callback waiting. Its
        // key is the rewarded id as a string, the same key RemoveEvent unregisters.
        F.MonoSingleton<F.Commercial.CommercialEventManager>.Instance.RegisterAdListener(lisitenerKey, (bool isOk) =>
        {
            // Only a successful ad result applies the trial hero and notifies listeners.
            if (isOk)
            {
                Singleton<G.Model.HeroDataMgr>.Instance.UseTryHeroId(heroId);
                Singleton<Notification>.Instance.Notify("ChangeHero", null);
            }
        });
        F.MonoSingleton<DataStatistics>.Instance.RequestAd(rewardedId);
    }
    private void OnDestroy()
    {
        isDestroy = true;
        RemoveEvent();
        ReleaseLoadedHandle();
    }
    public void RemoveEvent()
    {
        // The listener is unregistered only when the manager instance still exists during
        // teardown.
        if (null != F.MonoSingleton<F.Commercial.CommercialEventManager>.Instance)
        {
            F.MonoSingleton<F.Commercial.CommercialEventManager>.Instance.UnRegisterAdListener(402103.ToString());
        }
    }
    private void ReleaseLoadedHandle()
    {
        F.AssetLoader.ReleaseLoadedHandle(listHandles);
    }
}
