/*
 * Shows floating damage numbers using two pools, one for head hits and one for normal hits. ShowHp
 * reuses a queued item of the requested kind or clones the matching hidden template, places it at
 * the given world position and sets its number. Each HpItem runs its own timeline: it moves 1.5
 * units up over 1 second, holds for 1 second, fades over 1 second, then deactivates and marks
 * itself ended. The view's Update advances the shown items and returns ended ones to the queue
 * that matches their barType.
 */
using G.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FloatHurtNumView : BaseView
{
    private class HpItem
    {
        private Vector3 offset = Vector3.up * 1.5f;
        private GameObject target;
        /// <summary>
        /// Holds the Graphic on the target and every Graphic under it, so Fade changes the alpha of
        /// the whole popup.
        /// </summary>
        private List<Graphic> graphics = new List<Graphic>();
        private bool isEnd;
        private float timer;
        private Vector3 animationDestPosition;
        private float durationMove = 1f;
        private float durationStay = 1f;
        private float durationFade = 1f;
        private AnimationState animationState = AnimationState.None;
        public HpBarType barType;

        public HpItem(Vector3 startPos, GameObject controlTarget)
        {
            var root = controlTarget.GetComponent<Graphic>();
            if (root)
            {
                graphics.Add(root);
            }
            var graphicArray = controlTarget.GetComponentsInChildren<Graphic>();
            if (graphicArray != null && graphicArray.Length > 0)
            {
                graphics.AddRange(graphicArray);
            }
            this.target = controlTarget;
            Reset(startPos);
        }

        public bool IsEnd()
        {
            return isEnd;
        }

        /// <summary>
        /// Restarts the timeline at the Move phase, places the target at startPos and restores full
        /// alpha. Reused items need this because they ended inactive at alpha 0.
        /// </summary>
        public void Reset(Vector3 startPos)
        {
            timer = 0f;
            isEnd = false;
            animationState = AnimationState.Move;
            animationDestPosition = startPos + offset;
            target.transform.position = startPos;
            target.SetActive(true);
            Fade(1f);
        }

        public void SetNumber(int number)
        {
            if (target)
            {
                var txtT = target.transform.Find("Text");
                if (txtT)
                {
                    txtT.GetComponent<Text>().text = number.ToString();
                }
            }
        }

        /// <summary>
        /// The timer resets to zero at each phase change, so any time past a phase's duration is
        /// dropped rather than carried into the next phase.
        /// </summary>
        public void Update()
        {
            timer += Time.deltaTime;
            switch (animationState)
            {
                case AnimationState.Move:
                    {
                        float progress = Mathf.Clamp01(timer / durationMove);
                        Move(progress);
                        if (timer >= durationMove)
                        {
                            animationState = AnimationState.Stay;
                            timer = 0f;
                        }
                        break;
                    }

                case AnimationState.Stay:
                    {
                        if (timer >= durationStay)
                        {
                            animationState = AnimationState.Fade;
                            timer = 0f;
                        }
                        break;
                    }
                case AnimationState.Fade:
                    {
                        float progress = Mathf.Clamp01(timer / durationFade);
                        Fade(1f - progress);
                        if (timer >= durationFade)
                        {
                            // Once the phase is None, no case matches, so later calls only advance
                            // the timer.
                            animationState = AnimationState.None;
                            timer = 0f;
                            End();
                        }
                        break;
                    }
            }
        }

        private void Move(float progress)
        {
            if (target)
            {
                // Lerping from the current position by a growing factor eases out, and the target
                // lands on the destination when progress reaches 1.
                target.transform.position = Vector3.Lerp(target.transform.position, animationDestPosition, progress);
            }
        }

        private void End()
        {
            isEnd = true;
            target.SetActive(false);
        }

        private void Fade(float alpha)
        {
            for (int i = 0; i < graphics.Count; i++)
            {
                var g = graphics[i];
                if (g)
                {
                    // Keeps the RGB values and replaces only the alpha.
                    var color = new Color(g.color.r, g.color.g, g.color.b, alpha);
                    g.color = color;
                }
            }
        }
    }

    private enum AnimationState
    {
        Move = 0,
        Stay,
        Fade,
        None
    }

    private enum HpBarType
    {
        Head = 0,
        Normal
    }

    private GameObject prefabHeadHited;
    private GameObject prefabNormalHited;
    /// <summary>
    /// Items move from hpItemOnShow into their kind's queue when they end, and back again when
    /// ShowHp reuses them.
    /// </summary>
    private List<HpItem> hpItemOnShow = new List<HpItem>(4);
    private Queue<HpItem> hpItemCacheHead = new Queue<HpItem>(4);
    private Queue<HpItem> hpItemCacheNormal = new Queue<HpItem>(4);

    private void Awake()
    {
        // The templates stay hidden; clones are switched on by HpItem.Reset.
        prefabHeadHited = transform.Find("head_hit").gameObject;
        prefabNormalHited = transform.Find("normal_hit").gameObject;
        prefabHeadHited.gameObject.SetActive(false);
        prefabNormalHited.gameObject.SetActive(false);
    }

    public void ShowHp(Vector3 pos, int number, bool isHead)
    {
        HpItem hpItem = null;
        // The view activates itself so its Update keeps driving the items.
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }
        if (isHead)
        {
            if (hpItemCacheHead.Count > 0)
            {
                hpItem = hpItemCacheHead.Dequeue();
            }
        }
        else
        {
            if (hpItemCacheNormal.Count > 0)
            {
                hpItem = hpItemCacheNormal.Dequeue();
            }
        }
        if (hpItem == null)
        {
            var prefab = isHead ? prefabHeadHited : prefabNormalHited;
            var go = GameObject.Instantiate(prefab);
            go.gameObject.name = prefab.name;
            go.transform.SetParent(transform);
            go.transform.localScale = Vector3.one;
            hpItem = new HpItem(pos, go);
            // barType decides which queue receives the item when it ends.
            hpItem.barType = isHead ? HpBarType.Head : HpBarType.Normal;
        }
        hpItem.Reset(pos);
        hpItem.SetNumber(number);
        hpItemOnShow.Add(hpItem);
    }

    void Update()
    {
        // Iterating backwards lets RemoveAt run without skipping items. An item that ends during
        // this frame's update is recycled on the next frame.
        for (var i = hpItemOnShow.Count - 1; i >= 0; i--)
        {
            var hpItem = hpItemOnShow[i];
            if (hpItem.IsEnd())
            {
                hpItemOnShow.RemoveAt(i);
                if (hpItem.barType == HpBarType.Normal)
                {
                    hpItemCacheNormal.Enqueue(hpItem);
                }
                else
                {
                    hpItemCacheHead.Enqueue(hpItem);
                }
            }
            else
            {
                hpItem.Update();
            }
        }
    }
}
