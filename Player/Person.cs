// The stand-in for the person at the machine: one command a line, read from standard input.
//   click <path>         a pointer click on the active object whose hierarchy path ends with <path>
//                        (<path>#<n>: the n-th such object in hierarchy order, for any command that takes a path)
//   type <path> <text>   text typed into an input field and submitted; a slider, toggle or dropdown set; a colour
//                        picked ("r g b", 0 to 1)
//   drag <path> <dx> <dy>  the pointer put down on the object, moved by dx, dy pixels over a few frames, let go
//   scroll <path> <delta>  the pointer over the object, the mouse wheel turned by delta
//   key <keys>           keys pressed for one frame, e.g. "key ctrl+s"
//   midi <channel> <cc> <value>  a control change (value 0-127) sent by the MIDI endpoint
//   choose <file>...     the answer of the next file or folder dialog
//   show [path]          the active hierarchy under <path>, with each widget's text, value or state
//   wait <frames>        lets frames run before the next command
//   quit                 Application.Quit()
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TMPro;

namespace TalteTix.Player
{
    public class Person
    {
        const int DragFrames = 5;

        readonly TextWriter output;
        // What a hand does over the next frames, one step a frame (a drag)
        readonly Queue<Action> steps = new Queue<Action>();
        public int FramesToWait { get; private set; }

        public Person(TextWriter output) { this.output = output; }

        public void FrameRan()
        {
            if (steps.Count > 0) steps.Dequeue()();
            if (FramesToWait > 0) FramesToWait--;
        }

        public void Run(string line)
        {
            List<string> words = Split(line);
            if (words.Count == 0) return;
            string rest(int from) => string.Join(" ", words.Skip(from));
            try
            {
                switch (words[0])
                {
                    case "click": UserPointer.Click(Find(rest(1))); break;
                    case "type": Type(Find(words[1]), rest(2)); break;
                    case "drag": Drag(Find(words[1]), new Vector2(Number(words[2]), Number(words[3]))); break;
                    case "scroll":
                        UserPointer.Hover(Find(words[1]));
                        InputSimulation.ScrollMouse(new Vector2(0, Number(words[2])));
                        break;
                    case "key": InputSimulation.PressKeys(rest(1)); break;
                    case "midi": MidiJack.MidiDriver.Instance.ReceiveControlChange((MidiJack.MidiChannel)(int.Parse(words[1]) - 1), int.Parse(words[2]), int.Parse(words[3])); break;
                    case "choose": SFB.StandaloneFileBrowser.Answer(words.Skip(1).ToArray()); break;
                    case "show": Show(words.Count > 1 ? new[] { Find(rest(1)).transform } : Roots(), 0); break;
                    case "wait": FramesToWait = int.Parse(words[1]); break;
                    case "quit": Application.Quit(); break;
                    default: output.WriteLine("error: unknown command '" + words[0] + "'"); break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is ArgumentOutOfRangeException)
            {
                output.WriteLine("error: " + e.Message);
            }
        }

        static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            StringBuilder word = null;
            bool quoted = false;
            foreach (char c in line.Trim())
            {
                if (c == '"') { quoted = !quoted; word ??= new StringBuilder(); }
                else if (char.IsWhiteSpace(c) && !quoted) { if (word != null) words.Add(word.ToString()); word = null; }
                else (word ??= new StringBuilder()).Append(c);
            }
            if (word != null) words.Add(word.ToString());
            return words;
        }

        static Transform[] Roots() => UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToArray();

        public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        // The active objects in hierarchy order
        static IEnumerable<Transform> InOrder(IEnumerable<Transform> transforms) =>
            transforms.Where(t => t.gameObject.activeInHierarchy).SelectMany(t => InOrder(Enumerable.Range(0, t.childCount).Select(t.GetChild)).Prepend(t));

        public static GameObject Find(string path)
        {
            int hash = path.LastIndexOf('#');
            int n = hash > 0 && int.TryParse(path.Substring(hash + 1), out int nth) && nth > 0 ? nth : 0;
            string end = n > 0 ? path.Substring(0, hash) : path;
            bool matches(Transform t) { string p = PathOf(t); return p == end || p.EndsWith("/" + end); }
            Transform found = n > 0 ? InOrder(Roots()).Where(matches).ElementAtOrDefault(n - 1)
                : UnityEngine.Object.FindObjectsOfType<Transform>().Where(matches).OrderBy(t => PathOf(t).Length).FirstOrDefault();
            if (found == null) throw new ArgumentException("nothing matches '" + path + "'");
            return found.gameObject;
        }

        static float Number(string word) => float.Parse(word, System.Globalization.CultureInfo.InvariantCulture);

        // Down on the target now, then a move a frame, then let go; the next command waits for the frame after
        void Drag(GameObject target, Vector2 delta)
        {
            UserPointer.Hold(target);
            for (int i = 0; i < DragFrames; i++) steps.Enqueue(() => UserPointer.MoveBy(delta / DragFrames));
            steps.Enqueue(UserPointer.LetGo);
            FramesToWait = steps.Count + 1;
        }

        static void Type(GameObject target, string text)
        {
            if (target.TryGetComponent(out TMP_InputField input))
            {
                UserPointer.Select(target);
                input.text = text;
                input.onEndEdit.Invoke(text);
                input.onSubmit.Invoke(text);
            }
            else if (target.TryGetComponent(out Slider slider)) slider.value = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
            else if (target.TryGetComponent(out Toggle toggle)) toggle.isOn = bool.Parse(text);
            else if (target.TryGetComponent(out TMP_Dropdown dropdown))
            {
                int index = dropdown.options.FindIndex(o => o.text == text);
                dropdown.value = index >= 0 ? index : int.Parse(text);
            }
            else if (target.TryGetComponent(out AdvancedColorPicker.ColorPicker picker))
            {
                float[] rgb = text.Split(' ').Select(Number).ToArray();
                picker.CurrentColor = new Color(rgb[0], rgb[1], rgb[2]);
            }
            else throw new ArgumentException("'" + target.name + "' takes no text");
        }

        void Show(IEnumerable<Transform> transforms, int depth)
        {
            foreach (Transform t in transforms)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                output.WriteLine(new string(' ', depth * 2) + t.name + State(t.gameObject));
                Show(Enumerable.Range(0, t.childCount).Select(t.GetChild), depth + 1);
            }
        }

        static string State(GameObject go)
        {
            if (go.TryGetComponent(out TMP_InputField input)) return " [input \"" + input.text + "\"]";
            if (go.TryGetComponent(out Toggle toggle)) return " [toggle " + (toggle.isOn ? "on" : "off") + "]";
            if (go.TryGetComponent(out Slider slider)) return " [slider " + slider.value + "]";
            if (go.TryGetComponent(out TMP_Dropdown dropdown)) return " [dropdown \"" + (dropdown.options.Count > dropdown.value ? dropdown.options[dropdown.value].text : "") + "\"]";
            if (go.TryGetComponent(out Button button)) return button.interactable ? " [button]" : " [button, disabled]";
            if (go.TryGetComponent(out TMP_Text text)) return " \"" + text.text + "\"";
            return "";
        }
    }
}
