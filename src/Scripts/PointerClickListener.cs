/*
 * Reuses or adds one click listener on a GameObject and, when the event system reports a pointer
 * click on it, passes that GameObject to the onClick delegate.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 点击监听：PointerClickListener.Get(go).onClick = ...
/// </summary>
public class PointerClickListener : MonoBehaviour, IPointerClickHandler
{
    public VoidDelegate onClick;

    public static PointerClickListener Get(GameObject go)
    {
        PointerClickListener listener = go.GetComponent<PointerClickListener>();
        if (listener == null)
            listener = go.AddComponent<PointerClickListener>();
        return listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        onClick?.Invoke(gameObject);
    }
}
