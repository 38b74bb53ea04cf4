/*
 * Hooks up two buttons: one asks the UI manager to open the GetNewHeroView panel on the Game
 * canvas layer, and the other closes the top view.
 */
using G.UI;
using UnityEngine;
using UnityEngine.UI;

public class StoreView : BaseView
{
    public Button btn;
    public Button cbtn;

    private void Awake()
    {
        // Both button fields must be assigned before Awake runs, because adding a listener to an
        // unassigned button throws.
        btn.onClick.AddListener(Open);
        cbtn.onClick.AddListener(Close);
    }


    private void Open()
    {
        Debug.Log("StoreView");
        UIManager.Instance.ShowUIViewById((int)PanelDef.GetNewHeroView, CanvasLayerOption.Game);
    }


    private void Close()
    {
        UIManager.Instance.CloseTopView();
    }

}
