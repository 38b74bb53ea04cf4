/*
 * Drives one entry in a hero selection list. Awake caches child images and texts under a "root"
 * child and routes pointer clicks. Init binds a hero id and click callback and fills the name,
 * cost and head sprite. Refresh restyles the entry as selected or not, and shows the level, how to
 * get the hero, or its gold cost. Init must run before Refresh because Refresh reads heroId.
 * Before Init, a click does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

public class HeroSelectViewItem : MonoBehaviour
{
    /// <summary>
    /// 头像
    /// </summary>
    Image imgHead;
    Image imgSelect;
    Image imgBg;
    Text txtLevel;

    /// <summary>
    /// 名字
    /// </summary>
    Text txtName;

    Image imgCoin;
    Text txtCost;

    RectTransform root;
    int heroId;

    Action<int> onClick;

    readonly List<AsyncOperationHandle> listHandle = new List<AsyncOperationHandle>();

    void Awake()
    {
        // Every named child must exist under "root"; a missing one throws when its component is
        // fetched.
        root = transform.Find("root") as RectTransform;
        imgHead = root.Find("head").GetComponent<Image>();
        imgSelect = root.Find("selectBg").GetComponent<Image>();
        imgBg = root.Find("imgBg").GetComponent<Image>();
        txtName = root.Find("txtName").GetComponent<Text>();
        txtLevel = root.Find("txtLevel").GetComponent<Text>();
        imgCoin = root.Find("imgCoin").GetComponent<Image>();
        txtCost = root.Find("txtCost").GetComponent<Text>();

        onClick = null;

        PointerClickListener.Get(gameObject).onClick = OnButtonClick;
    }

    public void Init(int _heroId, Action<int> _onClick)
    {
        heroId = _heroId;
        onClick = _onClick;

        // The sprite address is "heroHead" plus the id, so hero 3 loads "heroHead3"; the head
        // image is set whenever this callback runs.
        F.AssetLoader.LoadAddressableAsync<Sprite>("heroHead" + heroId, (handle) =>
        {
            imgHead.sprite = handle.Result;
        });


        var config = G.Model.HeroDataMgr.Instance.GetHeroConfig(heroId);

        txtName.text = config.name;
        txtCost.text = Utils.NumToAdvancedChinese(config.buyCost);
    }

    public void Refresh(int selectHeroId)
    {
        if (heroId == selectHeroId)
        {
            imgHead.transform.localScale = Vector3.one;
            // The selected entry shifts right by 35 units and uses larger fonts; unselected
            // entries scale the head to 0.8 and sit at zero offset.
            root.anchoredPosition = new Vector2(35, 0);
            imgSelect.gameObject.SetActive(true);
            imgBg.gameObject.SetActive(false);

            txtLevel.fontSize = 28;
            txtName.fontSize = 36;
            txtCost.fontSize = 28;
        }
        else
        {
            imgHead.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            root.anchoredPosition = Vector2.zero;
            imgSelect.gameObject.SetActive(false);
            imgBg.gameObject.SetActive(true);


            txtLevel.fontSize = 24;
            txtName.fontSize = 26;
            txtCost.fontSize = 24;
        }

        var heroInfo = G.Model.HeroDataMgr.Instance.GetHeroInfo(heroId);
        var config = G.Model.HeroDataMgr.Instance.GetHeroConfig(heroId);
        var level = heroInfo != null ? heroInfo.Level : 1;
        if (heroInfo != null)
        {
            txtLevel.text = "等级" + level;
        }
        else
        {
            txtLevel.text = config.getWayTypeDes;
        }

        // Owned heroes show their level. Unowned heroes show how to get the hero unless the way
        // type is None, and show the coin icon and cost only for gold purchase.
        txtLevel.gameObject.SetActive(heroInfo != null || config.getWayType != GetWayType.None);

        txtCost.gameObject.SetActive(heroInfo == null && config.getWayType == GetWayType.GoldBuy);
        imgCoin.gameObject.SetActive(heroInfo == null && config.getWayType == GetWayType.GoldBuy);

        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    void OnButtonClick(GameObject go)
    {
        onClick?.Invoke(heroId);
    }
}
