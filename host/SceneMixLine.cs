// Scene 6, GameMixLine: UiE1 (1 the board, 2 the projectile and smoke pools, 3 the bomb and kill
// boosters), the cell, projectile and smoke prefabs, the monster, the effects, the UI with a
// way home, and the sounds.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void BuildMixLine()
        {
            Build.Audio();
            PopupCtr2 p = Build.Popup(new[] { "Shop", "Confirm" });
            Build.Button("Home", p.gameObject, -2.5f, 5.2f, p.backHomeBt);
            GameObject ui = Build.Obj("UiE1");
            ui.AddComponent<CanvasScaler>();
            Build.Obj("Bg", ui);
            Build.Obj("Board", ui);
            GameObject pools = Build.Obj("Pools", ui);
            Build.Obj("Dan", pools);
            Build.Obj("Smoke", pools);
            GameObject boost = Build.Obj("Boost", ui, 0, -4);
            Text[] tx = new Text[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject bt = Build.Button(i == 0 ? "Bomb" : "Kill", boost, i * 2 - 1, 0).gameObject;
                GameObject icon = Build.Obj("Icon", bt);
                tx[i] = Build.Text("Count", icon);
                Build.Obj("Plus", icon);
            }
            Build.Obj("Lock", boost.transform.GetChild(1).gameObject);

            GameObject sqr = Build.Button("Sqr", null).gameObject;
            GameObject piece = Build.Image("Piece", sqr).gameObject;
            piece.AddComponent<Animator>();
            Build.Text("Time", piece).gameObject.SetActive(false);
            piece.SetActive(false);
            sqr.AddComponent<SqrLineCtr>();

            GameMixLine g = Build.Obj("GameMixLine").AddComponent<GameMixLine>();
            g.obMter = Build.Effect<monsterCtr>("Monster").gameObject;
            g.spBgSqr = Build.Sprites("bg", 3);
            g.imSqr = new Sprite[10];
            for (int i = 0; i < 10; i++) g.imSqr[i] = new Sprite("id" + (i + 1));
            Build.Set(g, "UiE1", ui);
            Build.Set(g, "prSqrl", Build.Prefab(sqr));
            Build.Set(g, "prUiDan", Build.Prefab(Build.Image("Dan", null).gameObject));
            Build.Set(g, "prSmoke", Build.Prefab(Build.Effect<smokeCtr>("Smoke").gameObject));
            Build.Set(g, "effBomStar", Build.Effect<effStarCtr>("Star").gameObject);
            Build.Set(g, "effBomG", Build.Effect<effBombCtr>("BombBooster").gameObject);
            Build.Set(g, "BomMixLine", Build.Effect<bomMixLineCtr>("BombBlast").gameObject);
            Build.Set(g, "effCombo", Build.Effect<effComboCtr>("Combo").gameObject);
            Build.Set(g, "effNhapLine", Build.Effect<effNhapOCtr>("Merge").gameObject);
            Build.Set(g, "bomTx", tx[0]);
            Build.Set(g, "killMterTx", tx[1]);
        }
    }
}
