// Stand-in for Unity's UI, events, event system and TextMeshPro: state and callbacks, no layout or drawing beyond a fixed character grid for links.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Events
{
    /// <summary>
    /// Imitates Unity's UI events, widgets and TextMeshPro as plain state. UnityEvent invokes a
    /// snapshot of its listener list and copies listeners through a remap function. Each set of
    /// TMP_Text.text reparses the string into visible characters and link spans, which
    /// FindIntersectingLink searches.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract void CopyListeners(UnityEventBase from, Func<Delegate, Delegate> remap);
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void RemoveAllListeners() { listeners.Clear(); }

        internal override void CopyListeners(UnityEventBase from, Func<Delegate, Delegate> remap)
        {
            foreach (UnityAction call in ((UnityEvent)from).listeners)
                listeners.Add((UnityAction)remap(call));
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;

        public void SetNativeSize()
        {
            if (sprite != null)
                ((RectTransform)transform).sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public ColorBlock colors = new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.white, disabledColor = Color.white };
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public abstract class LayoutGroup : Behaviour
    {
        public RectOffset padding = new RectOffset();
    }

    public class VerticalLayoutGroup : LayoutGroup { }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.UI;

    public struct TMP_LinkInfo
    {
        public string linkID;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;

        public string GetLinkID() { return linkID; }
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
        public int linkCount;
        /// <summary>The visible characters, rich-text tags removed.</summary>
        public string characters = "";
    }

    /// <summary>
    /// Text with rich-text tags; links come from link="id" tags. Characters are laid out on a fixed
    /// grid from the transform's position: CharacterWidth per character, LineHeight per line, downwards.
    /// </summary>
    public class TMP_Text : Graphic
    {
        public const float CharacterWidth = 10f;
        public const float LineHeight = 20f;

        string textValue = "";
        public TMP_TextInfo textInfo { get; private set; } = new TMP_TextInfo();

        public string text
        {
            get { return textValue; }
            set
            {
                textValue = value ?? "";
                textInfo = Parse(textValue);
            }
        }

        static TMP_TextInfo Parse(string source)
        {
            TMP_TextInfo info = new TMP_TextInfo();
            List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
            StringBuilder visible = new StringBuilder();
            TMP_LinkInfo? open = null;
            for (int i = 0; i < source.Length; i++)
            {
                int close = source[i] == '<' ? source.IndexOf('>', i) : -1;
                if (close < 0)
                {
                    visible.Append(source[i]);
                    continue;
                }
                // Every <...> is dropped from the visible text here, including unknown tags, which
                // TextMeshPro would show as text; only link tags are acted on.
                string tag = source.Substring(i + 1, close - i - 1);
                if (tag.StartsWith("link=", StringComparison.Ordinal))
                    open = new TMP_LinkInfo { linkID = tag.Substring(5).Trim('"', '\''), linkTextfirstCharacterIndex = visible.Length };
                else if (tag == "/link" && open.HasValue)
                {
                    TMP_LinkInfo link = open.Value;
                    link.linkTextLength = visible.Length - link.linkTextfirstCharacterIndex;
                    links.Add(link);
                    open = null;
                }
                i = close;
            }
            info.characters = visible.ToString();
            info.linkInfo = links.ToArray();
            info.linkCount = links.Count;
            return info;
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public static class TMP_TextUtilities
    {
        /// <summary>Index of the link whose characters contain the point, or -1.</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            // The camera argument is ignored and the point is measured from the transform's
            // position, whereas TextMeshPro projects it through the camera and tests real
            // character bounds.
            Vector3 origin = text.transform.position;
            int line = Mathf.FloorToInt((origin.y - position.y) / TMP_Text.LineHeight);
            int column = Mathf.FloorToInt((position.x - origin.x) / TMP_Text.CharacterWidth);
            string[] lines = text.textInfo.characters.Split('\n');
            if (line < 0 || line >= lines.Length || column < 0 || column >= lines[line].Length)
                return -1;
            int index = column;
            for (int i = 0; i < line; i++)
                index += lines[i].Length + 1;
            for (int i = 0; i < text.textInfo.linkCount; i++)
            {
                TMP_LinkInfo link = text.textInfo.linkInfo[i];
                if (index >= link.linkTextfirstCharacterIndex && index < link.linkTextfirstCharacterIndex + link.linkTextLength)
                    return i;
            }
            return -1;
        }
    }
}
