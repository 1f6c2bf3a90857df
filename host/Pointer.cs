using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The player's finger: taps on UI objects, drags and touches on the screen.
    /// </summary>
    public static class Pointer
    {
        /// <summary>
        /// Presses the active object at PATH: its Button's onClick (Toggle flips), else its pointer handlers.
        /// </summary>
        public static bool Tap(string path)
        {
            try
            {
                return press(path);
            }
            catch (System.Exception e)
            {
                // Unity's event system logs an exception thrown by a handler and carries on.
                Debug.Log("Exception: " + e);
                return false;
            }
        }

        static bool press(string path)
        {
            GameObject target = GameObject.Find(path);
            if (target == null)
            {
                Debug.Log("tap: no active object at " + path);
                return false;
            }
            Button button = target.GetComponent<Button>();
            Toggle toggle = target.GetComponent<Toggle>();
            if (button != null && button.enabled)
            {
                if (button.interactable)
                {
                    button.onClick.Invoke();
                }
                return button.interactable;
            }
            if (toggle != null && toggle.enabled)
            {
                if (toggle.interactable)
                {
                    toggle.isOn = !toggle.isOn;
                }
                return toggle.interactable;
            }
            PointerEventData data = new PointerEventData(EventSystem.current) { position = screenPoint(target) };
            foreach (IPointerDownHandler handler in target.GetComponents<IPointerDownHandler>())
            {
                handler.OnPointerDown(data);
            }
            foreach (IPointerUpHandler handler in target.GetComponents<IPointerUpHandler>())
            {
                handler.OnPointerUp(data);
            }
            foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>())
            {
                handler.OnPointerClick(data);
            }
            return true;
        }

        /// <summary>
        /// Presses on PATH, drags by (dx, dy) pixels over a few frames, holds for the given seconds, releases.
        /// Sends both the touches and the object's drag handlers.
        /// </summary>
        public static void Drag(string path, float dx, float dy, float seconds)
        {
            GameObject target = GameObject.Find(path);
            Vector2 start = target != null ? screenPoint(target) : new Vector2(Screen.width * 0.15f, Screen.height * 0.2f);
            PointerEventData data = new PointerEventData(EventSystem.current) { position = start, pressPosition = start };
            EngineHost.SetTouches(new Touch(0, start, TouchPhase.Began));
            send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            send<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
            EngineHost.Step();
            const int steps = 5;
            Vector2 delta = new Vector2(dx, dy);
            for (int i = 1; i <= steps; i++)
            {
                Vector2 position = start + delta * ((float)i / steps);
                data.delta = position - data.position;
                data.position = position;
                EngineHost.SetTouches(new Touch(0, position, TouchPhase.Moved));
                send<IDragHandler>(target, h => h.OnDrag(data));
                EngineHost.Step();
            }
            EngineHost.SetTouches(new Touch(0, data.position, TouchPhase.Stationary));
            EngineHost.Run(seconds);
            EngineHost.SetTouches(new Touch(0, data.position, TouchPhase.Ended));
            send<IEndDragHandler>(target, h => h.OnEndDrag(data));
            send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            EngineHost.Step();
            EngineHost.SetTouches();
            EngineHost.Step();
        }

        /// <summary>
        /// Touches the screen at pixel (x, y) for a frame, then lifts the finger.
        /// </summary>
        public static void Touch(float x, float y)
        {
            Vector2 position = new Vector2(x, y);
            EngineHost.SetTouches(new Touch(0, position, TouchPhase.Began));
            EngineHost.Step();
            EngineHost.SetTouches(new Touch(0, position, TouchPhase.Ended));
            EngineHost.Step();
            EngineHost.SetTouches();
            EngineHost.Step();
        }

        static void send<T>(GameObject target, System.Action<T> action) where T : class
        {
            if (target == null)
            {
                return;
            }
            foreach (T handler in target.GetComponents<T>())
            {
                action(handler);
            }
        }

        /// <summary>
        /// A UI object's pixel position: an overlay canvas puts world positions in pixels.
        /// </summary>
        static Vector2 screenPoint(GameObject target)
        {
            return new Vector2(target.transform.position.x, target.transform.position.y);
        }
    }
}
