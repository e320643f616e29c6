// Stand-in for UnityEngine.UI: Graphic (colour), Selectable (interactable, pointer state), Button
// (onClick, raised by OnPointerClick), and the event types of Slider and Toggle.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public void Clear() { }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => transform as RectTransform;
        /// <summary>
        /// Unity's Graphic fills the helper with a quad covering the rect in the graphic's colour;
        /// this stub only calls Clear, whose body here is empty, so no mesh is built.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

        [SerializeField] bool m_Interactable = true;
        [NonSerialized] bool pointerInside, pointerDown;

        public bool interactable
        {
            get => m_Interactable;
            set { if (m_Interactable != value) { m_Interactable = value; DoStateTransition(currentSelectionState, false); } }
        }

        public virtual bool IsInteractable() => m_Interactable;

        protected SelectionState currentSelectionState =>
            !IsInteractable() ? SelectionState.Disabled : pointerDown ? SelectionState.Pressed
            : pointerInside ? SelectionState.Highlighted : SelectionState.Normal;

        /// <summary>Called whenever the visual state may have changed.</summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant) { }

        protected override void OnEnable() => DoStateTransition(currentSelectionState, true);
        protected override void OnDisable() { pointerInside = pointerDown = false; DoStateTransition(SelectionState.Normal, true); }

        public virtual void OnPointerDown(PointerEventData eventData) { pointerDown = true; DoStateTransition(currentSelectionState, false); }
        public virtual void OnPointerUp(PointerEventData eventData) { pointerDown = false; DoStateTransition(currentSelectionState, false); }
        public virtual void OnPointerEnter(PointerEventData eventData) { pointerInside = true; DoStateTransition(currentSelectionState, false); }
        public virtual void OnPointerExit(PointerEventData eventData) { pointerInside = false; DoStateTransition(currentSelectionState, false); }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        /// <summary>Raises onClick if the button is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // The pointer event is ignored, so any mouse button raises onClick; Unity's Button
            // returns early unless the left button was used.
            if (IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }
    }
}
