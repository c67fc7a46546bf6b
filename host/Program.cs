// The start program: stands in for Unity's player. It registers the scene builders, loads scene 0
// and runs the commands read from standard input, one a line (see README.md).
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scenes.RegisterAll();
            // As in the editor, the data folder is the project's own (src/Data), so the level editor
            // saves into the shipped level file; a build without the sources reads its copy.
            string src = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../src/Data"));
            Application.dataPath = Directory.Exists(src) ? src : Path.Combine(AppContext.BaseDirectory, "Data");
            // Kept between runs beside Host.dll, so a fresh build starts as a first run.
            PlayerPrefs.Load(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"));
            PlayerLoop.LoadScene(0);
            Driver.Wait(0.5f);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line == "quit") break;
                try
                {
                    Run(line);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
                PlayerPrefs.Save();
            }
            PlayerPrefs.Save();
            return 0;
        }

        static void Run(string line)
        {
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp);
            string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            string[] a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (cmd)
            {
                case "tap":
                    Driver.Tap(F(a[0]), F(a[1]));
                    break;
                case "rtap":
                    Driver.Tap(F(a[0]), F(a[1]), 1);
                    break;
                case "drag":
                    Driver.Drag(F(a[0]), F(a[1]), F(a[2]), F(a[3]));
                    break;
                case "click":
                    if (!Driver.Click(rest)) Console.WriteLine("not clickable: " + rest);
                    break;
                case "down":
                    Input.mousePosition = new Vector3(F(a[0]), F(a[1]), 0);
                    Input.SetMouseButton(0, true);
                    Driver.Frame();
                    break;
                case "up":
                    Input.SetMouseButton(0, false);
                    Driver.Frame();
                    break;
                case "pause":
                    PlayerLoop.Pause(true);
                    Driver.Frame();
                    break;
                case "type":
                    Driver.Find(a[0]).GetComponent<UnityEngine.UI.InputField>().text = a.Length > 1 ? a[1] : "";
                    break;
                case "wait":
                    Driver.Wait(F(a[0]));
                    break;
                case "show":
                    Console.Write(Driver.Show(rest));
                    break;
                case "scene":
                    PopupCtr2.resetFlags();
                    SceneManager.LoadScene(rest);
                    Driver.Wait(0.5f);
                    break;
                default:
                    Console.WriteLine("unknown command: " + cmd);
                    break;
            }
        }

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    }
}
