// Stands in for CnControls' SimpleJoystick (an asset): the pointer events it gets are ignored (the game reads no CnControls
// axis; the CustomJoyStick beside it on the HUD moves the player). SetTutorState is the project's own addition, and only
// keeps its flag.
using UnityEngine;
using UnityEngine.EventSystems;

namespace CnControls
{
    public class SimpleJoystick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
    {
        private bool _tutorState;

        /// <summary>The flag SetTutorState last kept.</summary>
        internal bool TutorState => _tutorState;

        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnPointerUp(PointerEventData eventData)
        {
        }

        public void OnPointerDown(PointerEventData eventData)
        {
        }

        public void SetTutorState(bool state)
        {
            _tutorState = state;
        }
    }
}
