/*
 * Fades the alpha of every UI Graphic on this object and its children along a curve over length
 * seconds, then loops or deactivates the object. Start gathers the graphics once, Update advances
 * a timer by real time and writes the curve value as alpha, and Restart rewinds to full opacity
 * and reactivates.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SimpleFadeAnimation : MonoBehaviour
{
    UnityEngine.UI.Graphic[] graphics;
    float timer;

    public Action Complete;
    public bool loop = false; 
    public AnimationCurve animatioinCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
    public float length = 10f; 
    
    private float mLastTime;
    private void Start()
    {
        var graphicList = new System.Collections.Generic.List<Graphic>();
        var ownGraphic = this.gameObject.GetComponent<Graphic>(); 
        if(ownGraphic) 
            graphicList.Add(ownGraphic);
        var childGraphics = this.gameObject.GetComponentsInChildren<Graphic>();
        if(childGraphics!=null && childGraphics.Length>0)
            graphicList.AddRange(childGraphics);
        graphics = graphicList.ToArray();
        mLastTime = Time.realtimeSinceStartup;
    }


    void Update()
    {
        // Real time since the last frame is used, so the fade keeps running when Time.timeScale is
        // zero.
        var deltaTime = Time.realtimeSinceStartup - mLastTime;
        
        timer += deltaTime;
        if (timer < length)
        {
            // Example: with length 10 and timer 5, ratio is 0.5, which the default curve maps to
            // an alpha of 0.5.
            var ratio = timer / length;
            
            var value = animatioinCurve.Evaluate(ratio);
            Fade(value);
        }
        else
        {
            if (loop)
                timer = 0f;
            else
                this.gameObject.SetActive(false);
            // Fires on every completed cycle when looping, or once as the object goes inactive.
            Complete?.Invoke();
        }
        mLastTime = Time.realtimeSinceStartup;
    }

    public void Restart()
    {
        timer = 0f;
        Fade(1f);
        this.gameObject.SetActive(true);
        // Resetting the reference time keeps the inactive period from being added to timer.
        mLastTime = Time.realtimeSinceStartup;
    }
    
    private void Fade(float ratio)
    {
        if (graphics == null || graphics.Length == 0) return;
        for (int i = 0; i < graphics.Length; i++)
        {
            var g = graphics[i];
            if (g)
            {
                // Only alpha changes; the red, green and blue channels keep their current values.
                g.color = new Color(g.color.r, g.color.g, g.color.b, ratio);
            }
        }
    }
}
