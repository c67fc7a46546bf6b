// Scene 1, Menu: a button per mode that plays spinRandomCtr's animation for it, the UI and sounds.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static readonly string[] modes = { "Endless", "Puzzle", "Merge", "Trigon", "MixLine", "Match3" };

        static void BuildMenu()
        {
            Build.Audio();
            Build.Popup(new[] { "Shop", "XacNhan" });
            spinRandomCtr spin = Build.Effect<spinRandomCtr>("Spin");
            GameObject box = Build.Obj("Modes");
            for (int i = 0; i < modes.Length; i++)
            {
                int sw = i;
                Build.Button(modes[i], box, 0, 2 - i, () =>
                {
                    spin.gameObject.SetActive(true);
                    spin._runAnim(sw);
                });
            }
        }
    }
}
