/*
 * Drives the settings panel: four on/off toggles (music, sound, Dir and Shock), a close button and
 * two buttons that open web pages. Awake caches the widgets by child name, onFirst attaches the
 * click handlers, and onShow paints each toggle from the state held by AudioManager and
 * PlayerInfo. Each click handler flips its setting in that owner, repaints by reading the state
 * back, and sends an analytics event through SetAndroidData.
 */
using UnityEngine;
using G.UI;
using UnityEngine.UI;
using G.Model;

public class OptionView : BaseView
{
    #region Unity生命周期方法
    /// <summary>
    /// Each toggle has a button, an Image moved to the on or off side, and two labels, one for each
    /// side.
    /// </summary>
    Button btnClose;
    Button btnMusic;
    Image imgMusic;
    Text txtMusicON;
    Text txtMusicOff;


    Button btnSound;
    Image imgSound;
    Text txtSoundON;
    Text txtSoundOff;


    Button btnDir;
    Image imgDir;
    Text txtDirON;
    Text txtDirOff;


    Button btnShock;
    Image imgShock;
    Text txtShockON;
    Text txtShockOff;

    Button btnUse;
    Button btnPrivacy;

    /// <summary>
    /// Every toggle button must contain children named Image, txtOn and txtOff; if a name is
    /// missing, Find returns null and the chained GetComponent call throws here.
    /// </summary>
    void Awake()
    {
        btnClose = transform.Find("btnClose").GetComponent<Button>();
        btnMusic = transform.Find("btnMusic").GetComponent<Button>();
        imgMusic = btnMusic.transform.Find("Image").GetComponent<Image>();
        txtMusicON = btnMusic.transform.Find("txtOn").GetComponent<Text>();
        txtMusicOff = btnMusic.transform.Find("txtOff").GetComponent<Text>();


        btnSound = transform.Find("btnSound").GetComponent<Button>();
        imgSound = btnSound.transform.Find("Image").GetComponent<Image>();
        txtSoundON = btnSound.transform.Find("txtOn").GetComponent<Text>();
        txtSoundOff = btnSound.transform.Find("txtOff").GetComponent<Text>();


        btnDir = transform.Find("btnDir").GetComponent<Button>();
        imgDir = btnDir.transform.Find("Image").GetComponent<Image>();
        txtDirON = btnDir.transform.Find("txtOn").GetComponent<Text>();
        txtDirOff = btnDir.transform.Find("txtOff").GetComponent<Text>();


        btnShock = transform.Find("btnShock").GetComponent<Button>();
        imgShock = btnShock.transform.Find("Image").GetComponent<Image>();
        txtShockON = btnShock.transform.Find("txtOn").GetComponent<Text>();
        txtShockOff = btnShock.transform.Find("txtOff").GetComponent<Text>();

        btnUse = transform.Find("btnUse").GetComponent<Button>();
        btnPrivacy = transform.Find("btnPrivacy").GetComponent<Button>();
    }

    /// <summary>
    /// Local x of the toggle Image is +52 for on and -52 for off. Both font sizes are 36, so the on
    /// and off labels differ only in color.
    /// </summary>
    Vector3 ON = new Vector3(52, 0, 0);
    string colorON = "#FEF0C9FF";
    int fontSizeON = 36;

    Vector3 OFF = new Vector3(-52, 0, 0);
    string colorOff = "#F2E1B6FF";
    int fontSizeOff = 36;


    /// <summary>
    /// Handlers are assigned with =, so running this again replaces the delegates instead of
    /// stacking them.
    /// </summary>
    protected override void onFirst()
    {
        base.onFirst();
        PointerClickListener.Get(btnClose.gameObject).onClick = OnCloseClick;
        PointerClickListener.Get(btnMusic.gameObject).onClick = OnMusicClick;
        PointerClickListener.Get(btnSound.gameObject).onClick = OnSoundClick;
        PointerClickListener.Get(btnShock.gameObject).onClick = OnShockClick;
        PointerClickListener.Get(btnDir.gameObject).onClick = OnDirClick;
        PointerClickListener.Get(btnUse.gameObject).onClick = OnAgreementClick;
        PointerClickListener.Get(btnPrivacy.gameObject).onClick = OnPrivacyClick;
    }

    /// <summary>
    /// Repaints on every show so the toggles match changes made elsewhere. Music and sound count as
    /// on when their mute flag is false, while Dir and Shock use the PlayerInfo flags directly.
    /// </summary>
    protected override void onShow(params object[] args)
    {
        RefreshImgPos(imgMusic, F.MonoSingleton<AudioManager>.Instance.IsMusicMute == false);
        RefreshImgPos(imgSound, F.MonoSingleton<AudioManager>.Instance.IsSoundMute == false);
        RefreshImgPos(imgDir, Singleton<PlayerInfo>.Instance.IsDir);
        RefreshImgPos(imgShock, Singleton<PlayerInfo>.Instance.IsShock);

        RefreshText(txtMusicON, txtMusicOff, F.MonoSingleton<AudioManager>.Instance.IsMusicMute == false);
        RefreshText(txtSoundON, txtSoundOff, F.MonoSingleton<AudioManager>.Instance.IsSoundMute == false);
        RefreshText(txtDirON, txtDirOff, Singleton<PlayerInfo>.Instance.IsDir);
        RefreshText(txtShockON, txtShockOff, Singleton<PlayerInfo>.Instance.IsShock);
    }
    #endregion

    void RefreshImgPos(Image image, bool isOpen)
    {
        if (isOpen)
        {
            image.transform.localPosition = ON;
        }
        else
        {
            image.transform.localPosition = OFF;
        }
    }

    /// <summary>
    /// Highlights the label for the current state: when on, txtOn gets colorON and txtOff gets
    /// colorOff, and the two colors swap when off.
    /// </summary>
    void RefreshText(Text txtOn, Text txtOff, bool isOpen)
    {
        if (isOpen)
        {
            txtOn.color = Utils.StringToColor(colorON);
            txtOn.fontSize = fontSizeON;

            txtOff.color = Utils.StringToColor(colorOff);
            txtOff.fontSize = fontSizeOff;
        }
        else
        {
            txtOn.color = Utils.StringToColor(colorOff);
            txtOn.fontSize = fontSizeOff;

            txtOff.color = Utils.StringToColor(colorON);
            txtOff.fontSize = fontSizeON;
        }
    }


    void OnCloseClick(GameObject go) {
		UIManager.Instance.CloseTopView(true);
    }


    /// <summary>
    /// isOpen holds the mute flag before the click, and SetMusic receives its negation. The event
    /// reports that earlier flag, so a click made while muted sends set_music_click_1.
    /// </summary>
    void OnMusicClick(GameObject go)
    {
        bool isOpen = F.MonoSingleton<AudioManager>.Instance.IsMusicMute;
        F.MonoSingleton<AudioManager>.Instance.SetMusic(!isOpen);

        RefreshImgPos(imgMusic, F.MonoSingleton<AudioManager>.Instance.IsMusicMute == false);
        RefreshText(txtMusicON, txtMusicOff, F.MonoSingleton<AudioManager>.Instance.IsMusicMute == false);
        SetAndroidData("set_music_click", isOpen);
    }


    /// <summary>
    /// Same pattern as music: the event suffix comes from the sound mute flag read before SetSound.
    /// </summary>
    void OnSoundClick(GameObject go)
    {
        bool isOpen = F.MonoSingleton<AudioManager>.Instance.IsSoundMute;
        F.MonoSingleton<AudioManager>.Instance.SetSound(!isOpen);

        RefreshImgPos(imgSound, F.MonoSingleton<AudioManager>.Instance.IsSoundMute == false);
        RefreshText(txtSoundON, txtSoundOff, F.MonoSingleton<AudioManager>.Instance.IsSoundMute == false);
        SetAndroidData("set_sound_click", isOpen);
    }

    /// <summary>
    /// Unlike music and sound, the event reports the new value, so turning Dir on sends
    /// set_operate_click_1.
    /// </summary>
    void OnDirClick(GameObject go)
    {
        bool isOpen = Singleton<PlayerInfo>.Instance.IsDir;
        Singleton<PlayerInfo>.Instance.SetDir(!isOpen);

        RefreshImgPos(imgDir, Singleton<PlayerInfo>.Instance.IsDir);
        RefreshText(txtDirON, txtDirOff, Singleton<PlayerInfo>.Instance.IsDir);
        SetAndroidData("set_operate_click", !isOpen);
    }

    /// <summary>
    /// The event carries the new Shock value, so turning it off sends set_shake_click_0.
    /// </summary>
    void OnShockClick(GameObject go)
    {
        bool isOpen = Singleton<PlayerInfo>.Instance.IsShock;
        Singleton<PlayerInfo>.Instance.SetShock(!isOpen);

        RefreshImgPos(imgShock, Singleton<PlayerInfo>.Instance.IsShock);
        RefreshText(txtShockON, txtShockOff, Singleton<PlayerInfo>.Instance.IsShock);
        SetAndroidData("set_shake_click", !isOpen);
    }

    /// <summary>
    /// Hands a fixed page address to DataStatistics to open; nothing in the view changes.
    /// </summary>
    void OnPrivacyClick(GameObject go)
    {
        F.MonoSingleton<DataStatistics>.Instance.OpenWebPage_U2A("http://cdn.example/web_site/archers_war/privacy_policy.html");
    }

    void OnAgreementClick(GameObject go)
    {
        F.MonoSingleton<DataStatistics>.Instance.OpenWebPage_U2A("http://cdn.example/web_site/archers_war/user_agreement.html");
    }

    // 写数据
    public void SetAndroidData(string keyValue, bool isOn)
    {
        // Appends _1 or _0 to the key and sends it as an event pair with archer_client as the
        // first argument; for example, set_sound_click with true becomes set_sound_click_1.
        if (isOn)
        {
            F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", new[] {
                    "event", string.Format("{0}_{1}", keyValue, 1)});
        }
        else
        {
            F.MonoSingleton<DataStatistics>.Instance.SendToAndroidJsonData_U2A("archer_client", new[] {
                    "event", keyValue + "_0" });
        }
    }
}
