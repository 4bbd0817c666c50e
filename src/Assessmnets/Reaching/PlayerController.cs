/*
 * Every frame, moves this object to the hand tracker's filtered position multiplied by
 * scaleModifier. Frames where no hand movement script is registered yet are skipped.
 */
using Control;
using UnityEngine;

namespace Assessmnets.Reaching
{
    public class PlayerController : MonoBehaviour
    {
        [SerializeField] private float scaleModifier = 1;

        void Update()
        {
            SetPosition();
        }

        void SetPosition()
        {
            if (LocationPointer.handMovementScript == null)
            {
                return;
            }
            transform.position = LocationPointer.handMovementScript.filteredPosition * scaleModifier;
        }
    }
}
