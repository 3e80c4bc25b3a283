/*
 * Skeletal animation enums and small interfaces. IConstraint extends IUpdatable, so every
 * constraint supplies both Update and an Order. TextureLoader pairs loading an atlas page from a
 * path with unloading a texture.
 */
namespace Spine
{
    public enum BlendMode
    {
        Normal = 0,
        Additive = 1,
        Multiply = 2,
        Screen = 3,
    }

    public interface IConstraint : IUpdatable
    {
        int Order { get; }
    }

    public interface IHasRendererObject
    {
        object RendererObject { get; }
    }

    public interface IUpdatable
    {
        void Update();
    }

    public enum MixDirection
    {
        In = 0,
        Out = 1,
    }

    public enum MixPose
    {
        Setup = 0,
        Current = 1,
        CurrentLayered = 2,
    }

    public enum PositionMode
    {
        Fixed = 0,
        Percent = 1,
    }

    public enum RotateMode
    {
        Tangent = 0,
        Chain = 1,
        ChainScale = 2,
    }

    public enum SpacingMode
    {
        Length = 0,
        Fixed = 1,
        Percent = 2,
    }

    public interface TextureLoader
    {
        void Load(AtlasPage page, string path);
        /// <summary>
        /// texture is typed object, so an implementer casts it to its own texture type.
        /// </summary>
        void Unload(object texture);
    }

    public enum TextureWrap
    {
        MirroredRepeat = 0,
        ClampToEdge = 1,
        Repeat = 2,
    }

    /// <summary>
    /// NoScaleOrReflection 6 includes bit 4, which has no member of its own. OnlyTranslation 7 is
    /// 1|2|4, so it contains both NoRotationOrReflection and NoScale. Test members with &amp;
    /// rather than equality.
    /// </summary>
    [System.Flags]
    public enum TransformMode
    {
        Normal = 0,
        OnlyTranslation = 7,
        NoRotationOrReflection = 1,
        NoScale = 2,
        NoScaleOrReflection = 6,
    }
}
