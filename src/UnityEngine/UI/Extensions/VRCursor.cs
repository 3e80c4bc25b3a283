/*
 * Moves this object with the mouse, scaled by xSens and ySens, and publishes its position to
 * VRInputModule.cursorPosition. It forwards trigger enter and exit, and left clicks on the
 * currently touched collider, to VRInputModule.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Extensions/VR Cursor")]
    public class VRCursor : MonoBehaviour
    {
        public float xSens;
        public float ySens;

        Collider currentCollider;

        private void Update()
        {
            transform.position = new Vector3(Input.mousePosition.x * xSens, Input.mousePosition.y * ySens - 1, transform.position.z);

            VRInputModule.cursorPosition = transform.position;

            if (Input.GetMouseButtonDown(0) && currentCollider)
            {
                VRInputModule.PointerSubmit(currentCollider.gameObject);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            VRInputModule.PointerEnter(other.gameObject);
            currentCollider = other;
        }

        private void OnTriggerExit(Collider other)
        {
            VRInputModule.PointerExit(other.gameObject);
            // Any exit clears the collider even if another trigger still overlaps, so clicks do
            // nothing until a new enter.
            currentCollider = null;
        }
    }
}
