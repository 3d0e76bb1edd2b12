// Part of the Unity engine stand-in: the event system keeps the current selection; taps are sent with ExecuteEvents.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        [SerializeField] GameObject firstSelected;
        public bool sendNavigationEvents = true;
        public int pixelDragThreshold = 10;
        GameObject selected;

        public GameObject firstSelectedGameObject { get => firstSelected; set => firstSelected = value; }
        public GameObject currentSelectedGameObject => selected;
        public BaseInputModule currentInputModule => GetComponent<BaseInputModule>();
        public bool alreadySelecting { get; private set; }
        /// <summary>
        /// Fixed to true here; Unity follows the application's focus.
        /// </summary>
        public bool isFocused => true;

        protected override void OnEnable()
        {
            current = this;
        }

        protected override void OnDisable()
        {
            if (current == this)
                current = null;
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        // Sends Deselect to the old selection and Select to the new one.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting || selected == this.selected)
                return;
            alreadySelecting = true;
            ExecuteEvents.Execute(this.selected, pointer, ExecuteEvents.deselectHandler);
            this.selected = selected;
            ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            alreadySelecting = false;
        }

        /// <summary>
        /// Always false in this stub, and RaycastAll finds no hits; Unity casts through the scene's
        /// raycasters.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();
    }
}
