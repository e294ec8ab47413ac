// Stand-in for the Unity engine's UI: RectTransform, UnityEngine.UI (Image, Text, Outline,
// Button), UnityEngine.Events and UnityEngine.EventSystems. Nothing is rendered: the host reads
// the active texts and images, and clicks a button through its onClick event.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        /// <summary>
        /// Unlike Unity, where offsetMin and offsetMax are worked out from the anchors,
        /// anchoredPosition and sizeDelta, and setting them moves those values, here they are plain
        /// fields that nothing keeps in step.
        /// </summary>
        public Vector2 offsetMin;
        public Vector2 offsetMax;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> _oyentes = new List<UnityAction>();
        public void AddListener(UnityAction call) => _oyentes.Add(call);
        public void Invoke()
        {
            foreach (UnityAction oyente in _oyentes.ToArray()) oyente();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum Origin360 { Bottom, Right, Top, Left }

        public Sprite sprite;
        public Type type;
        public FillMethod fillMethod;
        public int fillOrigin;
        public bool fillClockwise = true;
        public float fillAmount = 1f;
        public bool preserveAspect;
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public TextAnchor alignment;
        public bool supportRichText = true;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;

        /// <summary>A plain estimate: the text without rich-text tags, wrapped to the rect's width.</summary>
        public float preferredHeight
        {
            get
            {
                string plano = Regex.Replace(text ?? "", "<[^>]+>", "");
                float ancho = transform is RectTransform rt ? rt.sizeDelta.x : 100f;
                int porLinea = System.Math.Max(1, (int)(ancho / (fontSize * 0.5f)));
                int lineas = 0;
                foreach (string parrafo in plano.Split('\n'))
                    lineas += horizontalOverflow == HorizontalWrapMode.Wrap ? System.Math.Max(1, (parrafo.Length + porLinea - 1) / porLinea) : 1;
                return lineas * fontSize * 1.15f;
            }
        }
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor;
        public Vector2 effectDistance;
    }

    public class Outline : Shadow { }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        /// <summary>
        /// The setter is private in this stub, unlike Unity's Button, whose onClick can be
        /// replaced.
        /// </summary>
        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();
    }
}
