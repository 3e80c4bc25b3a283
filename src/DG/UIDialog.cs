using UnityEngine;

namespace DG
{
    /// <summary>
    /// Base of every dialog. NewInstance puts new dialogs under currentParent (set by each scene's
    /// logic in Awake) and raises eventPop; a dialog's destruction raises eventDestroy unless a popped
    /// dialog is still open (a panel opened from another's close outlives it), which the game scene
    /// uses to pause and resume.
    /// </summary>
    public class UIDialog : MonoBehaviour
    {
        public delegate void OnDialogEvent();

        public static event OnDialogEvent eventPop = null;
        public static event OnDialogEvent eventDestroy = null;

        public static Transform currentParent = null;

        private static int poppedOpen = 0;
        private bool popped;

        public OnDialogDismiss delegateDismiss = null;

        public static GameObject NewInstance(GameObject prefab, Transform parent = null, bool pop = true)
        {
            GameObject go = Instantiate(prefab);
            go.transform.SetParent(parent != null ? parent : currentParent, false);
            UIDialog dialog = go.GetComponent<UIDialog>();
            if (pop && dialog != null)
            {
                dialog.popped = true;
                poppedOpen++;
            }
            if (pop && eventPop != null)
            {
                eventPop();
            }
            return go;
        }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
            if (popped)
            {
                poppedOpen--;
            }
            if (poppedOpen == 0 && eventDestroy != null)
            {
                eventDestroy();
            }
        }

        /// <summary>
        /// The dismiss delegate hears the button before the dialog is destroyed.
        /// </summary>
        public void Dismiss(string button)
        {
            if (delegateDismiss != null)
            {
                delegateDismiss(this, button);
            }
            Destroy(gameObject);
        }
    }
}
