using System;
using System.IO;
using game;
using Host;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// One run of the game as the host plays it: a fresh engine with its own data folder, driven
    /// by the host's typed commands.
    /// </summary>
    public sealed class Play : IDisposable
    {
        readonly StringWriter output = new StringWriter();
        readonly StringWriter errors = new StringWriter();
        public readonly Runner Runner;
        public readonly string DataDir;
        readonly bool ownsData;

        public Play(string build = null, string dataDir = null)
        {
            ownsData = dataDir == null;
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Runner = new Runner(output, errors);
            Do("data " + DataDir);
            if (build != null)
                Do("build " + build);
        }

        /// <summary>Runs the commands and returns what they printed.</summary>
        public string Do(params string[] commands)
        {
            int from = output.GetStringBuilder().Length;
            foreach (var c in commands)
                Runner.Exec(c);
            return output.ToString().Substring(from).TrimEnd();
        }

        /// <summary>Starts the game and makes the player Ann through the main menu's profile panel, holding the given properties ("key=value").</summary>
        public Play AtMenu(params string[] props)
        {
            Do("start", "wait 6", "type /ProfileCanvas/CreatePanel/InputField Ann", "click /ProfileCanvas/CreatePanel/OK", "key Escape");
            foreach (var p in props)
                ProfileManager.SetProperty(p.Split('=')[0], int.Parse(p.Split('=')[1]));
            return this;
        }

        /// <summary>Starts the game with a current player made through the game's own profile API.</summary>
        public Play WithPlayer(string name = "Tester")
        {
            Do("start");
            ProfileManager.CreateProfile(name);
            ProfileManager.LoadProfile(name);
            return this;
        }

        public string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        public GameObject Find(string path) => Runner.Find(path);

        public string Show(string path) => Runner.Describe(Find(path));

        /// <summary>Errors and exceptions the game logged so far.</summary>
        public string Errors => errors.ToString();

        public void Dispose()
        {
            if (ownsData && Directory.Exists(DataDir))
                Directory.Delete(DataDir, true);
        }
    }
}
