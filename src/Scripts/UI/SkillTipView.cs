/*
 * A tooltip that shows a text next to a reference transform. It hides on a tap or after 10
 * seconds, and hiding moves it back under the cache pool canvas layer.
 */
using G.UI;
using UnityEngine;
using UnityEngine.UI;

public class SkillTipView : MonoBehaviour
{
    private Image img;
    private Text txtTip;
    void Awake()
    {
        img = transform.Find("Image").GetComponent<Image>();
        txtTip = transform.Find("Text").GetComponent<Text>();
        PointerClickListener.Get(gameObject).onClick = (go) =>
        {
            Hide();
        };
    }

    private void Hide()
    {
        // Reparenting to the cache pool layer takes the tip out of the view it was placed beside.
        transform.SetParent(UIManager.Instance.GetCanvasLayer(CanvasLayerOption.CachePool).transform);
        gameObject.SetActive(false);
        // Cancels a pending timed hide so a tap-closed tip is not hidden again later.
        CancelInvoke("Hide");
    }

    public void SetToastTip(string tipText)
    {
        txtTip.text = tipText;
        gameObject.SetActive(true);
        // A new tip restarts the full 10-second timer instead of keeping an older one.
        CancelInvoke("Hide");
        Invoke("Hide", 10f);
    }

    public void SetPos(Transform referTransform, SkillTipPosType type)
    {
        Vector3 offset;
        switch (type)
        {
            case SkillTipPosType.Left:
                offset = new Vector3(-600, 60, 0);
                img.transform.localEulerAngles = Vector3.zero;
                break;
            case SkillTipPosType.Right:
                offset = new Vector3(600, 60, 0);
                img.transform.localEulerAngles = new Vector3(0,180,0);
                break;
            default:
                throw new System.ArgumentOutOfRangeException("type", type, null);
        }
        // The offset is in the reference transform's local space, so its rotation and scale affect
        // the result; Right also flips the image 180 degrees on Y.
        transform.position = referTransform.TransformPoint(offset);
    }
}
