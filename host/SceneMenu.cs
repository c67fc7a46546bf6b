// Scene 1, Menu: a button per mode that plays spinRandomCtr's animation for it, the quest list
// (questCtr), the UI and sounds.
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static readonly string[] modes = { "Endless", "Puzzle", "Merge", "Trigon", "MixLine", "Match3" };

        static void BuildMenu()
        {
            Build.Audio();
            PopupCtr2 p = Build.Popup(new[] { "Shop", "XacNhan" });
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
            // questCtr reads child 0 / child 0 as the list and shows child 2 when no quest is left.
            GameObject quest = Build.Obj("Quest", null, 3, 0);
            Build.Obj("List", Build.Obj("Scroll", quest));
            Build.Text("Title", quest, 0, 3, "QUESTS");
            Build.Text("AllDone", quest, 0, 0, "All quests done!").gameObject.SetActive(false);
            Image tab = Build.Image("Tab", null);
            Build.Button("Get", tab.gameObject, 1, 0);
            Build.Text("Goal", tab.gameObject, -1, 0);
            Build.Text("Coin", tab.gameObject, 0, 0);
            questCtr q = quest.AddComponent<questCtr>();
            Build.Set(p, "quest", q);
            Build.Set(q, "prTabBg", Build.Prefab(tab.gameObject));
            Build.Set(q, "bgIcon", Build.Sprites("tabBg", 3));
            Build.Set(q, "imBt", Build.Sprites("tabBt", 3));
            Build.Set(q, "dataQuest", new TextAsset(File.ReadAllText(Path.Combine(Application.dataPath, "quests.json"))));
        }
    }
}
