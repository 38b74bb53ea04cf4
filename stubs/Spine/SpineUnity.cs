// Stand-in for spine-unity (namespace Spine.Unity: SkeletonDataAsset, SkeletonRenderer, SkeletonAnimation, SkeletonGraphic): components holding placeholder data and a remembered AnimationState.
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);

    public interface ISkeletonComponent { SkeletonDataAsset SkeletonDataAsset { get; } Skeleton Skeleton { get; } }
    public interface IAnimationStateComponent { Spine.AnimationState AnimationState { get; } }
    public interface ISkeletonAnimation { event UpdateBonesDelegate UpdateComplete; Skeleton Skeleton { get; } }

    // Placeholder skeleton data: the asset loader makes one per address (name = address).
    public class SkeletonDataAsset : ScriptableObject { }

    public class SkeletonRenderer : MonoBehaviour, ISkeletonComponent
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        public Skeleton skeleton;
        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;
        public Skeleton Skeleton { get { Initialize(false); return skeleton; } }
        // A copied component (Instantiate) must not share the original's runtime objects.
        public bool valid => skeleton != null && ReferenceEquals(skeleton.owner, this);

        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            skeleton = new Skeleton { owner = this };
            if (!string.IsNullOrEmpty(initialSkinName)) skeleton.SetSkin(initialSkinName);
        }

        public virtual void ClearState() { }
        protected virtual void Awake() => Initialize(false);
    }

    public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation, IAnimationStateComponent
    {
        public Spine.AnimationState state;
        public string startingAnimation;
        public bool loop;
        public float timeScale = 1f;
        bool pendingUpdateComplete;
        public event UpdateBonesDelegate UpdateComplete;
        public Spine.AnimationState AnimationState { get { Initialize(false); return state; } }

        public string AnimationName
        {
            get => AnimationState.GetCurrent(0)?.Animation?.Name;
            set { if (string.IsNullOrEmpty(value)) AnimationState.ClearTrack(0); else AnimationState.SetAnimation(0, value, loop); }
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            base.Initialize(overwrite);
            state = new Spine.AnimationState();
            if (!string.IsNullOrEmpty(startingAnimation)) state.SetAnimation(0, startingAnimation, loop);
            pendingUpdateComplete = true;
        }

        public override void ClearState() { state?.ClearTracks(); }

        void Update()
        {
            if (!valid) return;
            state.Update(Time.deltaTime * timeScale);
            // UpdateComplete fires only on the first Update after each Initialize; spine-unity
            // raises it every frame after applying the animation to the bones.
            if (pendingUpdateComplete) { pendingUpdateComplete = false; UpdateComplete?.Invoke(this); }
        }
    }

    public class SkeletonGraphic : MaskableGraphic, ISkeletonComponent, ISkeletonAnimation, IAnimationStateComponent
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;
        Skeleton skeleton;
        Spine.AnimationState state;
        bool pendingUpdateComplete;
        public event UpdateBonesDelegate UpdateComplete;
        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;
        public bool IsValid => skeleton != null && ReferenceEquals(skeleton.owner, this);
        public Skeleton Skeleton { get { Initialize(false); return skeleton; } set { skeleton = value; } }
        public Spine.AnimationState AnimationState { get { Initialize(false); return state; } }

        public void Initialize(bool overwrite)
        {
            if (IsValid && !overwrite) return;
            skeleton = new Skeleton { owner = this };
            if (!string.IsNullOrEmpty(initialSkinName)) skeleton.SetSkin(initialSkinName);
            state = new Spine.AnimationState();
            if (!string.IsNullOrEmpty(startingAnimation)) state.SetAnimation(0, startingAnimation, startingLoop);
            pendingUpdateComplete = true;
        }

        /// <summary>
        /// Does nothing here; spine-unity resizes the RectTransform to fit the skeleton's bounds.
        /// </summary>
        public void MatchRectTransformWithBounds() { }

        protected virtual void Awake() => Initialize(false);

        void Update()
        {
            if (!IsValid) return;
            state.Update(Time.deltaTime * timeScale);
            if (pendingUpdateComplete) { pendingUpdateComplete = false; UpdateComplete?.Invoke(this); }
        }
    }
}
