/*
 * Shows a brief tip that shrinks from scale 0.7 to 0.6 over delayDsiappear seconds, then destroys
 * itself.
 */
using UnityEngine;

public class PreShootTip : MonoBehaviour
{
    public float delayDsiappear = 0.1f;
    private float timer;

    private void Start()
    {
        Destroy(gameObject, delayDsiappear);
    }

    void FixedUpdate()
    {
        timer += Time.deltaTime;
        float factor = Mathf.Clamp01(timer / delayDsiappear);
        transform.localScale = Vector3.one * Mathf.Lerp(0.7f, 0.6f, factor);
    }
}
