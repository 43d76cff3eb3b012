// Stands in for the Unity engine (UI): Selectable, Button, Toggle, ToggleGroup and InputField, holding their
// values and raising their events; no pointer input reaches them.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct SpriteState
    {
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public Graphic targetGraphic;

        public bool interactable { get; set; } = true;
        public SpriteState spriteState { get; set; }

        // A scene's button carries its image: one is added when the object has none.
        public Image image
        {
            get
            {
                if (targetGraphic == null) targetGraphic = GetComponent<Image>() ?? gameObject.AddComponent<Image>();
                return targetGraphic as Image;
            }
            set { targetGraphic = value; }
        }

        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        bool on = true;

        public ToggleEvent onValueChanged = new ToggleEvent();

        // A change of value raises onValueChanged.
        public bool isOn
        {
            get { return on; }
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
    }

    public class ToggleGroup : UIBehaviour { }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        string current = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        // A change of text raises onValueChanged.
        public string text
        {
            get { return current; }
            set { value = value ?? ""; if (current == value) return; current = value; onValueChanged.Invoke(value); }
        }
    }
}
