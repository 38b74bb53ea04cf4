/// <summary>
/// Hero selection screen: it lists every configured hero, shows the selected hero's Spine model,
/// stats, skill and lock or purchase state, and lets the player buy, upgrade or pick the fighting
/// hero. Awake finds the UI parts and builds one list item per hero config. onFirst binds the click
/// handlers, and each show picks a hero before redrawing. All state flows through selectHeroId:
/// clicks, arrows, list items and notifications change it or the hero data, then call Refresh,
/// which redraws the detail panel (attributes, state, Spine) and then the list. A hand effect
/// loaded from config is placed on a skeleton bone every frame in Update.
/// </summary>
public class HeroSelectView : G.UI.BaseView {
    private UnityEngine.UI.Button btnClose;
    private Spine.Unity.SkeletonGraphic skeletonGraphicHero;
    private UnityEngine.UI.Image imgLock;
    private UnityEngine.UI.Image imgLevelLock;
    private UnityEngine.UI.Text txtLevelLock;
    private UnityEngine.UI.Image imgFighting;
    private UnityEngine.UI.Button btnBuy;
    private UnityEngine.UI.Button btnChange;
    private UnityEngine.UI.Button btnSignIn;
    private UnityEngine.UI.Button btnTreasureHunt;
    private UnityEngine.UI.Button btnLeft;
    private UnityEngine.UI.Button btnRight;
    private UnityEngine.UI.Button btnOption;
    private UnityEngine.UI.Text txtLevel;
    private UnityEngine.UI.Image imgLevel;
    private UnityEngine.UI.Text txtLevel1;
    private UnityEngine.UI.Image imgSkill;
    private UnityEngine.UI.Image imgSkillIcon;
    private UnityEngine.UI.Image psbAttack;
    private UnityEngine.UI.Image psbHP;
    private UnityEngine.UI.Image psbDef;
    private UnityEngine.UI.Text txtAttack;
    private UnityEngine.UI.Text txtHp;
    private UnityEngine.UI.Text txtDef;
    private UnityEngine.UI.Image psbWeapon;
    private UnityEngine.UI.Image psbCd;
    private UnityEngine.UI.Text txtWeapon;
    private UnityEngine.UI.Text txtCD;
    private UnityEngine.UI.Button btnLevelUp;
    private UnityEngine.UI.Text txtPrice;
    /// <summary>
    /// Id of the hero shown in the detail panel; every refresh and button handler reads it, and the
    /// arrow buttons treat it as a value in 1..heroConfigs.Length.
    /// </summary>
    private int selectHeroId;

    /// <summary>
    /// Hero configs in config order, loaded once in Awake; their count decides how many list items
    /// exist and the upper bound for the right arrow.
    /// </summary>
    private HeroConfig[] heroConfigs;

    /// <summary>
    /// Children of Right/Effect; RefreshAttribute turns on only the one whose name matches the
    /// selected hero's skillIconEffect.
    /// </summary>
    private System.Collections.Generic.List<UnityEngine.GameObject> skillEffects = new System.Collections.Generic.List<UnityEngine.GameObject>();
    private bool isUpgraded;
    /// <summary>
    /// Bone the hand effect follows, with the effect instance below; both are set by
    /// InitSpineEffect and read by Update.
    /// </summary>
    private Spine.Bone handFxBone;
    private UnityEngine.GameObject handFxObject;
    /// <summary>
    /// List items in the same order as heroConfigs; item i is given hero id i + 1, not the config's
    /// own id.
    /// </summary>
    readonly System.Collections.Generic.List<HeroSelectViewItem> items = new System.Collections.Generic.List<HeroSelectViewItem>();
    private void Awake() {
        btnClose = transform.Find("LeftTop/btnClose").GetComponent<UnityEngine.UI.Button>();
        skeletonGraphicHero = transform.Find("skeletonGraphicHero").GetComponent<Spine.Unity.SkeletonGraphic>();
        imgLock = transform.Find("imgLock").GetComponent<UnityEngine.UI.Image>();
        imgLevelLock = transform.Find("imgLevelLock").GetComponent<UnityEngine.UI.Image>();
        txtLevelLock = imgLevelLock.transform.Find("txtLevelLock").GetComponent<UnityEngine.UI.Text>();
        imgFighting = transform.Find("imgFighting").GetComponent<UnityEngine.UI.Image>();
        btnBuy = transform.Find("btnBuy").GetComponent<UnityEngine.UI.Button>();
        btnChange = transform.Find("btnChange").GetComponent<UnityEngine.UI.Button>();
        btnSignIn = transform.Find("btnSignIn").GetComponent<UnityEngine.UI.Button>();
        btnTreasureHunt = transform.Find("btnTreasureHunt").GetComponent<UnityEngine.UI.Button>();
        btnLeft = transform.Find("btnLeft").GetComponent<UnityEngine.UI.Button>();
        btnRight = transform.Find("btnRight").GetComponent<UnityEngine.UI.Button>();
        btnOption = transform.Find("RightTop/btnOption").GetComponent<UnityEngine.UI.Button>();

        imgSkill = transform.Find("Right/imgSkillBg/imgSkillName").GetComponent<UnityEngine.UI.Image>();
        imgSkillIcon = transform.Find("Right/imgSkillIcon").GetComponent<UnityEngine.UI.Image>();

        psbAttack = transform.Find("Right/psbBg/psbAttack").GetComponent<UnityEngine.UI.Image>();
        psbHP = transform.Find("Right/psbBg/psbHP").GetComponent<UnityEngine.UI.Image>();
        psbDef = transform.Find("Right/psbBg/psbDef").GetComponent<UnityEngine.UI.Image>();
        txtAttack = transform.Find("Right/txtAttack").GetComponent<UnityEngine.UI.Text>();
        txtHp = transform.Find("Right/txtHP").GetComponent<UnityEngine.UI.Text>();
        txtDef = transform.Find("Right/txtDef").GetComponent<UnityEngine.UI.Text>();
        psbWeapon = transform.Find("Right/psbBg/psbWeapon").GetComponent<UnityEngine.UI.Image>();
        psbCd = transform.Find("Right/psbBg/psbCd").GetComponent<UnityEngine.UI.Image>();
        txtWeapon = transform.Find("Right/txtWeaponCount").GetComponent<UnityEngine.UI.Text>();
        txtCD = transform.Find("Right/txtCdNum").GetComponent<UnityEngine.UI.Text>();
        btnLevelUp = transform.Find("Right/btnLevelUp").GetComponent<UnityEngine.UI.Button>();
        txtPrice = transform.Find("Right/btnLevelUp/txtPrice").GetComponent<UnityEngine.UI.Text>();
        txtLevel = transform.Find("Right/txtLevel").GetComponent<UnityEngine.UI.Text>();
        imgLevel = transform.Find("Right/imgLevel").GetComponent<UnityEngine.UI.Image>();
        txtLevel1 = imgLevel.transform.Find("txtLevel").GetComponent<UnityEngine.UI.Text>();

        heroConfigs = Singleton<G.Model.Config.ConfigManager>.Instance.GetConfig<HeroConfigs>(ControlConfig.heroConfigName).heroConfigs;

        for (int i = 0; i < heroConfigs.Length; i++) {
            // Clones the inactive template item into the scroll content, so the template stays
            // hidden and each clone is switched on.
            UnityEngine.GameObject item = Instantiate(transform.Find("Left/HeroSelectViewItem").gameObject, transform.Find("Left/Scroll View/Viewport/Content"), false);
            item.SetActive(true);
            items.Add(item.GetComponent<HeroSelectViewItem>());
            // Passes the 1-based position as the hero id, so list ids match the arrows' 1..N range
            // only when config ids run 1, 2, 3 in order.
            items[i].Init(i + 1, OnItemClick);
        }
        UnityEngine.Transform skillEffectRoot = transform.Find("Right/Effect");
        for (int i = 0; i < skillEffectRoot.childCount; i++) {
            skillEffects.Add(skillEffectRoot.GetChild(i).gameObject);
        }
    }

    protected override void onFirst() {
        // Handlers are bound once here. Level up is also passed to the guide in ShowGuideGrade, so
        // a guided tap runs the same code.
        PointerClickListener.Get(btnClose.gameObject).onClick = this.OnCloseClcik;
        PointerClickListener.Get(btnBuy.gameObject).onClick = this.OnBuyClick;
        PointerClickListener.Get(btnOption.gameObject).onClick = this.OnOptionClick;
        PointerClickListener.Get(btnRight.gameObject).onClick = this.OnRightClcik;
        PointerClickListener.Get(btnLeft.gameObject).onClick = this.OnLeftClick;
        PointerClickListener.Get(btnChange.gameObject).onClick = this.OnChangeClcik;
        PointerClickListener.Get(btnSignIn.gameObject).onClick = this.OnSignInClick;
        PointerClickListener.Get(btnTreasureHunt.gameObject).onClick = this.OnTreasureHuntClick;

        PointerClickListener.Get(btnLevelUp.gameObject).onClick = this.OnLevelUpClick;
        PointerClickListener.Get(imgSkillIcon.gameObject).onClick = this.OnSkillClick;
    }
    protected override void RegistEvent() {
        // Every notice shares one handler, and RemoveEvent drops the same four names with the same
        // delegate so the pairs match.
        Singleton<Notification>.Instance.RegistNotice("AddHero", AcceptEvent);
        Singleton<Notification>.Instance.RegistNotice("ChangeHero", AcceptEvent);
        Singleton<Notification>.Instance.RegistNotice("UpgradeHero", AcceptEvent);
        Singleton<Notification>.Instance.RegistNotice("UpdateGold", AcceptEvent);
    }

    /// <summary>
    /// Opens a popup for new or upgraded heroes, passing the notice content through. ChangeHero and
    /// UpdateGold only refresh. Every case ends in Refresh, so the buttons, price and list reflect
    /// the new data.
    /// </summary>
    void AcceptEvent(string messageName, object[] content) {
        switch (messageName) {
        case "AddHero": {
            G.UI.UIManager.Instance.ShowUIViewByDef(PanelDef.GetNewHeroView, G.UI.CanvasLayerOption.Overlay, null, content);
        }
        break;
        case "UpgradeHero":
            // Set here when an upgrade notice arrives and cleared at the end of each onShow.
            isUpgraded = true;
            G.UI.UIManager.Instance.ShowUIViewByDef(PanelDef.LevelUpView, G.UI.CanvasLayerOption.Overlay, null, content);
            break;
        }
        Refresh();
    }
    protected override void RemoveEvent() {
        Singleton<Notification>.Instance.RemoveNotice("AddHero", AcceptEvent);
        Singleton<Notification>.Instance.RemoveNotice("ChangeHero", AcceptEvent);
        Singleton<Notification>.Instance.RemoveNotice("UpgradeHero", AcceptEvent);
        Singleton<Notification>.Instance.RemoveNotice("UpdateGold", AcceptEvent);
    }

    protected override void onShow(params object[] args) {
        base.onShow();
        // 选中指定id的英雄，未指定则选中第一个未满级的已拥有英雄
        int defaultId = args != null && args.Length > 0 ? (int)args[0] : -1;
        SetSelectHeroId(defaultId);
        ShowTreasureHuntView();
        ShowGuideGrade();
        Refresh();
        // Plays the selected hero's voice once per show, after selectHeroId has been settled.
        F.MonoSingleton<AudioManager>.Instance.playVoice(Singleton<G.Model.HeroDataMgr>.Instance.GetHeroConfig(selectHeroId).voice);
        isUpgraded = false;
    }
    /// <summary>
    /// A positive id is taken as given with no range check. Otherwise it starts at the first
    /// config's id and moves to the first owned hero still below its maxLevel, in config order.
    /// Example: hero 1 owned at max level, hero 2 not owned, hero 3 owned at level 2 selects 3; if
    /// no owned hero can still level up, the first config stays selected.
    /// </summary>
    void SetSelectHeroId(int defaultID = -1) {
        if (defaultID > 0) {
            selectHeroId = defaultID;
            return;
        }
        selectHeroId = heroConfigs[0].id;
        for (int i = 0; i < heroConfigs.Length; i++) {
            G.Model.HeroInfo hi = Singleton<G.Model.HeroDataMgr>.Instance.GetHeroInfo(heroConfigs[i].id);
            if (hi != null) {
                if (hi.Level < heroConfigs[i].maxLevel) {
                    selectHeroId = heroConfigs[i].id;
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Opens the treasure hunt view once when the data manager asks for it, ending any running
    /// upgrade guide first so its tip does not sit over the popup; ShowSelectHeroView is then
    /// called on the manager.
    /// </summary>
    private void ShowTreasureHuntView() {
        if (Singleton<TreasureHuntDataMgr>.Instance.GetIsShowSelectHeroView()) {
            if (GuideMgr.Instance.IsUpGradeGuid) {
                GuideMgr.Instance.EndTipsGuid();
            }
            G.UI.UIManager.Instance.ShowUIViewByDef(PanelDef.TreasureHuntView, G.UI.CanvasLayerOption.Overlay, null, TreasureHuntView.TreasureHuntViewOrigin.HeroSelect);
            Singleton<TreasureHuntDataMgr>.Instance.ShowSelectHeroView();
        }
    }
    void ShowGuideGrade() {
        // The upgrade guide points at the level up button only while the guide is active and at
        // least one hero can still level up.
        if (GuideMgr.Instance.IsUpGradeGuid && !Singleton<G.Model.HeroDataMgr>.Instance.GetIsAllHeroFullLevel()) {
            GuideMgr.Instance.ShowUpGradeGuid(btnLevelUp.transform as UnityEngine.RectTransform, OnLevelUpClick);
        }
    }

    // refresh
    public void Refresh() {
        // Detail panel first, then the list, so items redraw with the same selectHeroId the panel
        // uses.
        RefreshHero();
        RefreshHeroList();
    }

    void RefreshHero() {
        // Attributes come first; RefreshHeroSpine starts an async load, so the model may appear
        // after the rest of the panel.
        RefreshAttribute();
        RefreshHeroState();
        RefreshHeroSpine();
    }

    /// <summary>
    /// Sets visibility from ownership, the hero's get-way type and whether it is the current
    /// fighting hero. Example: an unowned GoldBuy hero that is not fighting shows the lock and the
    /// buy button only. The level text and level up button show only for owned heroes below max
    /// level, and imgLevel shows exactly when they are hidden.
    /// </summary>
    void RefreshHeroState() {
        bool isHave = Singleton<G.Model.HeroDataMgr>.Instance.GetIsHasHero(selectHeroId);
        HeroConfig heroConfig = Singleton<G.Model.HeroDataMgr>.Instance.GetHeroConfig(selectHeroId);
        bool isFight = selectHeroId == Singleton<G.Model.HeroDataMgr>.Instance.CurFightHeroId;

        imgLock.gameObject.SetActive(!isHave);
        btnBuy.gameObject.SetActive(!isHave && heroConfig.getWayType == GetWayType.GoldBuy && !isFight);
        imgLevelLock.gameObject.SetActive(!isHave && heroConfig.getWayType == GetWayType.Level && !isFight);
        // The unlock text is written only for level-gated heroes; for other types the label keeps
        // its old text but is hidden.
        if (heroConfig.getWayType == GetWayType.Level) {
            txtLevelLock.text = heroConfig.getWayTypeDes;
        }
        btnChange.gameObject.SetActive(!(selectHeroId == Singleton<G.Model.HeroDataMgr>.Instance.CurFightHeroId) && isHave);
        imgFighting.gameObject.SetActive(selectHeroId == Singleton<G.Model.HeroDataMgr>.Instance.CurFightHeroId);
        btnSignIn.gameObject.SetActive(!isHave && heroConfig.getWayType == GetWayType.SignIn && !isFight);
        btnTreasureHunt.gameObject.SetActive(!isHave && heroConfig.getWayType == GetWayType.TreasureHunt && !isFight);

        bool isFullLevel = Singleton<G.Model.HeroDataMgr>.Instance.GetIsFullLevel(selectHeroId);
        btnLevelUp.gameObject.SetActive(!isFullLevel && isHave);
        txtLevel.gameObject.SetActive(!isFullLevel && isHave);
        imgLevel.gameObject.SetActive(!isHave || isFullLevel);
    }

    /// <summary>
    /// Hides the graphic until the skeleton data is loaded, then rebuilds it with Initialize(true)
    /// so it loops ui_idle with the new data.
    /// </summary>
    void RefreshHeroSpine() {
        HeroConfig cfg = Singleton<G.Model.HeroDataMgr>.Instance.GetHeroConfig(selectHeroId);
        string assetAddress = cfg.skeletonDataAssetAddress;
        skeletonGraphicHero.gameObject.SetActive(false);
        F.AssetLoader.LoadAddressableAsync<Spine.Unity.SkeletonDataAsset>(assetAddress, (handle) => {
            // The handle is kept in the base view's listHandle.
            this.listHandle.Add(handle);
            skeletonGraphicHero.skeletonDataAsset = handle.Result;
            skeletonGraphicHero.startingAnimation = "ui_idle";
            skeletonGraphicHero.startingLoop = true;
            skeletonGraphicHero.gameObject.SetActive(true);
            skeletonGraphicHero.Initialize(true);
            var scale = cfg.scale;
            skeletonGraphicHero.transform.localScale = new UnityEngine.Vector3(scale, scale, scale);
            // Runs after Initialize, because the effect bone is looked up on the newly built
            // skeleton.
            InitSpineEffect(cfg.bindEffectName, skeletonGraphicHero);
        });
        // Runs at once, before the load finishes, and sets the world x position straight from the
        // config's horiontalOffset.
        var localPos = skeletonGraphicHero.transform.position;
        localPos.x = cfg.horiontalOffset;
        skeletonGraphicHero.transform.position = localPos;
    }

    /// <summary>
    /// Destroys the effect instances already under the graphic, releasing each through the asset
    /// loader, so switching heroes does not stack effects.
    /// </summary>
    void InitSpineEffect(string effectParam, Spine.Unity.SkeletonGraphic skeletonGraphicHero) {
        // 清除骨骼子节点上挂的特效
        if (skeletonGraphicHero) {
            DestroyChild(skeletonGraphicHero.transform, (effectCache) => {
                F.AssetLoader.ReleaseInstance(effectCache);
            });

            // 绑定特效 格式为骨骼名|特效名
            if (!string.IsNullOrEmpty(effectParam)) {
                // effectParam has the form bone|effect; a value without '|' has no second part,
                // and reading splitParam[1] then throws.
                string[] splitParam = effectParam.Split('|');
                handFxBone = skeletonGraphicHero.Skeleton.FindBone(splitParam[0]);
                F.AssetLoader.InstantiateAsync(splitParam[1], (effectObj) => {
                    handFxObject = effectObj;
                    // Parented to the graphic so the next InitSpineEffect call finds and releases
                    // it; the instance is also added to the base view's listInstanceObject.
                    handFxObject.transform.SetParent(skeletonGraphicHero.transform, false);
                    handFxObject.transform.localPosition = UnityEngine.Vector3.zero;
                    this.listInstanceObject.Add(handFxObject);
                });
            }
        }
    }


    void Update() {
        // Moves the effect to the bone's world position each frame while the effect, bone and
        // graphic all exist.
        if (handFxObject && handFxBone != default && skeletonGraphicHero) {
            handFxObject.transform.position = handFxBone.GetWorldPosition(skeletonGraphicHero.transform);
        }
    }

    void RefreshHeroList() {
        for (int i = 0; i < items.Count; i++) {
            items[i].Refresh(selectHeroId);
        }
    }

    /// <summary>
    /// A hero not owned is shown at level 1. Each bar is the stat at the current level divided by
    /// the stat at maxLevel, so a hero at max level shows full bars.
    /// </summary>
    void RefreshAttribute() {
        HeroConfig cfg = Singleton<G.Model.HeroDataMgr>.Instance.GetHeroConfig(selectHeroId);
        G.Model.HeroInfo hi = Singleton<G.Model.HeroDataMgr>.Instance.GetHeroInfo(selectHeroId);
        int level = hi == null ? 1 : hi.Level;
        int attack = HeroAtributeHelper.GetAttackByLevel(cfg.attack, level);
        int hp = HeroAtributeHelper.GetHPByLevel(cfg.hpValue, level);
        // Defence is a per-level value plus the config's flat defendValue, unlike attack and HP,
        // which are computed from the config base.
        int deffend = HeroAtributeHelper.GetDeffendByLevel(level) + cfg.defendValue;

        txtAttack.text = attack.ToString();
        txtHp.text = hp.ToString();
        txtDef.text = deffend.ToString();

        int maxAtt = HeroAtributeHelper.GetAttackByLevel(cfg.attack, cfg.maxLevel);
        int maxHp = HeroAtributeHelper.GetHPByLevel(cfg.hpValue, cfg.maxLevel);
        int maxDef = HeroAtributeHelper.GetDeffendByLevel(cfg.maxLevel) + cfg.defendValue;
        // Clamped to at least 1 so the defence bar division below is never by zero.
        maxDef = maxDef < 1 ? 1 : maxDef;

        txtLevel.text = $"等级 {level}/<color=#D1FF93>{cfg.maxLevel}</color>";
        txtLevel1.text = $"{level}/<color=#D1FF93><size=26>{cfg.maxLevel}</size></color>";
        psbAttack.fillAmount = (float)attack / maxAtt;
        psbHP.fillAmount = (float)hp / maxHp;
        psbDef.fillAmount = (float)deffend / maxDef;

        // Fixed scales: 3 bullets fills 3 / 6 = 0.5, and an interval of 2 fills 2 / 4 = 0.5.
        // Image.fillAmount is clamped to 0..1, so larger values show a full bar.
        psbWeapon.fillAmount = cfg.bulletCount / 6.0f;
        psbCd.fillAmount = cfg.bulletMakeInterval / 4.0f;
        txtWeapon.text = cfg.bulletCount.ToString();
        txtCD.text = cfg.bulletMakeInterval.ToString();

        // The skill name image is found by hero id and kept hidden until it has loaded and been
        // resized, so the old hero's image is not shown at the wrong size.
        string skillBg = $"ImageSkillBg{selectHeroId}";
        imgSkill.gameObject.SetActive(false);
        LoadImage(skillBg, imgSkill, () => {
            imgSkill.SetNativeSize();
            imgSkill.gameObject.SetActive(true);
        });

        string skillIcon = Singleton<G.Model.HeroDataMgr>.Instance.GetSkillIcon(selectHeroId);
        LoadImage(skillIcon, imgSkillIcon, () => {
            imgSkillIcon.SetNativeSize();
        });

        foreach (var item in this.skillEffects) {
            item.SetActive(item.name.Equals(cfg.skillIconEffect));
        }

        // Price for upgrading from the level shown, even when the button is hidden.
        txtPrice.text = FormatGoldValue(Singleton<G.Model.HeroDataMgr>.Instance.GetUpgradeConsumption(level));
    }

    /// <summary>
    /// Values under 10000 print as is; larger ones are cut to whole ten-thousands with integer
    /// division, so 25000 gives "2万" and 9999 gives "9999".
    /// </summary>
    static string FormatGoldValue(int goldValue) {
        if (goldValue < 10000) {
            return goldValue.ToString();
        } else {
            return $"{goldValue / 10000}万";
        }
    }

    void OnBuyClick(UnityEngine.GameObject go) {
        HeroConfig cfg = Singleton<G.Model.HeroDataMgr>.Instance.GetHeroConfig(selectHeroId);

        // Gold is checked and subtracted before AddHero; when gold is short the fail view opens
        // with the buy origin.
        if (Singleton<G.Model.PlayerInfo>.Instance.Gold >= cfg.buyCost) {
            Singleton<G.Model.PlayerInfo>.Instance.MinusGold(cfg.buyCost, this.viewId);
            Singleton<G.Model.HeroDataMgr>.Instance.AddHero(selectHeroId, RewardHeroGetWayType.Receive);
            F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "role_list_buy_success", "hero_id", selectHeroId.ToString());
        } else {
            G.UI.UIManager.Instance.ShowUIViewByDef(PanelDef.UpgradeUnsuccessfulView, G.UI.CanvasLayerOption.Overlay, null, UpgradeUnsuccessfulView.UpgradeUnsuccessfulViewOrigin.BuyHero);
        }

        // Sent on every tap, while role_list_buy_success goes out only after a purchase.
        F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "role_list_buy", "hero_id", selectHeroId.ToString());
    }
    void OnChangeClcik(UnityEngine.GameObject go) {
        // Only the fighting hero id is changed here; the panel redraw comes from the ChangeHero
        // notice in AcceptEvent.
        Singleton<G.Model.HeroDataMgr>.Instance.ChangeFightHeroId(selectHeroId);
        F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "role_list_go_game", "hero_id", selectHeroId.ToString());
    }

    void OnSignInClick(UnityEngine.GameObject go) {
        F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "heroselect_nvwa_signin_click");
        G.UI.UIManager.Instance.ShowUIViewByDef(PanelDef.SevenDaySignInView, G.UI.CanvasLayerOption.Overlay);
    }

    void OnTreasureHuntClick(UnityEngine.GameObject go) {
        HeroConfig cfg = Singleton<G.Model.HeroDataMgr>.Instance.GetHeroConfig(selectHeroId);
        // Only ids 6 and 5 send their own analytics event; every hero opens the same treasure hunt
        // view.
        if (cfg.id == 6) {
            F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "heroselect_qitiandas_treasureHunt_click");
        } else if (cfg.id == 5) {
            F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "heroselect_sudaji_treasureHunt_click");
        }
        G.UI.UIManager.Instance.ShowUIViewByDef(PanelDef.TreasureHuntView, G.UI.CanvasLayerOption.Overlay, null, TreasureHuntView.TreasureHuntViewOrigin.HeroSelect);
    }

    // onClick
    void OnItemClick(int heroId) {
        // Tapping the hero already selected does nothing, so no voice replay and no refresh.
        if (selectHeroId != heroId) {
            selectHeroId = heroId;
            F.MonoSingleton<AudioManager>.Instance.playVoice(Singleton<G.Model.HeroDataMgr>.Instance.GetHeroConfig(selectHeroId).voice);
            Refresh();

            F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "role_list_clic", "hero_id", selectHeroId.ToString());
        }
    }
    void OnLeftClick(UnityEngine.GameObject go) {
        // Stops at id 1, the lowest id given to list items.
        if (selectHeroId > 1) {
            --selectHeroId;
            F.MonoSingleton<AudioManager>.Instance.playVoice(Singleton<G.Model.HeroDataMgr>.Instance.GetHeroConfig(selectHeroId).voice);
            Refresh();
        }
    }
    void OnRightClcik(UnityEngine.GameObject go) {
        // Stops at heroConfigs.Length, the highest id given to list items.
        if (selectHeroId < heroConfigs.Length) {
            ++selectHeroId;
            F.MonoSingleton<AudioManager>.Instance.playVoice(Singleton<G.Model.HeroDataMgr>.Instance.GetHeroConfig(selectHeroId).voice);
            Refresh();
        }
    }
    void OnOptionClick(UnityEngine.GameObject go) {
        G.UI.UIManager.Instance.ShowUIViewByDef(PanelDef.OptionView, G.UI.CanvasLayerOption.Overlay);
    }

    void OnLevelUpClick(UnityEngine.GameObject go) {
        // 如果正在打开升级界面，下一步引导直接跳过（导致错误点击了升级英雄成功的界面）
        if (G.UI.UIManager.Instance.Isloading) {
            return;
        }
        string msg = string.Empty;
        bool isUp = Singleton<G.Model.HeroDataMgr>.Instance.GetIsUpgrade(selectHeroId, ref msg);
        // Assumes the hero is owned, since GetHeroInfo's result is read with no null check; the
        // level up button only shows for owned heroes. The level is read before UpgradeHero, which
        // is why the show event reports level + 1.
        int level = Singleton<G.Model.HeroDataMgr>.Instance.GetHeroInfo(selectHeroId).Level;

        if (isUp) {
            Singleton<G.Model.HeroDataMgr>.Instance.UpgradeHero(selectHeroId);
            F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "role_list_upgrade_show", "hero_id", $"{selectHeroId}", "hero_level", $"{level + 1}");
        } else {
            G.UI.UIManager.Instance.ShowUIViewByDef(PanelDef.UpgradeUnsuccessfulView, G.UI.CanvasLayerOption.Overlay, null, UpgradeUnsuccessfulView.UpgradeUnsuccessfulViewOrigin.Upgrade);
        }

        // The guide ends whether the upgrade succeeded or failed.
        if (GuideMgr.Instance.IsUpGradeGuid) {
            GuideMgr.Instance.EndTipsGuid();
        }

        F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "role_list_upgrade_click", "hero_id", $"{selectHeroId}", "hero_level", $"{level}");
    }

    void OnSkillClick(UnityEngine.GameObject go) {
        F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "heroselect_skill_click");
        // Shows the selected hero's skill text next to the skill icon.
        SkillTips.Show(Singleton<G.Model.HeroDataMgr>.Instance.GetHeroConfig(selectHeroId).skillData.skillDes, imgSkillIcon.transform, imgSkillIcon.transform, SkillTipPosType.Left);
    }

    void OnCloseClcik(UnityEngine.GameObject go) {
        G.UI.UIManager.Instance.CloseTopView();
    }

    protected override void OnDisable() {
        base.OnDisable();
        // Stay time is sent only if the analytics singleton still exists and some time was
        // recorded.
        if (null != F.MonoSingleton<DataStatistics>.Instance && stayTime > 0) {
            F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", "event", "heroSelectStayTime", "time", stayTime.ToString());
        }
    }
}
