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
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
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
        protected static bool Shown(string name) => Engine.Objects.Any(o => o.name == name && o.activeInHierarchy);
        protected static string Text(string name) => Named(name).GetComponent<UnityEngine.UI.Text>().text;
        protected static T Manager<T>() => GameObject.FindGameObjectWithTag("Manager").GetComponent<T>();

        protected static GameManager Game => Manager<GameManager>();
        protected static GameObject Me => Game.localPlayer;

        // Loads World and runs its first frame: everyone spawned up in the sky.
        protected GameObject StartMatch(int seed = 1)
        {
            Run("seed " + seed, "scene World", "run 0.05");
            return Me;
        }

        protected static Bot[] Bots => GameObject.FindGameObjectsWithTag("Player").Select(p => p.GetComponent<Bot>()).Where(b => b != null).ToArray();

        // Bots stop where they are, high up and far away, so the player's own jobs run alone.
        protected static void CalmBots()
        {
            foreach (Bot bot in Bots)
            {
                bot.GetComponent<BotControllerOptimized>().enabled = false;
                bot.transform.position = new Vector3(bot.transform.position.x, 900, bot.transform.position.z);
            }
        }

        // Puts the player just above the ground at x, z and lets it land there.
        protected void LandAt(float x, float z)
        {
            Me.transform.position = new Vector3(x, Terrain.activeTerrain.SampleHeight(new Vector3(x, 0, z)) + 1.5f, z);
            Run("run 2");
        }

        protected static Item Prefab(string itemName) =>
            Game.GetComponent<ItemManager>().items.Concat(Game.GetComponent<ItemManager>().rareItems).First(i => i.itemName == itemName);

        // Drops an item on the ground where the landed player, looking 35 degrees down, faces it.
        protected GameObject PutInFront(string itemName)
        {
            Vector3 p = Me.transform.position + Me.transform.forward * 2.2f;
            p.y = Terrain.activeTerrain.SampleHeight(p);
            return UnityEngine.Object.Instantiate(Prefab(itemName).gameObject, p, Quaternion.identity);
        }

        protected void LookDown()
        {
            Me.GetComponent<Look>().currentRotation.x = 35;
            Run("run 0.1");
        }

        public void Dispose()
        {
            Console.SetOut(console);
            File.Delete(prefsFile);
        }
    }
}
