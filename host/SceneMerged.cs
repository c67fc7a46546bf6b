// Scene 4, GameMerged: the canvas UiC1 with the 5x5 board, the piece holder and the delete booster,
// the cell and tile prefabs, the effects, the UI with the "Over" and "Shop" panels
// and a way home, and the sounds.
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void BuildMerged()
        {
            Build.Audio();
            PopupCtr2 p = Build.Popup(new[] { "Over", "Shop" });
            Build.Button("Home", p.gameObject, -2.5f, 5.2f, p.backHomeBt);
            // UiC1 counts in canvas units: 56 of them are half a cell (_Space / 2), the shift
            // setNewBlock gives a single tile to centre it in the holder.
            float u = GameLoad._Space / 2 / 56, cell = 112;
            GameObject ui = Build.Obj("UiC1");
            ui.AddComponent<CanvasScaler>();
            ui.transform.localScale = Vector3.one * u;
            Build.Image("Bg", ui);
            Build.Obj("Board", ui, 0, 1 / u);
            Build.Obj("Moves", ui);
            // The holder rests at the origin of Bottom: setNewBlock puts it back at local zero.
            GameObject bottom = Build.Obj("Bottom", ui, 0, -2.6f / u);
            GameObject badge = Build.Obj("Badge", Build.Button("Delete", bottom, -1.8f / u).gameObject, 40, 40);
            Build.Text("Count", badge);
            Build.Image("Plus", badge);
            Build.Image("Turn", bottom, 1.8f / u);
            Build.Image("HoldBg", bottom);
            GameObject hold = Build.Obj("Hold", bottom);
            Build.Collider(hold, "BoxHold", 2 * cell, 2 * cell);
            Build.Obj("Piece", hold);
            Build.Text("NoSpace", bottom, 0, 1 / u, "No space").gameObject.SetActive(false);

            GameObject sqr = Build.Image("Sqr", null).gameObject;
            SqrCtr sc = sqr.AddComponent<SqrCtr>();
            Build.Set(sc, "amin", sqr.AddComponent<Animator>());
            GameObject tile = Build.Image("Tile", sqr).gameObject;
            Build.Set(sc, "aminChild", tile.AddComponent<Animator>());
            Build.Set(sc, "_clB", new Color(0.6f, 0.6f, 0.6f));
            tile.SetActive(false);
            Build.Collider(sqr, "SQR", cell, cell);
            GameObject img = Build.Image("UiImg", null).gameObject;
            Build.Text("Num", img);
            Build.Collider(img, "SPB", cell, cell);

            GameObject newBl = Build.Obj("EffNewBl");
            newBl.AddComponent<SkeletonAnimation>();
            newBl.SetActive(false);
            GameMerged gm = Build.Obj("GameMerged").AddComponent<GameMerged>();
            Build.Set(gm, "UiC1", ui);
            Build.Set(gm, "prSqr", Build.Prefab(sqr));
            Build.Set(gm, "uiImg", Build.Prefab(img));
            Build.Set(gm, "effStar", Build.Effect<effStarCtr>("EffStar").gameObject);
            Build.Set(gm, "effNhapO", Build.Effect<effNhapOCtr>("EffNhapO").gameObject);
            Build.Set(gm, "effCombo", Build.Effect<effComboCtr>("EffCombo").gameObject);
            Build.Set(gm, "effNewBl", newBl);
            gm.arSpB = new Sprite[7];
            for (int i = 0; i < 7; i++) gm.arSpB[i] = new Sprite("n" + (i + 1));
        }
    }
}
