// The start: does the engine's part for the game's scripts. It builds the Menu and World scenes in
// code, runs frames and hands typed commands to the game as the player's taps and touches.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Setting both the default and the current thread culture to invariant makes Show
            // format numbers with '.' decimals, so script output reads the same on any machine.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // Start runs before the first command is read, so the Menu scene already exists when
            // the script's first line executes.
            Start();
            using TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            // Commands come from the file named by the first argument, or from standard input when
            // there is no argument; every reply goes to standard output.
            Run(input, Console.Out);
            return 0;
        }

        public static void Start()
        {
            Engine.RegisterScene("Menu", Scenes.BuildMenu);
            Engine.RegisterScene("World", Scenes.BuildWorld);
            Engine.LoadScene("Menu");
        }

        public static void Run(TextReader input, TextWriter output)
        {
            // Reads until the input ends, one command per line; a blank or comment-only line
            // splits to no words and Execute skips it.
            string line;
            while ((line = input.ReadLine()) != null) Execute(line, output);
        }

        /// <summary>
        /// Splits on whitespace outside quotes. A double quote toggles quoting and is dropped, and
        /// an unquoted '#' ends the line. For example, set Username "a b" # note gives the three
        /// words set, Username and a b.
        /// </summary>
        static List<string> Split(string line)
        {
            List<string> words = new List<string>();
            StringBuilder word = null;
            bool quoted = false;
            foreach (char c in line)
            {
                // A quote creates the word before any character arrives, so "" yields an empty
                // word instead of nothing; a quote inside a word joins both halves, so ab"c d" is
                // the one word abc d.
                if (c == '"') { quoted = !quoted; word ??= new StringBuilder(); }
                else if (char.IsWhiteSpace(c) && !quoted) { if (word != null) words.Add(word.ToString()); word = null; }
                else if (c == '#' && !quoted) break;
                else (word ??= new StringBuilder()).Append(c);
            }
            // Keeps the last word when the line has no trailing whitespace or ends inside an
            // unclosed quote.
            if (word != null) words.Add(word.ToString());
            return words;
        }

        /// <summary>
        /// Parses with the invariant culture, so "0.5" means one half whatever the machine's
        /// locale.
        /// </summary>
        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>
        /// Matches the first object in Engine.Objects with exactly this name that is active in the
        /// hierarchy; children of an inactive parent, such as hidden panels or the prefab
        /// templates, never match.
        /// </summary>
        static GameObject Find(string name) =>
            Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        /// <summary>
        /// Arguments are positional after the command word; for example, touch 0 began 100 200
        /// queues finger 0 at (100, 200) with a zero delta.
        /// </summary>
        static void Execute(string line, TextWriter output)
        {
            List<string> w = Split(line);
            if (w.Count == 0) return;
            switch (w[0])
            {
                case "scene": Engine.LoadScene(w[1]); break;
                case "seed": UnityEngine.Random.InitState(int.Parse(w[1])); break;
                // The run length is parsed as a float, so run 1.5 hands Engine.Run the value 1.5.
                case "run": Engine.Run(Number(w[1])); break;
                // An optional fourth word becomes the single argument of the called method;
                // without it a parameterless method is looked up.
                case "click": Click(w[1], w[2], w.Count > 3 ? w[3] : null, output); break;
                case "set": Set(w[1], w[2], output); break;
                case "touch":
                    // The phase name is matched ignoring case. The delta is read only when both dx
                    // and dy are given, seven words in all.
                    Input.QueueTouch(new Touch
                    {
                        fingerId = int.Parse(w[1]),
                        phase = Enum.Parse<TouchPhase>(w[2], true),
                        position = new Vector2(Number(w[3]), Number(w[4])),
                        deltaPosition = w.Count > 6 ? new Vector2(Number(w[5]), Number(w[6])) : Vector2.zero
                    });
                    break;
                // Show's lines each already end in a newline, so the report is written as it is.
                case "show": output.Write(Show()); break;
                // An unknown command is reported and the script carries on with the next line.
                default: output.WriteLine("unknown command: " + w[0]); break;
            }
        }

        // What a UI button's OnClick does: calls the public method on the object's component that has it.
        static void Click(string objectName, string method, string arg, TextWriter output)
        {
            GameObject target = Find(objectName);
            if (target == null) { output.WriteLine("no active object named " + objectName); return; }
            foreach (Component c in target.GetComponents<Component>())
            {
                // Components are tried in GetComponents order, and GetMethods lists public
                // instance and static methods, inherited ones included; a method matches by name
                // and by arity, 0 without an argument or 1 with one.
                MethodInfo m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
                if (m == null) continue;
                // The text argument is converted to the parameter's type, so "3" for an int
                // parameter arrives as the number 3.
                object[] args = arg == null ? null : new[] { Convert.ChangeType(arg, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
                // Reflection wraps any exception the method throws in TargetInvocationException;
                // the inner exception goes to Engine.Report and the script continues.
                try { m.Invoke(c, args); }
                catch (TargetInvocationException e) { Engine.Report(e.InnerException); }
                // Only the first matching component is called, even when later components have a
                // method of the same name.
                return;
            }
            output.WriteLine("no method " + method + " on " + objectName);
        }

        // Typing into an input field or dragging a slider.
        static void Set(string objectName, string value, TextWriter output)
        {
            GameObject target = Find(objectName);
            // An input field is tried before a slider, so an object that has both gets its text
            // set.
            if (target?.GetComponent<InputField>() is InputField field) field.text = value;
            else if (target?.GetComponent<Slider>() is Slider slider) slider.value = Number(value);
            else output.WriteLine("no active input field or slider named " + objectName);
        }

        /// <summary>
        /// Lists the scene name and time, then each active object's Text, input and slider values,
        /// then active panels and GUI labels. Players, items near towns and items near the local
        /// player follow only when an object tagged Manager holds a GameManager.
        /// </summary>
        static string Show()
        {
            StringBuilder s = new StringBuilder();
            s.AppendLine($"== {Engine.SceneName}, time {Time.time:F2} s");
            foreach (GameObject o in Engine.Objects.Where(o => o.activeInHierarchy))
            {
                // Disabled Text components are left out, so text the game has hidden does not
                // appear.
                if (o.GetComponent<Text>() is Text t && t.enabled) s.AppendLine($"  {o.name}: \"{t.text}\"");
                if (o.GetComponent<InputField>() is InputField f) s.AppendLine($"  {o.name} (input): \"{f.text}\"");
                if (o.GetComponent<Slider>() is Slider sl) s.AppendLine($"  {o.name} (slider): {sl.value}");
            }
            // Active objects tagged as panels are listed by name; those with a MeshRenderer, such
            // as the loadout weapon models, also show their material name, so a skin change
            // appears in the output.
            s.AppendLine("  Panels: " + string.Join(", ", Engine.Objects.Where(o => o.activeInHierarchy && o.tag == Scenes.PanelTag).Select(o => o.GetComponent<MeshRenderer>() is MeshRenderer r ? $"{o.name} (model, {r.material?.name})" : o.name)));
            if (GUI.Labels.Count > 0) s.AppendLine("  GUI labels: " + string.Join(", ", GUI.Labels));
            GameManager manager = GameObject.FindGameObjectWithTag("Manager")?.GetComponent<GameManager>();
            // The Menu scene has no object tagged Manager, so its report ends here.
            if (manager == null) return s.ToString();
            foreach (GameObject p in GameObject.FindGameObjectsWithTag("Player"))
            {
                // The local player is shown as "you" and every other player by its Bot username.
                string who = p == manager.localPlayer ? "you" : p.GetComponent<Bot>()?.username;
                // Player health is taken first and Bot health otherwise.
                int health = p.GetComponent<Player>()?.health ?? p.GetComponent<Bot>().health;
                s.AppendLine($"  Player {who} at {p.transform.position} health {health}");
            }
            GameObject[] items = GameObject.FindGameObjectsWithTag("Item");
            // For each town this prints its position and the number of Item-tagged objects within
            // 30 m of it, measured in 3D.
            s.AppendLine("  Items by town: " + string.Join(", ", GameObject.FindGameObjectsWithTag("Town")
                .Select(t => $"{t.transform.position} {items.Count(i => Vector3.Distance(i.transform.position, t.transform.position) < 30)}")));
            GameObject me = manager.localPlayer;
            // Relative item positions need an active local player to measure from.
            if (me == null || !me.activeInHierarchy) return s.ToString();
            foreach (GameObject item in items)
            {
                Vector3 to = item.transform.position - me.transform.position;
                if (to.magnitude > 30) continue;
                // Both vectors are flattened onto the ground plane, so a height difference does
                // not change the angle.
                Vector3 flat = new Vector3(to.x, 0, to.z), facing = new Vector3(me.transform.forward.x, 0, me.transform.forward.z);
                // Vector3.Angle is unsigned (0 to 180), and the sign of the cross product's y
                // gives the side. Facing +z with an item at +x, cross y is 1 and the bearing is
                // +90; at -x it is -90. The tiny 1e-9 makes a zero cross count as positive, so an
                // item dead behind reads 180 instead of 0.
                float bearing = Vector3.Angle(facing, flat) * Math.Sign(Vector3.Cross(facing, flat).y + 1e-9f);
                s.AppendLine($"  Item {item.GetComponent<Item>().itemName} at {to.magnitude:F1} m, bearing {bearing:F0}");
            }
            return s.ToString();
        }
    }
}
