// Stand-in for the Unity engine namespaces that the game imports but takes no type from (U2D, Timeline, TextCore, Rendering).
namespace UnityEngine.U2D { }
namespace UnityEngine.Timeline { }
namespace UnityEngine.TextCore { }
namespace UnityEngine.Rendering { }
