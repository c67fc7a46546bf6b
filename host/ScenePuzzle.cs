// Scene 3, GamePuzzle: the level file reader, the board (UIb1 at canvas scale 0.01: 1 the cell
// backgrounds, 2 the cells, 3 Home, 4 the hint button and the piece tray, 5 the level editor, 6 the
// editor's thumbnail strip), the level picker panel "SelectLv", the Win and Shop panels, the win
// effect, the UI and sounds.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void BuildPuzzle()
        {
            Build.Audio();
            Build.Obj("LoadData").AddComponent<loadDataLevel>();
            Build.Popup(new[] { "Shop", "Win" }, PickerPanel());
            Sprite[] colors = Build.Sprites("color", 13);

            GameObject ui = Build.Obj("UIb1");
            ui.AddComponent<CanvasScaler>();
            ui.transform.localScale = new Vector3(0.01f, 0.01f, 1);
            Build.Image("Bg", ui);
            Build.Obj("BoxNen", ui);
            Build.Obj("BoxSqr", ui);
            Build.Button("Home", ui, -250, -450, () => PopupCtr2.instan.backHomeBt());
            GameObject bottom = Build.Obj("Bottom", ui, 0, -320);
            GameObject count = Build.Obj("Count", Build.Button("Hint", bottom, 250, -100).gameObject);
            Build.Text("Tx", count);
            Build.Image("Add", count).gameObject.SetActive(false);
            Build.Obj("Tray", bottom);

            GameObject ed = Build.Obj("Editor", ui, 0, -420);
            for (int i = 0; i < 13; i++)
            {
                int id = i + 1;
                Build.Button("C" + id, ed, -300 + i * 50, 0, () => GamePuzzle.instance.setMN(id)).GetComponent<Image>().sprite = colors[i];
            }
            GameObject box = Build.Obj("LvBox", ed, 0, -50);
            Build.Obj("Input", box, -150).AddComponent<InputField>();
            Build.Button("Load", box, -75, 0, () => GamePuzzle.instance.loadLV());
            Build.Button("Save", box, 0, 0, () => GamePuzzle.instance.getDataJson());
            Build.Button("New", box, 75, 0, () => GamePuzzle.instance.newLvJson());
            Build.Button("Edit", box, 150, 0, () => GamePuzzle.instance.chuyenCDbt());
            Build.Button("Reset", box, 225, 0, () => GamePuzzle.instance.xetText());
            Build.Text("Mode", ed, 300, -50);
            Text mn = Build.Text("Mn", ed, 350, -50);

            GameObject strip = Build.Obj("ScrollBlock", ui, 0, -320);
            ScrollBlock sb = strip.AddComponent<ScrollBlock>();
            Build.Set(sb, "rect", Build.Obj("Rect", strip));
            Build.Set(sb, "prImBlock", Build.Prefab(Build.Image("Block", null).gameObject));
            Build.Set(sb, "prLvUI", Build.Prefab(Build.Text("Lv", null).gameObject));

            GamePuzzle g = Build.Obj("GamePuzzle").AddComponent<GamePuzzle>();
            g.arImColor = colors;
            Build.Set(g, "UIb1", ui);
            Build.Set(g, "effWinPuz", Build.Effect<effWinPuzzleCtr>("EffWin").gameObject);
            Build.Set(g, "oNenSqr", new Sprite("nenSqr"));
            Build.Set(g, "mnText", mn);
            Build.Set(g, "prImNen", Build.Prefab(Build.Image("Nen", null).gameObject));

            Image sq = Build.Image("Sqr", null);
            SqrCtr sc = sq.gameObject.AddComponent<SqrCtr>();
            Build.Collider(sq.gameObject, "SQR", 60, 60);
            Build.Set(sc, "amin", sq.gameObject.AddComponent<Animator>());
            Build.Obj("Im", sq.gameObject).AddComponent<SpriteRenderer>();
            GameObject hint = Build.Obj("Hint", sq.gameObject);
            hint.AddComponent<SpriteRenderer>();
            Build.Set(sc, "aminChild", hint.AddComponent<Animator>());
            Build.Set(sc, "_clB", new Color(1, 1, 1, 0.5f));
            Build.Set(g, "prSqr1", Build.Prefab(sq.gameObject));

            GameObject part = Build.Obj("Part");
            part.AddComponent<imD>();
            Build.Collider(part, "SPB", 60, 60);
            GameObject pim = Build.Obj("Im", part);
            pim.AddComponent<SpriteRenderer>();
            Build.Collider(pim, "BlMove", 60, 60);
            Build.Set(g, "prUI", Build.Prefab(part));

            Image mau = Build.Image("Mau", null);
            Build.Collider(mau.gameObject, "SQR", 60, 60);
            Build.Text("Id", mau.gameObject);
            Build.Set(g, "prImMau", Build.Prefab(mau.gameObject));
        }

        /// <summary>The level picker: 0 title, 1/0 the tab highlight, 2 the tile box, 3/4/5 the
        /// difficulty tabs, 6/7 page back/forward, 8 the page dots.</summary>
        static GameObject PickerPanel()
        {
            GameObject go = Build.Obj("SelectLv");
            go.AddComponent<Image>();
            SelectLevelCtr sl = go.AddComponent<SelectLevelCtr>();
            Build.Text("Title", go, 0, 3.5f, "SELECT LEVEL");
            Build.Image("bNen", Build.Obj("Tabs", go, 0, 2.8f));
            Build.Obj("Tiles", go, 0, 0.3f);
            string[] tabs = { "Easy", "Medium", "Hard" };
            for (int i = 0; i < 3; i++)
            {
                int index = i;
                Build.Button(tabs[i], go, -1.2f + i * 1.2f, 2.8f, () => PopupCtr2.instan.createOlv(index));
            }
            Build.Button("Prev", go, -1.5f, -1.8f, () => sl.nextPageBt(true));
            Build.Button("Next", go, 1.5f, -1.8f, () => sl.nextPageBt(false));
            Build.Obj("Dots", go, 0, -1.8f);

            Image tile = Build.Image("Tile", null);
            tile.gameObject.AddComponent<Button>();
            tile.gameObject.AddComponent<imLevelCtr>();
            GameObject stars = Build.Obj("Stars", tile.gameObject);
            stars.AddComponent<Text>();
            for (int i = 0; i < 3; i++) Build.Image("S" + i, stars, -0.2f + i * 0.2f, -0.2f);
            Build.Text("Cur", tile.gameObject);
            Build.Image("Lock", tile.gameObject);
            Build.Set(sl, "prImLeve", Build.Prefab(tile.gameObject));
            Build.Set(sl, "prImCham", Build.Prefab(Build.Image("Dot", null).gameObject));
            Build.Set(sl, "arOmau", Build.Sprites("tile", 3));
            Build.Set(sl, "arImCham", Build.Sprites("dot", 2));
            return go;
        }
    }
}
