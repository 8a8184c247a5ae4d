// Stand-in for Unity's UI (UnityEngine.UI) and its event system (UnityEngine.EventSystems), only as far
// as the game's scripts call them. Nothing is drawn; a press reaches the topmost Image under it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Slider : MonoBehaviour { }

    public class Button : MonoBehaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> calls = new List<Action>();
            public void AddListener(Action call) => calls.Add(call);
            public void Invoke() => calls.ToList().ForEach(c => c());
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public enum InputButton { Left, Right, Middle }
        public InputButton button;
        public Vector2 delta;
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }

    // Runs first in each frame's Update; while disabled no press reaches the UI.
    public class EventSystem : MonoBehaviour
    {
        GameObject pressed;

        /// <summary>
        /// Unlike Unity's EventSystem, this stub handles only the left button's down and up. It
        /// picks the last active raycast-target Image whose sizeDelta box, centred on its position,
        /// holds the mouse, rather than using raycasters. It never sends the drag events declared
        /// above, and it never fills delta.
        /// </summary>
        void Update()
        {
            var data = new PointerEventData { button = PointerEventData.InputButton.Left };
            if (Input.GetMouseButtonDown(0))
            {
                var p = Input.mousePosition;
                var hit = Host.All().LastOrDefault(g => g.activeInHierarchy && g.GetComponent<UI.Image>() is UI.Image i && i.raycastTarget
                    && g.transform is RectTransform r && Mathf.Abs(p.x - r.position.x) * 2 < r.sizeDelta.x && Mathf.Abs(p.y - r.position.y) * 2 < r.sizeDelta.y);
                pressed = null;
                for (var t = hit?.transform; t != null && pressed == null; t = t.parent)
                    if (t.GetComponent<IPointerDownHandler>() != null)
                        pressed = t.gameObject;
                pressed?.GetComponent<IPointerDownHandler>().OnPointerDown(data);
            }
            if (Input.GetMouseButtonUp(0) && pressed != null)
            {
                pressed.GetComponent<IPointerUpHandler>()?.OnPointerUp(data);
                pressed = null;
            }
        }
    }
}
