// Stands in for the Unity engine (UI event system): the UI base script and the drag interfaces; no input is dispatched.
namespace UnityEngine.EventSystems
{
    // The engine calls these messages by name; a subclass's override is what runs, once.
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
    }

    public class PointerEventData { }

    public interface IDragHandler { void OnDrag(PointerEventData eventData); }

    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
