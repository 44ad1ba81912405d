// Stand-in for Unity's UI (namespaces UnityEngine.UI and UnityEngine.EventSystems): texts,
// buttons, sliders and images hold their state; nothing is drawn. A host clicks a button by
// calling its onClick, as the scene wires it.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Canvas : Behaviour { }

    public class Button : Behaviour
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) { listeners.Add(call); }
            /// <summary>A listener that throws is logged, and the rest still run, as in Unity.</summary>
            public void Invoke()
            {
                foreach (Action a in listeners.ToArray())
                {
                    try { a(); }
                    catch (Exception e) { Debug.LogError(e); }
                }
            }
        }
    }

    /// <summary>The value stays between minValue and maxValue, as in Unity.</summary>
    public class Slider : Behaviour
    {
        [SerializeField] float current;
        [SerializeField] float max = 1f;
        public float minValue = 0f;
        public float maxValue { get { return max; } set { max = value; this.value = current; } }
        public float value { get { return current; } set { current = Mathf.Clamp(value, minValue, max); } }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();
        /// <summary>The host's taps land on the stages; its UI is clicked by name instead.</summary>
        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }
}
