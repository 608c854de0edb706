// Stand-in for Unity UI (uGUI): UnityEvent, pointer events, Text, Button, Toggle, Slider, ScrollRect,
// Canvas, CanvasGroup and the mesh effect types (BaseMeshEffect, VertexHelper, UIVertex).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // Marks event fields that Instantiate gives a fresh instance instead of a copy.
    internal interface IUnityEvent
    {
    }

    /// <summary>
    /// Only listeners added in code run; Unity's UnityEvent also runs persistent ones set in the
    /// inspector.
    /// </summary>
    public class UnityEvent : IUnityEvent
    {
        private readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            calls.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0> : IUnityEvent
    {
        private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            calls.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        // Active in the scene and enabled.
        public bool IsActive()
        {
            return m_Enabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
    }

    public class PointerEventData
    {
        /// <summary>
        /// The event system argument is ignored here; uGUI keeps it in the base event data.
        /// </summary>
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public int clickCount { get; set; }
    }
}

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    public class Canvas : Component
    {
        [field: SerializeField]
        public string sortingLayerName { get; set; } = "Default";
    }

    public class CanvasGroup : Component
    {
        [SerializeField]
        private float m_Alpha = 1;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Math.Clamp(value, 0f, 1f); }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : UIBehaviour
    {
        /// <summary>
        /// Setting null stores null in this stub, whereas uGUI's Text stores an empty string.
        /// </summary>
        [field: SerializeField]
        public string text { get; set; } = "";

        [field: SerializeField]
        public Font font { get; set; }
    }

    public class Button : UIBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        protected Button()
        {
        }

        [field: SerializeField]
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        [field: SerializeField]
        public bool interactable { get; set; } = true;

        // Press tracking hooks for subclasses; a plain button reacts to the click only.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Unlike uGUI, neither the pointer button nor a parent CanvasGroup is checked; only
        /// IsActive and interactable decide.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && interactable)
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : UIBehaviour
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        private bool m_IsOn;

        [field: SerializeField]
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        // Setting a different value fires onValueChanged.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class Slider : UIBehaviour
    {
        [SerializeField]
        private float m_Value;

        // Kept within the default range 0..1.
        public float value
        {
            get { return m_Value; }
            // No onValueChanged is fired here; uGUI's Slider fires it when the value changes.
            set { m_Value = Math.Clamp(value, 0f, 1f); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [field: SerializeField]
        public bool vertical { get; set; } = true;

        [field: SerializeField]
        public RectTransform viewport { get; set; }

        [field: SerializeField]
        public RectTransform content { get; set; }

        // Dragging and inertia are not simulated, so there is no movement to stop.
        public void StopMovement()
        {
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    // Vertices plus the triangle indices that join them (two per quad).
    public class VertexHelper
    {
        private readonly List<UIVertex> vertices = new List<UIVertex>();
        private readonly List<int> indices = new List<int>();

        public int currentVertCount
        {
            get { return vertices.Count; }
        }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = vertices.Count;
            // Every vertex in the array is added, while uGUI adds only the first four.
            vertices.AddRange(verts);
            indices.AddRange(new[] { start, start + 1, start + 2, start + 2, start + 3, start });
        }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in indices)
            {
                stream.Add(vertices[i]);
            }
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = vertices[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            vertices[i] = vertex;
        }
    }
}
