using UnityEngine;

namespace DG
{
    /// <summary>
    /// Holds the bundle versions shipped with the package. Config is set in the inspector of the
    /// component on the persistent "Global" prefab: a TextAsset with a JSON array of ABVer, e.g.
    /// [{"bundle":"datas","version":1,"url":""}]. ABVers falls back to it when nothing newer is
    /// cached, and drops the cache when the package ships newer versions.
    /// </summary>
    public class ABLauncher : MonoBehaviour
    {
        public TextAsset Config;

        static ABLauncher sCurrent = null;

        public static ABLauncher Current
        {
            get { return sCurrent; }
        }

        void Awake()
        {
            sCurrent = this;
        }

        void OnDestroy()
        {
            if (sCurrent == this)
            {
                sCurrent = null;
            }
        }
    }
}
