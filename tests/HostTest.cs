using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Tests
{
    // Each test starts from a cleared engine, its own prefs file and the host's Menu scene.
    public abstract class HostTest : IDisposable
    {
        protected readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
        protected readonly StringWriter output = new StringWriter();

        readonly TextWriter console = Console.Out;

        protected HostTest()
        {
            Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
            Console.SetOut(output);
            Launch();
        }

        // Starts the game again on the same prefs file.
        protected static void Launch()
        {
            Engine.Clear();
            Host.Program.Start();
        }

        // Runs host commands, one a line, as a script would.
        protected string Run(params string[] lines)
        {
            Host.Program.Run(new StringReader(string.Join("\n", lines)), output);
            return output.ToString();
        }

        protected static GameObject Named(string name) => Engine.Objects.First(o => o.name == name);
        protected static string Text(string name) => Named(name).GetComponent<UnityEngine.UI.Text>().text;
        protected static T Manager<T>() => GameObject.FindGameObjectWithTag("Manager").GetComponent<T>();

        public void Dispose()
        {
            Console.SetOut(console);
            File.Delete(prefsFile);
        }
    }
}
