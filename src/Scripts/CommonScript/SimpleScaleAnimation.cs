/*
 * Pulses the object's scale along a repeating curve while SetAnimationState(true) is set, and
 * eases back to the starting scale otherwise.
 */
using UnityEngine;

public class SimpleScaleAnimation : MonoBehaviour
{
    Vector3 orignalScale;
    public AnimationCurve animatioinCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.3f, 1.2f), new Keyframe(0.6f, 1f));
    private float length;

    void Start()
    {
        orignalScale = this.transform.localScale;
        // length is the time of the curve's last key, which is 0.6 for the default curve.
        length = animatioinCurve[animatioinCurve.length -1].time;
    }

    private bool isAnimation = false;
    void Update()
    {
        if (isAnimation)
        {
            // Example: at Time.time 1.0 with length 0.6, t is 0.4, between the 1.2 and 1.0 keys.
            var t = Time.time % length;
            this.transform.localScale = orignalScale * animatioinCurve.Evaluate(t);
        }
        else
        {
            this.transform.localScale =  Vector3.Lerp(this.transform.localScale, orignalScale, Time.deltaTime * 5f);
        }
    }

    public void SetAnimationState(bool state)
    {
        isAnimation = state;
    }
}
