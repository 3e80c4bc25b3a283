/*
 * Unity-side contracts that expose skeleton components, a bundle of mesh buffers, and update
 * callbacks. ISkeletonAnimation raises three UpdateBonesDelegate events, and each passes back the
 * ISkeletonAnimation itself, so a handler can reach its Skeleton.
 */
namespace Spine.Unity
{
    public interface IAnimationStateComponent
    {
        AnimationState AnimationState { get; }
    }

    public interface IHasSkeletonComponent
    {
        ISkeletonComponent SkeletonComponent { get; }
    }

    public interface IHasSkeletonDataAsset
    {
        SkeletonDataAsset SkeletonDataAsset { get; }
    }

    public interface IHasSkeletonRenderer
    {
        SkeletonRenderer SkeletonRenderer { get; }
    }

    public interface ISkeletonAnimation
    {
        event UpdateBonesDelegate UpdateLocal;
        event UpdateBonesDelegate UpdateWorld;
        event UpdateBonesDelegate UpdateComplete;
        Skeleton Skeleton { get; }
    }

    public interface ISkeletonComponent
    {
        SkeletonDataAsset SkeletonDataAsset { get; }
        Skeleton Skeleton { get; }
    }

    /// <summary>
    /// This is passed by value to MeshGeneratorDelegate, so a handler gets a copy. Setting
    /// vertexCount in the handler does not reach the caller, but writes into the arrays do, because
    /// the copy shares them.
    /// </summary>
    public struct MeshGeneratorBuffers
    {
        public int vertexCount;
        public UnityEngine.Vector3[] vertexBuffer;
        public UnityEngine.Vector2[] uvBuffer;
        public UnityEngine.Color32[] colorBuffer;
        public MeshGenerator meshGenerator;
    }

    public delegate void MeshGeneratorDelegate(MeshGeneratorBuffers buffers);
    public delegate void UpdateBonesDelegate(ISkeletonAnimation animated);
}

namespace Spine.Unity.Playables
{
    /// <summary>
    /// This is a separate type from the global SpineEventDelegate; it takes a single Event rather
    /// than a Component and an event name.
    /// </summary>
    public delegate void SpineEventDelegate(Event e);
}
