// The typed commands: game time in fixed frames, clicks, pointer drags and taps, virtual buttons and
// axes, keys, animation events, typing into a text field, the Facebook stand-in's user, the texts and images on
// screen and the sounds playing.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

namespace Host
{
    public static class Commands
    {
        public const float Frame = 1f / 30f;

        /// <summary>Runs one command line; false for quit.</summary>
        public static bool Run(string line, TextWriter output)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }
            switch (words[0])
            {
                case "wait":
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "click":
                    Click(string.Join(" ", words.Skip(1)), output);
                    break;
                case "button":
                    CrossPlatformInputManager.SetButtonDown(words[1]);
                    Engine.Step(Frame);
                    CrossPlatformInputManager.SetButtonUp(words[1]);
                    Engine.Step(Frame);
                    break;
                case "axis":
                    CrossPlatformInputManager.SetAxis(words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
                    break;
                case "event":
                    Event(words[1], words[2], words.Length > 3 ? words[3] : null, output);
                    break;
                case "key":
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                    Engine.Step(Frame);
                    break;
                case "pad":
                    Pad(words[1], words.Length > 2 ? words[2] : null);
                    break;
                case "drag":
                    Drag(words[1], float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture), output);
                    break;
                case "tap":
                    Drag(words[1], 0, 0, output);
                    break;
                case "type":
                    Type(words[1], string.Join(" ", words.Skip(2)), output);
                    break;
                case "look":
                    Look(string.Join(" ", words.Skip(1)), output);
                    break;
                case "fb":
                    Facebook.Unity.FB.SetSignedInUser(words.Length > 1 ? words[1] : null);
                    break;
                case "texts":
                    foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
                    {
                        if (t.enabled && t.text.Length > 0 && Visible(t.transform))
                        {
                            output.WriteLine("  [" + t.gameObject.name + "] " + t.text);
                        }
                    }
                    break;
                case "enemies":
                    StageEnemies.Print(output);
                    StageWeapons.Print(output);
                    break;
                case "sounds":
                    foreach (AudioSource s in UnityEngine.Object.FindObjectsOfType<AudioSource>())
                    {
                        if (s.isPlaying)
                        {
                            output.WriteLine("  [" + s.gameObject.name + "] volume " + s.volume.ToString("0.00", CultureInfo.InvariantCulture) + (AudioListener.volume == 0f ? " (muted)" : ""));
                        }
                    }
                    break;
                case "images":
                    foreach (Image i in UnityEngine.Object.FindObjectsOfType<Image>())
                    {
                        if (i.enabled && i.sprite != null && i.color.a > 0f && Visible(i.transform))
                        {
                            output.WriteLine("  [" + i.gameObject.name + "] " + i.sprite.name);
                        }
                    }
                    break;
                case "quit":
                    return false;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    break;
            }
            return !Application.isQuitRequested;
        }

        /// <summary>False under a faded-out canvas group, as a player would not see it.</summary>
        static bool Visible(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.alpha <= 0f)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Runs that much game time in fixed frames.</summary>
        public static void Wait(float seconds)
        {
            for (float t = 0; t < seconds - 0.0001f && !Application.isQuitRequested; t += Frame)
            {
                Engine.Step(Frame);
            }
        }

        /// <summary>Clicks the active object of that name (a Button or Toggle), then runs a frame.</summary>
        public static bool Click(string name, TextWriter output)
        {
            GameObject go = Find(name, output);
            if (go == null)
            {
                return false;
            }
            bool handled = ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Engine.Step(Frame);
            return handled;
        }

        /// <summary>
        /// The gamepad: "pad A" presses and releases an Input Manager button over two frames (as
        /// "button" does for a virtual one); "pad LT 1" sets an axis, held until set again.
        /// </summary>
        static void Pad(string name, string value)
        {
            if (value != null)
            {
                Input.SetAxis(name, float.Parse(value, CultureInfo.InvariantCulture));
                Engine.Step(Frame);
                return;
            }
            Input.SetButton(name, true);
            Engine.Step(Frame);
            Engine.Step(Frame);
            Input.SetButton(name, false);
            Engine.Step(Frame);
            Engine.Step(Frame);
        }

        /// <summary>
        /// A pointer pressed on the active object of that name, moved by (dx, dy) pixels at 10 pixels
        /// a frame with a drag event each frame, and released; without movement a tap (down, up, click).
        /// </summary>
        public static void Drag(string name, float dx, float dy, TextWriter output)
        {
            GameObject go = Find(name, output);
            if (go == null)
            {
                return;
            }
            Vector2 move = new Vector2(dx, dy);
            PointerEventData data = new PointerEventData(EventSystem.current) { pointerPress = go };
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
            Engine.Step(Frame);
            int frames = Mathf.CeilToInt(move.magnitude / 10f);
            for (int i = 0; i < frames; i++)
            {
                data.delta = move / frames;
                data.position += data.delta;
                data.dragging = true;
                ExecuteEvents.Execute(go, data, ExecuteEvents.dragHandler);
                Engine.Step(Frame);
            }
            ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
            if (frames == 0)
            {
                ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
            }
            Engine.Step(Frame);
        }

        /// <summary>Types into the active InputField of that name: focused, its text set, the edit ended; then runs a frame.</summary>
        static void Type(string name, string text, TextWriter output)
        {
            GameObject go = Find(name, output);
            if (go == null)
            {
                return;
            }
            InputField field = go.GetComponent<InputField>();
            if (field == null)
            {
                output.WriteLine("no input field on " + name);
                return;
            }
            field.ActivateInputField();
            field.text = text;
            field.DeactivateInputField();
            Engine.Step(Frame);
        }

        /// <summary>An object's rotation and place and its animator's parameters, as a player would see the model turn and move.</summary>
        static void Look(string name, TextWriter output)
        {
            GameObject go = Find(name, output);
            if (go == null)
            {
                return;
            }
            Vector3 e = go.transform.eulerAngles;
            Vector3 p = go.transform.position;
            output.WriteLine(string.Format(CultureInfo.InvariantCulture, "  [{0}] rotation ({1:0.0}, {2:0.0}, {3:0.0}) at ({4:0.0}, {5:0.0}, {6:0.0})", go.name, e.x, e.y, e.z, p.x, p.y, p.z));
            Animator anim = go.GetComponentInChildren<Animator>();
            if (anim != null)
            {
                output.WriteLine("  [" + anim.gameObject.name + "] animator " + string.Join(", ", anim.parameters.Select(p => p.name + "=" + anim.GetInteger(p.name))));
            }
        }

        /// <summary>An animation event: calls the method by name on the object's components.</summary>
        public static void Event(string name, string method, string arg, TextWriter output)
        {
            GameObject go = Find(name, output);
            if (go == null)
            {
                return;
            }
            bool called = false;
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
                if (m != null)
                {
                    object[] args = arg == null ? new object[0] : new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
                    m.Invoke(b, args);
                    called = true;
                }
            }
            if (!called)
            {
                output.WriteLine("no method " + method + " on " + name);
            }
        }

        static object Convert(string arg, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, arg);
            }
            if (type == typeof(string) || type == typeof(object))
            {
                return arg;
            }
            return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
        }

        /// <summary>The active object of that name, or null after telling the player there is none.</summary>
        static GameObject Find(string name, TextWriter output)
        {
            GameObject go = Find(name);
            if (go == null)
            {
                output.WriteLine("no active object named " + name);
            }
            return go;
        }

        /// <summary>An active object by name or path, the first found.</summary>
        public static GameObject Find(string name)
        {
            GameObject go = GameObject.Find(name);
            if (go != null)
            {
                return go;
            }
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
        }
    }
}
