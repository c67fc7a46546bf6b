// Scene 7, GameMatch3: the board canvas UiG1 (cells, tiles, effects), its prefabs and sprite sets,
// a Reset button wired to resetGame, the UI with a way home, and the sounds.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void BuildMatch3()
        {
            Build.Audio();
            PopupCtr2 p = Build.Popup(new[] { "Shop" });
            GameMatch3 g = Build.Obj("GameMatch3").AddComponent<GameMatch3>();
            GameObject ui = Build.Obj("UiG1");
            ui.AddComponent<CanvasScaler>();
            Build.Obj("BoxSqr", ui);
            Build.Obj("BoxUiSqr", ui);
            Build.Obj("BoxEff", ui);
            Build.Set(g, "UiG1", ui);

            GameObject cell = Build.Image("Sqr", null).gameObject;
            cell.AddComponent<SqrMatch3>();
            Build.Collider(cell, "SQR", 0.8f, 0.8f);
            Build.Set(g, "prPoinSqr", Build.Prefab(cell));

            GameObject tile = Build.Image("Tile", null).gameObject;
            tile.AddComponent<imMatch3>();
            Build.Collider(tile, "UiSqr", 0.8f, 0.8f);
            Build.Obj("Shine", tile);
            Build.Text("Pos", tile);
            Build.Set(g, "prSqrUi", Build.Prefab(tile));
            Build.Set(g, "prUiBulet", Build.Prefab(Build.Image("Bullet", null).gameObject));

            g.spBgSqr = Build.Sprites("bg", 2);
            g.mau1 = Build.Sprites("mau1_", 6);
            g.mau2 = Build.Sprites("mau2_", 6);
            g.mau3 = Build.Sprites("mau3_", 6);
            g.mau4 = Build.Sprites("mau4_", 6);
            g.mau5 = Build.Sprites("mau5_", 6);
            g.mau6 = Build.Sprites("mau6_", 6);
            g.mau7 = Build.Sprites("mau7_", 6);
            Build.Button("Reset", p.gameObject, 2.5f, -4.5f, () => GameMatch3.instance.resetGame());
            Build.Button("Home", p.gameObject, -2.5f, 5.2f, p.backHomeBt);
        }
    }
}
