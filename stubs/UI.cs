// Stand-in for the Unity engine's UI packages: UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events and
// TextMeshPro. Components keep their state; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] Color colorField = Color.white;

        public Color color { get => colorField; set => colorField = value; }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite spriteField;

        public Sprite sprite { get => spriteField; set => spriteField = value; }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture textureField;
        [SerializeField] Rect uvRectField;

        public Texture texture { get => textureField; set => textureField = value; }
        public Rect uvRect { get => uvRectField; set => uvRectField = value; }
    }

    public class Text : Graphic { }

    public class Outline : MonoBehaviour
    {
        [SerializeField] Color effectColorField = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor { get => effectColorField; set => effectColorField = value; }
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool interactableField = true;
        [SerializeField] ColorBlock colorsField = new ColorBlock
        {
            normalColor = Color.white,
            highlightedColor = Color.white,
            pressedColor = Color.white,
            selectedColor = Color.white,
            disabledColor = Color.white
        };

        public bool interactable { get => interactableField; set => interactableField = value; }
        public ColorBlock colors { get => colorsField; set => colorsField = value; }
    }

    /// <summary>
    /// This stub has no pointer or submit handling, so onClick fires only through Invoke. Unity's
    /// Button raises it on clicks and submit.
    /// </summary>
    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent onClickField = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => onClickField;
    }
}

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>Set by the host when the pointer is over a UI element.</summary>
        public bool PointerOverUI { get; set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        /// <summary>
        /// Returns only the flag the host sets. Unity's EventSystem instead asks its input module
        /// whether the pointer is over a UI object.
        /// </summary>
        public bool IsPointerOverGameObject() => PointerOverUI;

        void OnEnable()
        {
            if (!current) current = this;
        }

        void OnDisable()
        {
            if (current == this) current = null;
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        [UnityEngine.SerializeField] string textField = "";

        public string text { get => textField; set => textField = value; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : UnityEngine.UI.Selectable
    {
        [UnityEngine.SerializeField] int valueField;

        /// <summary>
        /// Any integer is kept here, unlike TextMeshPro, which clamps the value to the option
        /// range.
        /// </summary>
        public int value { get => valueField; set => valueField = value; }
    }
}
