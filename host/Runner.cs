using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using game;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Runs the host's typed commands, one a line ('#' starts a comment), and prints what the game
    /// shows. An unknown command or path prints an error and the run goes on.
    /// </summary>
    public class Runner
    {
        readonly TextWriter output;
        BUILDS_TYPE flags = BUILDS_TYPE.STANDART;
        string dataDir = "./data";
        bool started;

        public Runner(TextWriter output, TextWriter errors)
        {
            this.output = output;
            Engine.Output = (kind, text) =>
            {
                if (kind == "error" || kind == "exception")
                    errors.WriteLine(kind + ": " + text);
            };
        }

        /// <summary>The game asked to quit.</summary>
        public bool Ended => started && Application.quitRequested;

        public void Exec(string line)
        {
            int hash = line.IndexOf('#');
            if (hash >= 0)
                line = line.Substring(0, hash);
            line = line.Trim();
            if (line.Length == 0)
                return;
            var parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string arg = parts.Length > 1 ? line.Substring(parts[0].Length).Trim() : "";
            try
            {
                Run(parts[0], arg, parts);
            }
            catch (HostError e)
            {
                output.WriteLine("error: " + e.Message);
            }
        }

        void Run(string command, string arg, string[] parts)
        {
            switch (command)
            {
                case "build":
                    flags = 0;
                    foreach (var name in arg.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                        flags |= Enum.TryParse<BUILDS_TYPE>(name, out var f) ? f : throw new HostError("unknown build flag " + name);
                    break;
                case "data":
                    dataDir = arg;
                    break;
                case "start":
                    Boot.Start(flags, Path.GetFullPath(dataDir));
                    started = true;
                    break;
                case "load":
                    game.SceneManager.Instance.MoveToScene(arg);
                    break;
                case "wait":
                    Engine.Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "frames":
                    Engine.Step(int.Parse(arg));
                    break;
                case "click":
                    Pointer.Click(Find(arg));
                    break;
                case "rclick":
                    Pointer.Click(Find(arg), 1);
                    break;
                case "hover":
                    Pointer.Hover(Find(arg));
                    break;
                case "leave":
                    Pointer.Leave();
                    break;
                case "key":
                    var key = Enum.TryParse<KeyCode>(arg, out var k) ? k : throw new HostError("unknown key " + arg);
                    Devices.SetKey(key, true);
                    Engine.Step();
                    Devices.SetKey(key, false);
                    Engine.Step();
                    break;
                case "type":
                    if (parts.Length < 3)
                        throw new HostError("type PATH TEXT");
                    var field = Find(parts[1]).GetComponent<InputField>() ?? throw new HostError("no InputField at " + parts[1]);
                    Pointer.Type(field, parts[2]);
                    break;
                case "pick":
                    if (parts.Length < 3)
                        throw new HostError("pick PATH TEXT");
                    var dropdown = Find(parts[1]).GetComponent<Dropdown>() ?? throw new HostError("no Dropdown at " + parts[1]);
                    if (!Pointer.Pick(dropdown, parts[2]))
                        throw new HostError("cannot pick " + parts[2] + " at " + parts[1]);
                    break;
                case "focus":
                    Devices.SetFocus(arg == "on" ? true : arg == "off" ? false : throw new HostError("focus on|off"));
                    Engine.Step();
                    break;
                case "show":
                    output.WriteLine(Describe(Find(arg)));
                    break;
                case "tree":
                    var roots = arg.Length > 0 ? new[] { Find(arg) } : Engine.Roots().Where(g => g.transform.parent == null && g.activeSelf).ToArray();
                    foreach (var root in roots)
                        Tree(root.transform, 0);
                    break;
                case "scene":
                    output.WriteLine(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                    break;
                case "prop":
                    output.WriteLine(arg + " = " + ProfileManager.GetProperty(arg));
                    break;
                case "common":
                    output.WriteLine(arg + " = " + ProfileManager.GetCommonProperty(arg));
                    break;
                case "string":
                    output.WriteLine(arg + " = " + ProfileManager.GetString(arg, ""));
                    break;
                case "res":
                    var resources = CLevelController.Instance ? CLevelController.Instance.PlayersResources : null;
                    if (resources == null)
                        throw new HostError("no level is running");
                    output.WriteLine(string.Join(" ", resources.Where(r => r.Key).Select(r => r.Key.name + "=" + r.Value)));
                    break;
                default:
                    throw new HostError("unknown command " + command);
            }
        }

        /// <summary>"/Root/Child/..." from a root of any scene, inactive objects too.</summary>
        public static GameObject Find(string path)
        {
            var names = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (names.Length == 0)
                throw new HostError("empty path");
            foreach (var root in Engine.Roots().Where(g => g.transform.parent == null && g.name == names[0]))
            {
                var t = names.Length == 1 ? root.transform : root.transform.Find(string.Join("/", names.Skip(1)));
                if (t != null)
                    return t.gameObject;
            }
            throw new HostError("no object at " + path);
        }

        /// <summary>The object's text, active state, for an Image its sprite and fill, and a control's state, a model's rotation and texture.</summary>
        public static string Describe(GameObject go)
        {
            var sb = new StringBuilder(go.name);
            var text = go.GetComponent<Text>()?.text ?? go.GetComponent<TMP_Text>()?.text ?? go.GetComponent<InputField>()?.text;
            if (text != null)
                sb.Append(" \"").Append(text).Append('"');
            sb.Append(go.activeInHierarchy ? " active" : " inactive");
            var image = go.GetComponent<Image>();
            if (image)
            {
                sb.Append(" sprite=").Append(image.sprite ? image.sprite.name : "none").Append(" fill=").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
                if (!image.enabled)
                    sb.Append(" hidden");
            }
            var renderer = go.GetComponent<SpriteRenderer>();
            if (renderer)
            {
                sb.Append(" sprite=").Append(renderer.sprite ? renderer.sprite.name : "none");
                if (renderer.color != Color.white)
                    sb.Append(" color=").Append(renderer.color);
            }
            var button = go.GetComponent<Selectable>();
            if (button && !button.interactable)
                sb.Append(" disabled");
            var toggle = go.GetComponent<Toggle>();
            if (toggle)
                sb.Append(toggle.isOn ? " on" : " off");
            var dropdown = go.GetComponent<Dropdown>();
            if (dropdown && dropdown.options.Count > 0)
                sb.Append(" option=\"").Append(dropdown.options[dropdown.value].text).Append('"');
            var rotation = go.transform.localRotation.eulerAngles;
            if (rotation != Vector3.zero)
                sb.Append(" rotation=").Append(rotation);
            var holder = go.GetComponent<PropertyBlockHolder>();
            if (holder && holder.MainTex)
                sb.Append(" texture=").Append(holder.MainTex.name).Append(' ').Append(holder.MainTex.width).Append('x').Append(holder.MainTex.height);
            return sb.ToString();
        }

        void Tree(Transform t, int depth)
        {
            if (!t.gameObject.activeSelf)
                return;
            output.WriteLine(new string(' ', depth * 2) + Describe(t.gameObject).Replace(" active", ""));
            foreach (Transform child in t)
                Tree(child, depth + 1);
        }
    }

    public class HostError : Exception
    {
        public HostError(string message) : base(message) { }
    }
}
