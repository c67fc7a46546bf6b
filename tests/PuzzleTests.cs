/*
 * Opens puzzle mode with Play.Mode(1) after seeding PlayerPrefs, picks level tiles and drags tray
 * pieces onto the board with simulated input. Placement is judged by BlockLayout.Lay, the target
 * cells' CO flags and the top bar fill. Win, hint, pause, star and next-level flow are judged
 * through PopupCtr2 and PlayerPrefs. Editor tests open level 1 in the editor and compare the grid
 * text with GameLoad.arLevelGame[0] in memory and with levelPuzzle.json in the data copy made by
 * Play.Start.
 */
using System;
// Puzzle mode (scene 3): the level picker, playing a level, win, hint, pause, and the level editor.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;

namespace Tests
{
    public class PuzzleTests : IDisposable
    {
        /// <summary>
        /// Runs after each test and deletes that test's copy of the level file.
        /// </summary>
        public void Dispose() => Play.End();

        const string Tiles = "Popup/SelectLv/Tiles/", Box = "UIb1/Editor/LvBox/";

        /// <summary>
        /// Play.Start wipes PlayerPrefs and seeds Random with 1, so the star status, hint count and
        /// seed 3 must be set after it and before the scene opens. With tile = -1 the picker is
        /// left open.
        /// </summary>
        static void Open(int tile = -1, string easy = null, int hints = 3)
        {
            Play.Start();
            if (easy != null) PlayerPrefs.SetString(GameLoad._STATUSEASY, easy);
            PlayerPrefs.SetInt(GameLoad._HINT_PUZZLE, hints);
            Random.InitState(3);
            Play.Mode(1);
            if (tile >= 0) Assert.True(Driver.Click(Tiles + tile));
        }

        /// <summary>
        /// Collects only direct children that carry T, in child order; inactive children are
        /// included.
        /// </summary>
        static List<T> Kids<T>(string path) where T : Component
        {
            Transform t = Driver.Find(path).transform;
            List<T> l = new List<T>();
            for (int i = 0; i < t.childCount; i++) if (t.GetChild(i).GetComponent<T>() != null) l.Add(t.GetChild(i).GetComponent<T>());
            return l;
        }

        /// <summary>
        /// Ordered by id, so ps[0] is the piece with the lowest id.
        /// </summary>
        static List<BlockLayout> Pieces() => Kids<BlockLayout>("UIb1/Bottom/Tray").OrderBy(b => b.id).ToList();
        /// <summary>
        /// The board cells whose COL equals a piece id form the outline that piece belongs on.
        /// </summary>
        static List<SqrCtr> Cells(int id) => Kids<SqrCtr>("UIb1/BoxSqr").Where(c => c.COL == id).ToList();
        static bool On(string path) => Driver.Find(path).activeSelf;
        static string Tx(string path) => Play.Get<Text>(path).text;

        // A point of the piece that a press picks it up by.
        static Vector3 Grab(BlockLayout b) => b.myChild.Select(c => c.transform.position).First(p => FScript._checkLayer(p, "BlMove").GetComponentInParent<BlockLayout>() == b);

        // Drags the piece so that it sits over its own cells, or with its centre at `to`.
        static void Place(BlockLayout b, Vector3? to = null)
        {
            List<Vector3> c = Cells(b.id).Select(s => s.transform.position).ToList();
            // The default target is the centre of the cells' bounding box. Cells spanning x -1..1
            // and y 2..3 give (0, 2.5).
            Vector3 t = to ?? new Vector3((c.Min(p => p.x) + c.Max(p => p.x)) / 2, (c.Min(p => p.y) + c.Max(p => p.y)) / 2, 0);
            Vector3 g = Grab(b);
            // The drag ends 1.2 units below the target point.
            Driver.Drag(g.x, g.y, t.x, t.y - 1.2f);
            Driver.Wait(0.4f);
        }

        [Fact]
        public void PickerShowsPagesStarsLocksAndSwitchesDifficulty()
        {
            // Seventeen status entries put the picker on the page that holds level 17. Its tile 0
            // reads "17", and the next tile is locked, so clicking it leaves the picker open.
            Open(-1, string.Join(",", Enumerable.Repeat("2", 16)) + ",0");
            Assert.True(On("Popup/SelectLv"));
            Assert.Equal("17", Tx(Tiles + "0/Cur"));
            Assert.False(On(Tiles + "1/Cur"));
            Assert.True(On(Tiles + "1/Lock"));
            Assert.False(On(Tiles + "2"));
            Assert.True(Driver.Click(Tiles + "1"));
            Assert.True(On("Popup/SelectLv"));
            Assert.True(Driver.Click("Popup/SelectLv/Prev"));
            Assert.Equal("01", Tx(Tiles + "0/Stars"));
            // The status "2" lights Stars/1 (the second star) but not Stars/2.
            Assert.Equal(Color.yellow, Play.Get<Image>(Tiles + "15/Stars/1").color);
            Assert.NotEqual(Color.yellow, Play.Get<Image>(Tiles + "15/Stars/2").color);
            Assert.Equal("dot1", Play.Get<Image>("Popup/SelectLv/Dots/0").sprite.name);
            Assert.Equal("dot0", Play.Get<Image>("Popup/SelectLv/Dots/1").sprite.name);
            // Switching to Medium stores class 1, points lvGame at arLevelGame[1] and resets the
            // tiles to that list, starting again at "01".
            Assert.True(Driver.Click("Popup/SelectLv/Medium"));
            Assert.Equal(1, PlayerPrefs.GetInt(GameLoad._MENUCLASS));
            Assert.Same(GameLoad.arLevelGame[1], GamePuzzle.lvGame);
            Assert.Equal(1, Play.Get<SelectLevelCtr>("Popup/SelectLv").lvBt);
            Assert.Equal("01", Tx(Tiles + "0/Cur"));
            Assert.Equal(GameLoad.arLevelGame[1].arLevel.Length, Kids<imLevelCtr>("Popup/SelectLv/Tiles").Count(t => t.gameObject.activeSelf));
            Play.NoErrors();
        }

        [Fact]
        public void PlayingLaysPiecesOnTheOutlineAndPicksThemUpAgain()
        {
            Open(0);
            Assert.False(On("Popup/SelectLv"));
            Assert.Equal(1, GamePuzzle._level);
            int[] v = GameLoad.arLevelGame[0].arLevel[0].Split(',').Select(int.Parse).ToArray();
            // Only level cells with a value above 0 get an enabled collider.
            Assert.Equal(v.Count(x => x > 0), Kids<BoxCollider2D>("UIb1/BoxSqr").Count(c => c.enabled));
            List<BlockLayout> ps = Pieces();
            Assert.Equal(v.Where(x => x < 13).Max(), ps.Count);
            // Pieces wait in the tray at scale 0.4.
            Assert.All(ps, b => Assert.Equal(0.4f, b.transform.localScale.x));
            Place(ps[0]);
            Assert.True(ps[0].Lay);
            Assert.All(Cells(ps[0].id), c => Assert.True(c.CO));
            // One placed piece out of n fills the bar to 1 - 1/(2n + 3); with n = 4 that is 1 -
            // 1/11 ≈ 0.9091.
            Assert.Equal(1 - 1f / (ps.Count * 2 + 3), Play.Get<Image>("Popup/Top/Bar").fillAmount, 4);
            // Dropping it centred at (-2.7, 4.5) lifts it off the outline, back to tray scale, and
            // frees its cells.
            Place(ps[0], new Vector3(-2.7f, 4.5f, 0));
            Assert.False(ps[0].Lay);
            Assert.Equal(0.4f, ps[0].transform.localScale.x);
            Assert.All(Cells(ps[0].id), c => Assert.False(c.CO));
            Play.NoErrors();
        }

        [Fact]
        public void AfterAHardTabSwitchADropFillsByHardsStep()
        {
            Open();
            Assert.True(Driver.Click("Popup/SelectLv/Hard"));
            Assert.True(Driver.Click(Tiles + "0"));
            List<BlockLayout> ps = Pieces();
            Place(ps[0]);
            // After the Hard tab, the step is 1/(2n + 7); with n = 4 one drop leaves 1 - 1/15 ≈
            // 0.9333.
            Assert.Equal(1 - 1f / (ps.Count * 2 + 7), Play.Get<Image>("Popup/Top/Bar").fillAmount, 4);
            Play.NoErrors();
        }

        [Fact]
        public void WinNeedsEveryPieceThenSavesStarsAndOffersNextReplayHome()
        {
            Open(0);
            List<BlockLayout> ps = Pieces();
            // Every piece but the last is placed; the 2-second wait shows the win does not fire
            // early.
            foreach (BlockLayout b in ps.Take(ps.Count - 1)) Place(b);
            Driver.Wait(2);
            Assert.False(On("Popup/Win"));
            Assert.True(GameLoad.onPlay);
            Place(ps.Last());
            // The win effect shows first and gives way to the Win popup after about 1.5 s.
            Assert.True(On("EffWin"));
            Driver.Wait(1.5f);
            Assert.False(On("EffWin"));
            Assert.True(On("Popup/Win"));
            Assert.True(On("Popup/Win/Stars/2") && On("Popup/Win/New"));
            // Play.Start reset the status, so "3,0" comes from this win alone.
            Assert.Equal("3,0", PlayerPrefs.GetString(GameLoad._STATUSEASY));
            Assert.True(Driver.Click("Popup/Win/Replay"));
            Assert.Equal(1, GamePuzzle._level);
            // Replay keeps level 1 and returns every piece to the tray.
            Assert.Equal(ps.Count, Pieces().Count(b => !b.Lay));
            // Replay closed the popup, so it is reopened before testing Next.
            PopupCtr2.instan.SetPanel("Win", true);
            Assert.True(Driver.Click("Popup/Win/Next"));
            Assert.Equal(2, GamePuzzle._level);
            PopupCtr2.instan.SetPanel("Win", true);
            Assert.True(Driver.Click("Popup/Win/Home"));
            Assert.Equal("Menu", Play.SceneName);
            Play.Mode(1);
            // After the win, reopening the picker shows level 2 unlocked on tile 1.
            Assert.Equal("02", Tx(Tiles + "1/Cur"));
            Play.NoErrors();
        }

        [Fact]
        public void HintShowsAPieceAndSpendsACredit()
        {
            Open(0);
            Assert.True(Driver.Click("UIb1/Bottom/Hint"));
            Driver.Wait(0.1f);
            // The first hint marks the cells of piece 1 only.
            Assert.All(Cells(1), c => Assert.True(c.hbg));
            Assert.All(Cells(2), c => Assert.False(c.hbg));
            Assert.Equal(2, PlayerPrefs.GetInt(GameLoad._HINT_PUZZLE));
            Assert.Equal("2", Tx("UIb1/Bottom/Hint/Count/Tx"));
            Play.NoErrors();
        }

        [Fact]
        public void PauseSendsAHeldPieceBackToTheTray()
        {
            Open(0);
            BlockLayout b = Pieces()[0];
            Vector3 home = b.transform.position, g = Grab(b);
            // Pressing on the piece and moving the pointer over two frames lifts it to full scale.
            Input.mousePosition = g;
            Input.SetMouseButton(0, true);
            Driver.Frame();
            Input.mousePosition = new Vector3(0, 0, 0);
            Driver.Frame();
            Assert.Equal(1f, b.transform.localScale.x);
            // Pausing puts the held piece back at its tray position and scale at once, and the
            // later release does not lay it.
            PlayerLoop.Pause(true);
            Assert.Equal(home, b.transform.position);
            Assert.Equal(0.4f, b.transform.localScale.x);
            Input.SetMouseButton(0, false);
            Driver.Wait(0.4f);
            Assert.False(b.Lay);
            Assert.Equal(home, b.transform.position);
            Play.NoErrors();
        }

        [Fact]
        public void CheckLayRefusesTakenCells()
        {
            Open(0);
            List<BlockLayout> ps = Pieces();
            Place(ps[0]);
            BlockLayout b = ps[1];
            // Child offsets from the piece centre, scaled up by 1/0.4 from tray size to full size.
            Vector3[] off = b.myChild.Select(c => (c.transform.position - b.transform.position) * (1 / 0.4f)).ToArray();
            // Finds a drop point where every child of the piece lands on a board square ("SQR")
            // while one child covers a cell already taken by ps[0].
            Vector3 at = Kids<SqrCtr>("UIb1/BoxSqr").Where(c => c.CO).Select(c => c.transform.position - off[0])
                .First(p => off.All(o => FScript._checkLayer(p + o, "SQR") != null));
            Place(b, at);
            Assert.False(b.Lay);
            Assert.Equal(0.4f, b.transform.localScale.x);
            Assert.True(ps[0].Lay);
            Place(b);
            Assert.True(b.Lay);
        }

        [Fact]
        public void SaveStatusKeepsTheHigherStars()
        {
            Open(0, "3,0");
            List<BlockLayout> ps = Pieces();
            // Dropping the first piece four times spends extra drops, so the finished level earns
            // 2 stars, and the stored 3 stars are kept.
            for (int i = 0; i < 4; i++) Place(ps[0]);
            foreach (BlockLayout b in ps.Skip(1)) Place(b);
            Driver.Wait(1.5f);
            Assert.Equal(2, PopupCtr2.instan.uiSta);
            Assert.False(PopupCtr2.instan.isConfirmYes);
            Assert.Equal("3,0", PlayerPrefs.GetString(GameLoad._STATUSEASY));
        }

        [Fact]
        public void TopBarStarThresholds()
        {
            Open();
            PopupCtr2 p = PopupCtr2.instan;
            // Pairs each fill value with its expected stars: above 0.5 gives 3, 0.26 to 0.5 gives
            // 2, and 0.25 or less gives 1, so 0.5 and 0.25 fall to the lower count.
            float[] v = { 1, 0.51f, 0.5f, 0.26f, 0.25f, 0 };
            int[] stars = { 3, 3, 2, 2, 1, 1 };
            for (int i = 0; i < v.Length; i++)
            {
                p.getUiTopPuz("", v[i]);
                Assert.Equal(stars[i], p.uiSta);
                Assert.Equal(v[i], Play.Get<Image>("Popup/Top/Bar").fillAmount);
            }
            // An empty title leaves the last title in place.
            p.getUiTopPuz("X", 1);
            p.getUiTopPuz("", 1);
            Assert.Equal("X", Tx("Popup/Top/Title"));
        }

        [Fact]
        public void HintSkipsLaidPiecesCostsOneEachAndOpensTheShopAtZero()
        {
            Open(0, null, 2);
            Place(Pieces()[0]);
            // With piece 1 already laid, the two credits mark pieces 2 and 3. The third click
            // finds no credit and opens the shop.
            for (int i = 0; i < 3; i++)
            {
                Driver.Click("UIb1/Bottom/Hint");
                Driver.Wait(0.1f);
            }
            Assert.All(Cells(1).Concat(Cells(4)), c => Assert.False(c.hbg));
            Assert.All(Cells(2).Concat(Cells(3)), c => Assert.True(c.hbg));
            Assert.Equal(0, PlayerPrefs.GetInt(GameLoad._HINT_PUZZLE));
            Assert.True(On("Popup/Shop"));
            Assert.True(On("UIb1/Bottom/Hint/Count/Add"));
        }

        [Fact]
        public void NextReachesTheLastLevelThenGoesHome()
        {
            Open(0);
            int n = GamePuzzle.lvGame.arLevel.Length;
            // _level is 1-based here (tile 0 gave 1), so n - 1 is the second-to-last level.
            GamePuzzle._level = n - 1;
            PopupCtr2.instan.nextWinBt(true);
            Driver.Frame();
            Assert.Equal(n, GamePuzzle._level);
            Assert.Equal("GamePuzzle", Play.SceneName);
            // At the last level, Next goes back to the menu.
            PopupCtr2.instan.nextWinBt(true);
            Driver.Frame();
            Assert.Equal("Menu", Play.SceneName);
        }

        // Level editor.

        static void Edit()
        {
            // The editor is entered from a running level 1.
            Open(0);
            Assert.True(Driver.Click(Box + "Edit"));
            Driver.Wait(0.2f);
        }

        /// <summary>
        /// Reads each cell's label and writes a blank as "0", giving the same comma list as a level
        /// string.
        /// </summary>
        static string Grid() => string.Join(",", Kids<Image>("UIb1/BoxSqr").Select(c => c.transform.GetChild(0).GetComponent<Text>().text).Select(t => t == "" ? "0" : t));
        static Vector3 Pos(int i) => Driver.Find("UIb1/BoxSqr/" + i).transform.position;
        static string[] Easy => GameLoad.arLevelGame[0].arLevel;
        static string File0 => Path.Combine(Application.dataPath, "levelPuzzle.json");
        /// <summary>
        /// Entry 0 of the saved file is the easy list.
        /// </summary>
        static string[] FileEasy() => JsonMapper.ToObject<LEVELGAME[]>(File.ReadAllText(File0))[0].arLevel;

        [Fact]
        public void EditorReplacesPlayWithThumbnailsAndLevelOne()
        {
            Edit();
            // In edit mode the tray is empty, and the scroll holds one thumbnail per easy level.
            Assert.True(GamePuzzle.ssww);
            Assert.Empty(Pieces());
            Assert.Equal(Easy.Length, Driver.Find("UIb1/ScrollBlock/Rect").transform.childCount);
            Assert.Equal(100, Driver.Find("UIb1/BoxSqr").transform.childCount);
            Assert.Equal(Easy[0], Grid());
            Assert.Equal("1", Play.Get<InputField>(Box + "Input").text);
            Assert.Equal("Easy", Tx("UIb1/Editor/Mode"));
            Play.NoErrors();
        }

        [Fact]
        public void EditorPaintsClearsAndResets()
        {
            Edit();
            // Picking C3 sets the paint to 3, and a tap on cell 0 paints it.
            Assert.True(Driver.Click("UIb1/Editor/C3"));
            Assert.Equal("3", Tx("UIb1/Editor/Mn"));
            Driver.Tap(Pos(0).x, Pos(0).y);
            Assert.Equal("3", Tx("UIb1/BoxSqr/0/0"));
            Assert.Equal("color2", Play.Get<Image>("UIb1/BoxSqr/0").sprite.name);
            int k = Easy[0].Split(',').ToList().FindIndex(s => s != "0");
            // A tap with button 1 clears the first non-zero cell of level 1.
            Driver.Tap(Pos(k).x, Pos(k).y, 1);
            Assert.Equal("", Tx("UIb1/BoxSqr/" + k + "/0"));
            Assert.Equal("nenSqr", Play.Get<Image>("UIb1/BoxSqr/" + k).sprite.name);
            Assert.True(Driver.Click(Box + "Reset"));
            // After Reset every cell reads 0 or 1, and cell 0 reads 1.
            Assert.All(Grid().Split(','), s => Assert.Contains(s, new[] { "0", "1" }));
            Assert.Equal("1", Tx("UIb1/BoxSqr/0/0"));
            Play.NoErrors();
        }

        [Fact]
        public void EditorLoadsTheTypedLevelOnlyInRange()
        {
            Edit();
            // The typed number is 1-based: "3" loads Easy[2].
            Play.Get<InputField>(Box + "Input").text = "3";
            Assert.True(Driver.Click(Box + "Load"));
            Assert.Equal(Easy[2], Grid());
            // A number past the last level is ignored and the grid keeps level 3.
            Play.Get<InputField>(Box + "Input").text = "" + (Easy.Length + 1);
            Assert.True(Driver.Click(Box + "Load"));
            Assert.Equal(Easy[2], Grid());
            Play.NoErrors();
        }

        [Fact]
        public void EditorSavesTheGridIntoTheShownLevelAndTheFile()
        {
            Edit();
            Driver.Tap(Pos(0).x, Pos(0).y);
            // Save writes the grid over the shown level both in memory and in the file copy.
            Assert.True(Driver.Click(Box + "Save"));
            Assert.StartsWith("1,", Grid());
            Assert.Equal(Grid(), Easy[0]);
            Assert.Equal(Grid(), FileEasy()[0]);
            Play.NoErrors();
        }

        [Fact]
        public void EditorAppendsTheSavedGridAsANewLevel()
        {
            Edit();
            int n = Easy.Length;
            Driver.Tap(Pos(0).x, Pos(0).y);
            Assert.True(Driver.Click(Box + "Save"));
            // New appends the grid as level n + 1, and the file list matches memory afterwards.
            Assert.True(Driver.Click(Box + "New"));
            Assert.Equal(n + 1, Easy.Length);
            Assert.Equal(Grid(), Easy[n]);
            Assert.Equal(Easy, FileEasy());
            Play.NoErrors();
        }
    }
}
