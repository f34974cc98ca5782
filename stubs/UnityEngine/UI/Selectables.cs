// Stands in for Unity's UI controls (UnityEngine.UI): Selectable, Button, InputField.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        // the graphic the control tints: here the Image on its own object
        public Image image => GetComponent<Image>();

        public virtual bool IsInteractable() => interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        string typed = "";
        public int characterLimit { get; set; }
        // text typed or set is cut to the character limit (0: none)
        public string text
        {
            get => typed;
            set => typed = characterLimit > 0 && value.Length > characterLimit ? value.Substring(0, characterLimit) : value;
        }
    }
}
