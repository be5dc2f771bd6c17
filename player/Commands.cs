using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.StandIn;

namespace Player
{
    /// <summary>
    /// The typed input, one command a line, the way a player's touches reach the game: wait S,
    /// call Type[i].Method [args], tap PATH, hold PATH S, key K, video watched|skipped (how the ad's
    /// video on screen ends), pause S (S seconds in the background), show, quit.
    /// </summary>
    public static class Commands
    {
        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                output.WriteLine("> " + line);
                try
                {
                    Execute(line, output);
                }
                catch (Exception e)
                {
                    output.WriteLine("error: " + (e is TargetInvocationException t ? t.InnerException : e).Message);
                }
            }
        }

        public static void Execute(string line, TextWriter output)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "wait":
                    Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                    break;
                case "call":
                    Call(rest);
                    Engine.Step();
                    break;
                case "tap":
                    Tap(rest);
                    Engine.Step();
                    break;
                case "hold":
                    Hold(rest);
                    break;
                case "key":
                    Engine.PressKey(rest);
                    break;
                case "video":
                    if (rest != "watched" && rest != "skipped") throw new ArgumentException("video watched|skipped");
                    IronSource.EndVideo(rest == "watched");
                    Engine.Step();
                    break;
                case "pause":
                    Engine.Pause(float.Parse(rest, CultureInfo.InvariantCulture));
                    break;
                case "show":
                    Show(output);
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    throw new ArgumentException("unknown command '" + words[0] + "' (wait, call, tap, hold, key, video, pause, show, quit)");
            }
        }

        /// <summary>What a button's onClick does: calls a method of the i-th active component of a type.</summary>
        static void Call(string text)
        {
            Match m = Regex.Match(text, @"^([\w.]+?)(?:\[(\d+)\])?\.(\w+)(?:\s+(.*))?$");
            if (!m.Success) throw new ArgumentException("call Type[i].Method [args]");
            string typeName = m.Groups[1].Value;
            int index = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
            List<Component> found = UnityEngine.Object.FindObjectsOfType<Component>()
                .Where(c => c.GetType().Name == typeName || c.GetType().FullName == typeName).ToList();
            if (index >= found.Count) throw new ArgumentException("no active " + typeName + "[" + index + "]");
            Component target = found[index];
            string[] args = m.Groups[4].Success ? Regex.Matches(m.Groups[4].Value, "\"[^\"]*\"|\\S+").Select(a => a.Value.Trim('"')).ToArray() : new string[0];
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == m.Groups[3].Value && x.GetParameters().Length == args.Length);
            if (method == null) throw new ArgumentException(typeName + " has no method " + m.Groups[3].Value + " taking " + args.Length + " arguments");
            object[] values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
            method.Invoke(target, values);
        }

        static object Convert(string value, Type type)
        {
            if (type.IsEnum) return Enum.Parse(type, value, true);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A touch: on an IMGUI button with that label, else on the active GameObject at that name or
        /// path, which UI handlers take first, then EasyTouch and the mouse messages.
        /// </summary>
        static void Tap(string path)
        {
            if (IMGUI.HasButton(path))
            {
                IMGUI.Press(path);
                return;
            }
            GameObject go = GameObject.Find(path);
            if (go == null) throw new ArgumentException("nothing active at '" + path + "'");
            if (UnityEngine.StandIn.Pointer.Click(go)) return;
            HedgehogTeam.EasyTouch.EasyTouch.RaiseSimpleTap(go);
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                Engine.Send(b, "OnMouseDown");
                Engine.Send(b, "OnMouseUpAsButton");
            }
        }

        /// <summary>A finger held for some seconds on a UI object (pressed, then lifted), or on a world object (EasyTouch's touch-down each frame): `hold PATH SECONDS`.</summary>
        static void Hold(string text)
        {
            Match m = Regex.Match(text, @"^(.+?)\s+([\d.]+)$");
            if (!m.Success) throw new ArgumentException("hold PATH SECONDS");
            GameObject go = GameObject.Find(m.Groups[1].Value);
            if (go == null) throw new ArgumentException("nothing active at '" + m.Groups[1].Value + "'");
            float seconds = float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
            if (go.transform is RectTransform) UnityEngine.StandIn.Pointer.Hold(go, seconds);
            else HedgehogTeam.EasyTouch.EasyTouch.RaiseHold(go, seconds);
        }

        /// <summary>
        /// Prints what is on screen: the engine's settings, the active objects of each loaded scene
        /// with what their components show, and what OnGUI drew.
        /// </summary>
        static void Show(TextWriter output)
        {
            output.WriteLine("time " + Time.time.ToString("0.##", CultureInfo.InvariantCulture) + "s, targetFrameRate " + Application.targetFrameRate + ", sleepTimeout " + Screen.sleepTimeout);
            foreach (GameObject root in Engine.Roots().Where(r => r.activeInHierarchy))
                Print(root, 0, output);
            foreach (string line in IMGUI.Drawn)
                output.WriteLine("gui " + line);
        }

        static void Print(GameObject go, int depth, TextWriter output)
        {
            string shows = string.Join(", ", go.GetComponents<Component>().Select(Inspector.Describe).Where(d => d != null));
            output.WriteLine(new string(' ', depth * 2) + go.name + (shows.Length > 0 ? ": " + shows : ""));
            foreach (Transform child in go.transform)
                if (child.gameObject.activeInHierarchy) Print(child.gameObject, depth + 1, output);
        }
    }
}
