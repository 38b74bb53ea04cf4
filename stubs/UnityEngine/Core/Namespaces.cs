// Stand-in for Unity namespaces the scripts import but never use (a namespace from a library needs one type to exist).
namespace UnityEngine.Rendering { public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 } }
namespace UnityEngine.U2D { public class SpriteAtlas : UnityEngine.Object { } }
namespace UnityEngine.LowLevel { public static class PlayerLoop { } }
namespace UnityEngine.SocialPlatforms { public interface ILocalUser { } }
