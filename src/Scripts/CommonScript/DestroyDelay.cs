/*
 * Destroys its own GameObject delayDestroyTime seconds after Start runs.
 */
using UnityEngine;

public class DestroyDelay : MonoBehaviour
{
    public float delayDestroyTime = 1f;

    void Start()
    {
        Destroy(this.gameObject, delayDestroyTime);
    }
}
