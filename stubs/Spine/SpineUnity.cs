// Stand-in for the Spine Unity runtime (Spine.Unity.SkeletonDataAsset, SkeletonRenderer, SkeletonAnimation, SkeletonGraphic, MeshGenerator): components that advance Spine animation state on the game's time; no meshes.
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    // No meshes are built; it only exists so the mesh hooks have their type.
    public class MeshGenerator
    {
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        public TextAsset skeletonJSON;
        public float scale = 0.01f;
        public float defaultMix;

        SkeletonData skeletonData;
        AnimationStateData stateData;

        public void Clear()
        {
            skeletonData = null;
            stateData = null;
        }

        // Without a skeleton file the data is a placeholder in which any named animation lasts one second.
        public SkeletonData GetSkeletonData(bool quiet)
        {
            // The quiet flag is ignored: the Spine runtime gives null when no skeleton file is set
            // (logging an error unless quiet), where this stub builds the placeholder below.
            if (skeletonData != null)
                return skeletonData;
            if (skeletonJSON != null)
            {
                // Only JSON text is read here; the Spine runtime also loads binary skeleton files
                // and attaches regions from atlas assets.
                skeletonData = new SkeletonJson { Scale = scale }.ReadSkeletonData(new StringReader(skeletonJSON.text));
            }
            else
            {
                skeletonData = new SkeletonData { placeholder = true };
            }
            skeletonData.name = name;
            stateData = new AnimationStateData(skeletonData) { DefaultMix = defaultMix };
            return skeletonData;
        }

        public AnimationStateData GetAnimationStateData()
        {
            if (stateData == null)
                GetSkeletonData(false);
            return stateData;
        }
    }

    public class SkeletonRenderer : MonoBehaviour, ISkeletonComponent, IHasSkeletonDataAsset
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        public bool initialFlipX, initialFlipY;
        [System.NonSerialized] public bool valid;
        [System.NonSerialized] public Skeleton skeleton;

        public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        public virtual void ClearState()
        {
            if (skeleton != null)
                skeleton.SetToSetupPose();
        }

        public virtual void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
                return;
            valid = false;
            skeleton = null;
            if (skeletonDataAsset == null)
                return;
            SkeletonData skeletonData = skeletonDataAsset.GetSkeletonData(false);
            if (skeletonData == null)
                return;
            valid = true;
            skeleton = new Skeleton(skeletonData) { ScaleX = initialFlipX ? -1 : 1, ScaleY = initialFlipY ? -1 : 1 };
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default")
                skeleton.SetSkin(initialSkinName);
        }

        public virtual void Awake()
        {
            Initialize(false);
        }
    }

    public class SkeletonAnimation : SkeletonRenderer, ISkeletonAnimation, IAnimationStateComponent
    {
        public Spine.AnimationState state;
        public bool loop;
        public float timeScale = 1;
        [SerializeField] protected string _animationName;

        public event UpdateBonesDelegate UpdateLocal;
        public event UpdateBonesDelegate UpdateWorld;
        public event UpdateBonesDelegate UpdateComplete;

        public Spine.AnimationState AnimationState { get { return state; } }

        public string AnimationName
        {
            get
            {
                if (!valid) return null;
                TrackEntry entry = state.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                if (_animationName == value) return;
                _animationName = value;
                if (string.IsNullOrEmpty(value))
                    state.ClearTrack(0);
                else
                    state.SetAnimation(0, value, loop);
            }
        }

        public override void ClearState()
        {
            base.ClearState();
            if (state != null)
                state.ClearTracks();
        }

        public override void Initialize(bool overwrite)
        {
            if (valid && !overwrite)
                return;
            base.Initialize(overwrite);
            if (!valid)
                return;
            state = new Spine.AnimationState(skeletonDataAsset.GetAnimationStateData());
            if (!string.IsNullOrEmpty(_animationName))
            {
                Animation animationObject = skeletonDataAsset.GetSkeletonData(false).FindAnimation(_animationName);
                if (animationObject != null)
                    state.SetAnimation(0, animationObject, loop);
            }
        }

        void Update()
        {
            Update(Time.deltaTime);
        }

        public void Update(float deltaTime)
        {
            if (!valid)
                return;
            deltaTime *= timeScale;
            skeleton.Update(deltaTime);
            state.Update(deltaTime);
            state.Apply(skeleton);
            // The Spine runtime recomputes bone world transforms with
            // skeleton.UpdateWorldTransform after UpdateLocal and again after UpdateWorld; this
            // stub never does, so these handlers get no freshly computed world values.
            if (UpdateLocal != null) UpdateLocal(this);
            if (UpdateWorld != null) UpdateWorld(this);
            if (UpdateComplete != null) UpdateComplete(this);
        }
    }

    public class SkeletonGraphic : MaskableGraphic, ISkeletonComponent, IAnimationStateComponent, ISkeletonAnimation, IHasSkeletonDataAsset
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        public bool initialFlipX, initialFlipY;
        public string startingAnimation;
        public bool startingLoop;
        public float timeScale = 1f;
        public bool freeze;
        public bool unscaledTime;

        protected Skeleton skeleton;
        protected Spine.AnimationState state;
        readonly MeshGenerator meshGenerator = new MeshGenerator();

        public event UpdateBonesDelegate UpdateLocal;
        public event UpdateBonesDelegate UpdateWorld;
        public event UpdateBonesDelegate UpdateComplete;

        public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }
        public Skeleton Skeleton { get { Initialize(false); return skeleton; } internal set { skeleton = value; } }
        public SkeletonData SkeletonData { get { return skeleton == null ? null : skeleton.data; } }
        public bool IsValid { get { return skeleton != null; } }
        public Spine.AnimationState AnimationState { get { Initialize(false); return state; } }
        public MeshGenerator MeshGenerator { get { return meshGenerator; } }

        protected override void Awake()
        {
            base.Awake();
            if (!IsValid)
                Initialize(false);
        }

        public virtual void Update()
        {
            if (freeze)
                return;
            Update(unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        public virtual void Update(float deltaTime)
        {
            if (!IsValid)
                return;
            deltaTime *= timeScale;
            skeleton.Update(deltaTime);
            state.Update(deltaTime);
            state.Apply(skeleton);
            // As in SkeletonAnimation here, no UpdateWorldTransform runs between these callbacks,
            // unlike the Spine runtime.
            if (UpdateLocal != null) UpdateLocal(this);
            if (UpdateWorld != null) UpdateWorld(this);
            if (UpdateComplete != null) UpdateComplete(this);
        }

        public void Clear()
        {
            skeleton = null;
        }

        public void Initialize(bool overwrite)
        {
            if (IsValid && !overwrite)
                return;
            if (skeletonDataAsset == null)
                return;
            SkeletonData skeletonData = skeletonDataAsset.GetSkeletonData(false);
            if (skeletonData == null)
                return;
            state = new Spine.AnimationState(skeletonDataAsset.GetAnimationStateData());
            skeleton = new Skeleton(skeletonData) { ScaleX = initialFlipX ? -1 : 1, ScaleY = initialFlipY ? -1 : 1 };
            if (!string.IsNullOrEmpty(initialSkinName))
                skeleton.SetSkin(initialSkinName);
            if (!string.IsNullOrEmpty(startingAnimation))
            {
                Animation animationObject = skeletonData.FindAnimation(startingAnimation);
                if (animationObject != null)
                    state.SetAnimation(0, animationObject, startingLoop);
            }
        }
    }
}
