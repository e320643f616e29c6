// Stand-in for UnityEngine.EventSystems: the pointer and drag handler interfaces the host calls,
// PointerEventData, EventSystem.current, and a 2D raycaster that hits Collider2D bounds.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        /// <summary>The last enabled EventSystem.</summary>
        public static EventSystem current { get; set; }

        /// <summary>Whether the application has focus (the host may clear it).</summary>
        public bool isFocused { get; set; } = true;

        protected override void OnEnable() => current = this;
        protected override void OnDisable() { if (current == this) current = null; }
    }

    public class BaseEventData
    {
        /// <summary>
        /// Ignores the event system here; Unity's BaseEventData keeps it, e.g. for selectedObject.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public bool dragging { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        /// <summary>The camera of the raycaster that hit the press (Camera.main if none).</summary>
        public Camera pressEventCamera => pointerPressRaycast.module?.eventCamera ?? Camera.main;
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module;
        public float distance;
        public Vector3 worldPosition;
        public Vector2 screenPosition;
        public int sortingLayer, sortingOrder;
        public bool isValid => module != null && gameObject != null;
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public virtual Camera eventCamera => GetComponent<Camera>();
    }

    [RequireComponent(typeof(Camera))]
    public class PhysicsRaycaster : BaseRaycaster
    {
        /// <summary>
        /// Finds nothing in this stub; Unity's PhysicsRaycaster casts a ray from the event camera
        /// against 3D colliders.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }

    /// <summary>Hits every active Collider2D whose bounds hold the pointer's world point, front first.</summary>
    public class Physics2DRaycaster : PhysicsRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var cam = eventCamera;
            if (cam == null) return;
            var p = cam.ScreenToWorldPoint(eventData.position);
            var hits = new List<RaycastResult>();
            foreach (var root in GameObject.AllRoots)
                foreach (var c in root.GetComponentsInChildren<Collider2D>())
                    if (c.enabled && c.OverlapPoint(p)) {
                        var r = c.GetComponent<Renderer>();
                        hits.Add(new RaycastResult {
                            gameObject = c.gameObject, module = this, worldPosition = new Vector3(p.x, p.y, c.transform.position.z),
                            screenPosition = eventData.position, sortingLayer = r != null ? r.sortingLayerID : 0,
                            sortingOrder = r != null ? r.sortingOrder : 0 });
                    }
            // Orders by raw sorting layer ID, then sorting order, highest first; Unity's
            // EventSystem compares sorting layer values rather than IDs when sorting hits.
            hits.Sort((a, b) => a.sortingLayer != b.sortingLayer ? b.sortingLayer - a.sortingLayer : b.sortingOrder - a.sortingOrder);
            resultAppendList.AddRange(hits);
        }
    }
}
