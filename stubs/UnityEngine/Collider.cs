// Stand-in for the Unity engine (UnityEngine.Collider): collider settings kept as state; there is no physics simulation.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }
}
