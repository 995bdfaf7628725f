// Stand-in for the player's mouse: Unity's OnMouse* pass over 2D colliders, and pointer clicks the host makes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace StandIn
{
    /// <summary>
    /// The host's hand on the mouse. A world object (one with a Collider2D) is reached by moving the mouse
    /// onto it, so the OnMouse* pass and Input do the rest; a UI object gets the pointer events Unity's
    /// EventSystem would send to what is front-most at its centre. UI clicks leave Input's mouse position
    /// and buttons alone.
    /// </summary>
    public static class Pointer
    {
        static GameObject hovered, pressed;
        static List<GameObject> hoveredUi = new List<GameObject>();
        static readonly Vector3 Away = new Vector3(-1, -1, 0);

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            Engine.BeforeUpdate += Tick;
            Engine.OnReset += Reset;
        }

        /// <summary>A fresh engine starts with the mouse off the screen.</summary>
        static void Reset()
        {
            hovered = pressed = null;
            hoveredUi = new List<GameObject>();
            Devices.SetMousePosition(Away);
        }

        /// <summary>
        /// Presses and releases a mouse button on the object over two frames. Returns whether the click
        /// reached it (its collider was front-most under the mouse, or at the UI object's centre the front-most
        /// graphic was in it).
        /// </summary>
        public static bool Click(GameObject target, int button = 0)
        {
            var collider = WorldCollider(target);
            if (collider != null)
            {
                bool hit = MoveOnto(collider);
                Devices.SetMouseButton(button, true);
                Engine.Step();
                Devices.SetMouseButton(button, false);
                Engine.Step();
                return hit;
            }
            var chain = MoveOntoUi(target);
            Engine.Step();
            var over = chain.FirstOrDefault();
            if (over != null && over.activeInHierarchy)
            {
                var handler = HandlerOf<IPointerClickHandler>(over);
                if (handler != null)
                    Execute<IPointerClickHandler>(handler, h => h.OnPointerClick(Data(button)));
            }
            Engine.Step();
            return chain.Contains(target);
        }

        /// <summary>Moves the mouse onto the object and steps a frame.</summary>
        public static bool Hover(GameObject target)
        {
            var collider = WorldCollider(target);
            bool hit = collider != null ? MoveOnto(collider) : MoveOntoUi(target).Contains(target);
            Engine.Step();
            return hit;
        }

        /// <summary>Moves the mouse off the screen, away from every object, and steps a frame.</summary>
        public static void Leave()
        {
            ExitUi(new List<GameObject>());
            Devices.SetMousePosition(Away);
            Engine.Step();
        }

        /// <summary>Focuses the field and types the text a character at a time, then steps a frame.</summary>
        public static bool Type(InputField field, string text)
        {
            bool typed = field.IsActive() && field.IsInteractable();
            if (typed)
            {
                field.ActivateInputField();
                foreach (char c in text)
                    field.Append(c);
            }
            Engine.Step();
            return typed;
        }

        /// <summary>
        /// Clicks the dropdown open and then its option with the text, which becomes the chosen one, then steps a
        /// frame. Returns whether the option was there and the click reached an interactable dropdown.
        /// </summary>
        public static bool Pick(Dropdown dropdown, string text)
        {
            int index = dropdown.options.FindIndex(o => o.text == text);
            bool picked = index >= 0 && Click(dropdown.gameObject) && dropdown.IsInteractable();
            if (picked)
                dropdown.value = index;
            Engine.Step();
            return picked;
        }

        /// <summary>A world object's own collider, or for one without a RectTransform the first in its children.</summary>
        static Collider2D WorldCollider(GameObject target) =>
            target.GetComponent<Collider2D>() ?? (target.transform is RectTransform ? null : target.GetComponentInChildren<Collider2D>());

        /// <summary>
        /// Puts the mouse on the collider's centre, or if something else is in front there, on the first
        /// point of a grid over its bounds where it is front-most. Returns whether such a point was found.
        /// </summary>
        static bool MoveOnto(Collider2D collider)
        {
            ExitUi(new List<GameObject>());
            var camera = Camera.main ?? throw new InvalidOperationException("no main camera to aim the mouse with");
            var bounds = collider.bounds;
            const int Grid = 8;
            var aims = new List<Vector3> { bounds.center };
            for (int i = 0; i < Grid; i++)
            {
                for (int j = 0; j < Grid; j++)
                    aims.Add(bounds.min + Vector3.Scale(bounds.size, new Vector3((i + 0.5f) / Grid, (j + 0.5f) / Grid, 0)));
            }
            foreach (var aim in aims)
            {
                var screen = camera.WorldToScreenPoint(aim);
                screen.z = 0;
                if (Pick(camera, screen) == collider)
                {
                    Devices.SetMousePosition(screen);
                    return true;
                }
            }
            var centre = camera.WorldToScreenPoint(bounds.center);
            Devices.SetMousePosition(new Vector3(centre.x, centre.y, 0));
            return false;
        }

        /// <summary>The front-most (smallest z, then latest made) enabled collider on an active object under the mouse.</summary>
        static Collider2D Pick(Camera camera, Vector3 mouse)
        {
            if (camera == null || mouse.x < 0 || mouse.y < 0 || mouse.x >= Screen.width || mouse.y >= Screen.height)
                return null;
            Vector2 point = camera.ScreenToWorldPoint(mouse);
            return Object.FindObjectsOfType<Collider2D>()
                .Where(c => c.enabled && c.Contains(point))
                .OrderBy(c => c.transform.position.z).ThenByDescending(c => c.GetInstanceID())
                .FirstOrDefault();
        }

        /// <summary>Unity's mouse-event pass, once a frame before Update.</summary>
        static void Tick()
        {
            var over = Pick(Camera.main, Input.mousePosition)?.gameObject;
            if (over != hovered)
            {
                Send(hovered, "OnMouseExit");
                hovered = over;
                Send(hovered, "OnMouseEnter");
            }
            Send(hovered, "OnMouseOver");
            if (Input.GetMouseButtonDown(0))
            {
                pressed = hovered;
                Send(pressed, "OnMouseDown");
            }
            if (Input.GetMouseButtonUp(0))
            {
                var released = pressed;
                pressed = null;
                Send(released, "OnMouseUp");
            }
        }

        static void Send(GameObject go, string message)
        {
            if (Object.Alive(go))
                Messages.SendTo(go, message);
        }

        /// <summary>
        /// Unity's EventSystem raycast at the centre of a UI object (RectTransform): the pointer is over the
        /// front-most graphic there, and its events go to the handlers from that graphic upward. Moving there
        /// sends exit and enter along the two parent chains; returns the new chain, the hit object first.
        /// </summary>
        static List<GameObject> MoveOntoUi(GameObject target)
        {
            var chain = new List<GameObject>();
            if (target.transform is RectTransform rect && target.activeInHierarchy)
            {
                for (var t = Raycast(rect.TransformPoint(rect.rect.center))?.transform; t != null; t = t.parent)
                    chain.Add(t.gameObject);
            }
            var before = hoveredUi;
            ExitUi(chain);
            foreach (var go in chain.Where(g => !before.Contains(g)))
                Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(Data(0)));
            return chain;
        }

        /// <summary>The last drawn (in hierarchy order) enabled raycast-target graphic on a canvas whose rect holds the world point.</summary>
        static Graphic Raycast(Vector3 point) =>
            Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null)
                .SelectMany(g => g.GetComponentsInChildren<Graphic>())
                .LastOrDefault(g => g.enabled && g.raycastTarget && g.GetComponentInParent<Canvas>() != null
                    && g.rectTransform.rect.Contains(g.transform.InverseTransformPoint(point)));

        /// <summary>Sends exit to the hovered objects not in the new chain, which becomes the hovered one.</summary>
        static void ExitUi(List<GameObject> chain)
        {
            var before = hoveredUi;
            hoveredUi = chain;
            foreach (var go in before.Where(g => !chain.Contains(g)))
                Execute<IPointerExitHandler>(go, h => h.OnPointerExit(Data(0)));
        }

        static PointerEventData Data(int button) =>
            new PointerEventData { button = (PointerEventData.InputButton)button, position = Input.mousePosition };

        /// <summary>The object itself or its nearest parent with an active handler of the kind.</summary>
        static GameObject HandlerOf<T>(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Any())
                    return t.gameObject;
            }
            return null;
        }

        static IEnumerable<T> Handlers<T>(GameObject go) =>
            go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled);

        /// <summary>Runs every active handler of the kind on the object; an exception is logged and the rest run.</summary>
        static void Execute<T>(GameObject go, Action<T> call)
        {
            if (!Object.Alive(go))
                return;
            foreach (var handler in Handlers<T>(go).ToArray())
            {
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
        }
    }
}
