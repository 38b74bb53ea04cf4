/*
 * Holds a Hero reference on a scene object and can destroy every grandchild under its direct
 * children, leaving those children in place.
 */
using UnityEngine;

public class HeroMono : MonoBehaviour 
{
    public Hero hero;

    public void ClearColliderChild()
    {
        int count = this.transform.childCount;
        for (int i = 0; i < count; ++i)
        {
            Transform child = this.transform.GetChild(i);
            ClearChild(child);
        }
    }
    void ClearChild(Transform tr)
    {
        // Iterates backward because DestroyImmediate removes each child at once, which would
        // otherwise shift the indices still to be visited.
        for (int i = tr.childCount - 1; i >= 0; i --)
        {
            DestroyImmediate(tr.GetChild(i).gameObject);
        }
    }
}
