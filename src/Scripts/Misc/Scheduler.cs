/*
 * Runs delayed and repeating callbacks from one list held by the Scheduler singleton. AddTimer
 * counts down seconds, AddFramer counts down frames, and UnRegTimer removes entries by delegate.
 * This is a plain class, not a MonoBehaviour, so nothing advances until a caller invokes Update
 * once per frame. Update walks a snapshot of the list, so callbacks can add or remove entries
 * while it runs; entries added during a pass start on the next call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Scheduler : Singleton<Scheduler>
{
    /// <summary>
    /// One pending callback. useFrame selects frame mode (frame, frameCounter) or time mode
    /// (interval, timer).
    /// </summary>
    private class ScheduledAction
    {
        public Action action;
        public float interval;
        public float timer;
        public bool loop;
        public int repeat;
        public bool useFrame;
        public int frame;
        public int frameCounter;
    }

    private List<ScheduledAction> allAction = new List<ScheduledAction>();

    /// <summary>
    /// The first call fires after delay seconds and each later call after another delay. With loop
    /// false, repeat 0 fires once and repeat 3 fires three times.
    /// </summary>
    public void AddTimer(Action action, float delay, bool loop = false, int repeat = 0)
    {
        var ser = new ScheduledAction { action = action, loop = loop, repeat = repeat, timer = delay, interval = delay };
        allAction.Add(ser);
    }

    /// <summary>
    /// With frame 1 the callback runs on the next Update. repeat is decremented before the check,
    /// so repeat 0 and repeat 1 both fire once, while repeat 3 fires three times.
    /// </summary>
    public void AddFramer(Action action, int frame, bool loop = false, int repeat = 0)
    {
        var ser = new ScheduledAction
        {
            action = action,
            loop = loop,
            repeat = repeat,
            frame = frame,
            frameCounter = frame,
            useFrame = true
        };
        allAction.Add(ser);
    }

    public void UnRegTimer(Action action)
    {
        // Walks backward so RemoveAt does not shift entries still to be visited. Every entry whose
        // delegate equals action is dropped, so duplicate registrations all go.
        for (var i = allAction.Count - 1; i >= 0; i--)
        {
            if (allAction[i].action == action)
            {
                allAction.RemoveAt(i);
            }
        }
    }

    public void Update()
    {
        var count = allAction.Count;
        if (count > 0)
        {
            // The copy lets callbacks change allAction without breaking this loop.
            var actions = allAction.ToArray();
            for (var i = count - 1; i >= 0; i--)
            {
                var ser = actions[i];
                // Skips entries removed earlier in this pass, for example by a callback calling
                // UnRegTimer.
                if (!allAction.Contains(ser))
                    continue;
                if (ser.useFrame)
                {
                    ser.frameCounter--;
                    if (ser.frameCounter <= 0)
                    {
                        ser.action?.Invoke();
                        // Looping entries never end on their own; only UnRegTimer removes them.
                        if (ser.loop)
                            ser.frameCounter = ser.frame;
                        else
                        {
                            ser.repeat--;
                            if (ser.repeat > 0)
                                ser.frameCounter = ser.frame;
                            else
                                allAction.Remove(ser);
                        }
                    }
                }
                else
                {
                    ser.timer -= Time.deltaTime;
                    if (ser.timer <= 0)
                    {
                        // The timer resets before the callback runs, and any overshoot is dropped:
                        // timer -0.02 with interval 1 becomes 1, not 0.98.
                        ser.timer = ser.interval;
                        ser.action?.Invoke();
                        if (!ser.loop)
                        {
                            if (ser.repeat > 0)
                            {
                                ser.repeat--;
                                if (ser.repeat == 0)
                                    allAction.Remove(ser);
                            }
                            else
                                allAction.Remove(ser);
                        }
                    }
                }
            }
        }
    }
}
