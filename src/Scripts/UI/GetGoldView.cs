/*
 * Full-screen popup whose get and close buttons both just close the topmost view; each show
 * stretches the inner canvas to fill its parent.
 */
using G.UI;
using UnityEngine;
using UnityEngine.UI;

public class GetGoldView : BaseView
{
    private Image imgIcon;
    private Text txtNum;
    private Button btnGet;
    private Button btnClose;

    private Canvas canvas;

    private void Awake()
    {
        // Every child lookup below goes through this canvas, so it must be found first.
        canvas = transform.Find("Canvas").GetComponent<Canvas>();

        imgIcon = canvas.transform.Find("imgGold").GetComponent<Image>();
        txtNum = canvas.transform.Find("Text_gold").GetComponent<Text>();
        btnGet = canvas.transform.Find("btnGet").GetComponent<Button>();
        btnClose = canvas.transform.Find("close").GetComponent<Button>();
    }

    protected override void onFirst()
    {
        PointerClickListener.Get(btnGet.gameObject).onClick = OnCloseClick;
        PointerClickListener.Get(btnClose.gameObject).onClick = OnCloseClick;
    }

    protected override void onShow(params object[] args)
    {
        // The rect is anchored from the bottom-left corner to UiAnchor.UpperRight, with zero
        // offset and zero size delta, so it covers exactly the anchored area.
        RectTransform rect = canvas.transform as RectTransform;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = UiAnchor.UpperRight;
        rect.anchoredPosition = Vector2.zero;
        rect.sizeDelta = Vector2.zero;
    }

    private void OnCloseClick(GameObject go)
    {
        UIManager.Instance.CloseTopView();
    }
}
