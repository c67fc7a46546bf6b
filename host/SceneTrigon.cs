// Scene 5, GameTrigon: GameTrigon with its canvas Uid1 (the board, the boosters, the three piece
// slots), the cell prefab, the rotate marks, the effects, the UI with "Confirm" and a way home, and
// the sounds.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void BuildTrigon()
        {
            Build.Audio();
            PopupCtr2 p = Build.Popup(new[] { "Shop", "Confirm" });
            Build.Button("Home", p.gameObject, -2.5f, 5.2f, p.backHomeBt);
            GameTrigon g = Build.Obj("GameTrigon").AddComponent<GameTrigon>();
            g.arImBlock = Build.Sprites("trigon", 7);
            // Uid1's children as GameTrigon reads them: 2 the board, 4 the boosters, 5 the slots,
            // 6 the held piece.
            GameObject uid = Build.Obj("Uid1");
            uid.AddComponent<CanvasScaler>();
            Build.Image("Bg", uid);
            Build.Image("Frame", uid, 0, 0.8f);
            Build.Obj("Board", uid, 0, 0.5f);
            GameObject rota = Build.Obj("Rota", uid);
            GameObject boost = Build.Obj("Boost", uid, 0, -7.5f);
            foreach (string name in new[] { "Bomb", "Swap" })
            {
                // Child 0 holds the count (0) and the sign shown when none is left (1).
                GameObject n = Build.Obj("Count", Build.Button(name, boost, name == "Bomb" ? -1.5f : 1.5f).gameObject, 0.4f, 0.4f);
                Build.Text("Tx", n);
                Build.Image("Plus", n);
            }
            GameObject box = Build.Obj("Blocks", uid, 0, -5.5f);
            Build.Obj("Hold", uid);
            GameObject[] slots = new GameObject[3], marks = new GameObject[3];
            for (int k = 0; k < 3; k++)
            {
                slots[k] = Build.Obj("block (" + k + ")", box, (k - 1) * 2.4f, 0);
                slots[k].transform.localScale = Vector3.one * 0.5f;
                Build.Collider(slots[k], "BlMove", 4, 4);
                slots[k].AddComponent<blockHoldTrigCtr>();
                for (int i = 0; i < 9; i++)
                {
                    GameObject part = Build.Image("part", slots[k]).gameObject;
                    Build.Text("Tx", part);
                    part.SetActive(false);
                }
                marks[k] = Build.Image("rota (" + k + ")", rota, (k - 1) * 2.4f + 0.8f, -6.5f).gameObject;
                marks[k].SetActive(false);
            }
            // A cell: its Image is tinted under a held piece, child 0 shows the colour, child 1
            // stays upright.
            GameObject sqr = Build.Image("sqr", null).gameObject;
            Build.Collider(sqr, "SQR", 2 * GameLoad._Space2, GameLoad._Space);
            Build.Set(sqr.AddComponent<SqrTrigCtr>(), "_clB", new Color(0.6f, 0.6f, 0.6f));
            Build.Image("Block", sqr).gameObject.SetActive(false);
            Build.Image("Shine", sqr);
            Build.Set(g, "prSqr", Build.Prefab(sqr));
            Build.Set(g, "Uid1", uid);
            Build.Set(g, "arBlockHold", slots);
            Build.Set(g, "imRotaBlock", marks);
            Build.Set(g, "effCombo", Build.Effect<effComboCtr>("effCombo").gameObject);
            Build.Set(g, "effBomb", Build.Effect<effBombCtr>("effBomb").gameObject);
            Build.Set(g, "effDelBlock", Build.Effect<effDelBlockCtr>("effDelBlock").gameObject);
        }
    }
}
