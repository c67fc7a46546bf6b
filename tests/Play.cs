// Test helper: a fresh world for each test, loaded through the host's scene builders.
using System;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Play
    {
        static string data;

        /// <summary>Empties the world and PlayerPrefs, seeds the random source, points Application.dataPath at a fresh
        /// copy of the shipped data, loads scene 0 and runs until the menu is up.</summary>
        public static void Start()
        {
            End();
            PlayerLoop.Reset();
            UnityEngine.Random.InitState(1);
            PopupCtr2.resetFlags();
            Scenes.RegisterAll();
            data = Path.Combine(Path.GetTempPath(), "blockgame-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            string shipped = Path.Combine(AppContext.BaseDirectory, "Data");
            if (Directory.Exists(shipped))
            {
                foreach (string f in Directory.GetFiles(shipped)) File.Copy(f, Path.Combine(data, Path.GetFileName(f)));
            }
            Application.dataPath = data;
            PlayerLoop.LoadScene(0);
            Driver.Wait(0.5f);
        }

        /// <summary>Deletes the data copy of the last Start; each test class calls it when a test ends.</summary>
        public static void End()
        {
            if (data != null && Directory.Exists(data)) Directory.Delete(data, true);
            data = null;
        }

        /// <summary>Opens the mode's scene from the menu as PopupCtr2 does and lets it set up.</summary>
        public static void Mode(int sw, float seconds = 1f)
        {
            PopupCtr2.instan.okLoadGame(sw);
            Driver.Wait(seconds);
        }

        public static string SceneName => SceneManager.GetActiveScene().name;

        public static T Get<T>(string path) where T : Component => Driver.Find(path).GetComponent<T>();

        /// <summary>Fails on any exception a script threw so far.</summary>
        public static void NoErrors()
        {
            Assert.True(PlayerLoop.Errors.Count == 0, string.Join("\n", PlayerLoop.Errors));
        }
    }
}
