/*
 * Drives the line-merge mode (opened with Play.Mode(4)) through board clicks and timed waits, then
 * checks cell ids, the score text, PlayerPrefs and private GameMixLine counters. Most tests write
 * a saved board and config into PlayerPrefs through Board before opening the mode, so each test
 * starts from a known layout instead of a random deal. Cells are reached by the object name x * 10
 * + y under "UiE1/Board". Private fields and the private crYD method are reached by reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;

namespace Tests
{
    public class MixLineTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so the temporary
        /// data copy is removed even when an assertion fails.
        /// </summary>
        public void Dispose() => Play.End();

        /// <summary>
        /// Cell names are x * 10 + y, so (4, 0) is "UiE1/Board/40" and (0, 5) is "UiE1/Board/5".
        /// The lookup runs on every call, so it always finds the objects of the scene that is
        /// loaded now.
        /// </summary>
        static SqrLineCtr C(int x, int y) => Play.Get<SqrLineCtr>("UiE1/Board/" + (x * 10 + y));

        /// <summary>
        /// Index i maps back to x = i / 10 and y = i % 10, so All[i] is the cell named i on the
        /// 10x10 board. It is rebuilt on each access, so it stays valid after Board reloads the
        /// mode.
        /// </summary>
        static SqrLineCtr[] All => Enumerable.Range(0, 100).Select(i => C(i / 10, i % 10)).ToArray();

        /// <summary>
        /// The first click selects the piece and the second sends it to the target. The default
        /// wait of 2.5 s covers the move and what follows it; tests pass 3 s for a blast and 0.5 s
        /// when the move is refused.
        /// </summary>
        static void Move(int x1, int y1, int x2, int y2, float wait = 2.5f)
        {
            Driver.Click("UiE1/Board/" + (x1 * 10 + y1));
            Driver.Click("UiE1/Board/" + (x2 * 10 + y2));
            Driver.Wait(wait);
        }

        static FieldInfo Fi(string name) => typeof(GameMixLine).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// The value is unboxed to int, so this only works for int fields of the current
        /// GameMixLine.instance.
        /// </summary>
        static int I(string name) => (int)Fi(name).GetValue(GameMixLine.instance);

        static string Text(string path) => Play.Get<Text>(path).text;

        /// <summary>
        /// activeSelf is the panel's own flag and does not depend on whether its parents are
        /// active.
        /// </summary>
        static bool Open(string panel) => Driver.Find("Popup/" + panel).activeSelf;

        /// <summary>Opens the mode on a saved board (cell: "id,exist,tiMe" at x, y) and config
        /// "minId,maxId,pending,actNewS", as saveGM writes them.</summary>
        static void Board(string cfg, Func<int, int, string> cell)
        {
            // Play.Start clears PlayerPrefs, so the three keys written next are the only saved
            // mode state. They must be in place before Play.Mode(4) so the mode finds them when it
            // sets up.
            Play.Start();
            // Joins the 100 cells in index order with '-', for example "3,1,0-0,0,0-…".
            PlayerPrefs.SetString(GameLoad._ARSQR_MIXLINE, string.Join("-", Enumerable.Range(0, 100).Select(i => cell(i / 10, i % 10))));
            PlayerPrefs.SetString(GameLoad._CONFIG_MIXLINE, cfg);
            PlayerPrefs.SetInt(GameLoad._FIRST_MIXLINE, 1);
            Play.Mode(4);
        }

        /// <summary>Cells given as x, y, id, exist, tiMe; the rest empty.</summary>
        static void Board(string cfg, params int[] c) => Board(cfg, (x, y) =>
        {
            // Steps through the arguments in groups of five. For the group 0, 0, 3, 1, 0, cell (0,
            // 0) gets "3,1,0". If a cell is listed twice, the first group wins.
            for (int k = 0; k < c.Length; k += 5)
            {
                if (c[k] == x && c[k + 1] == y) return c[k + 2] + "," + c[k + 3] + "," + c[k + 4];
            }
            return "0,0,0";
        });

        [Fact]
        public void PlayMovesPiecesDealsBatchesAndMergesLines()
        {
            // A fixed seed makes the fresh deal repeatable. A new game shows 3 placed pieces and 2
            // pending ones (id set, not Exist).
            Random.InitState(3);
            Play.Start();
            Play.Mode(4);
            Assert.Equal(3, All.Count(s => s.Exist));
            Assert.Equal(2, All.Count(s => !s.Exist && s.id > 0));
            SqrLineCtr[] placed = All.Where(s => s.Exist).ToArray();
            // The target is an empty cell more than 3 steps (Manhattan distance) from the first
            // piece, so the move needs a real route.
            SqrLineCtr a = placed[0], target = All.First(s => s.id == 0 && Math.Abs(s.X - a.X) + Math.Abs(s.Y - a.Y) > 3);
            Driver.Click("UiE1/Board/" + (a.X * 10 + a.Y));
            Assert.Equal(a.gameObject, GameMixLine.instance.ob1);
            // Clicking a second piece moves the selection (ob1) to it instead of moving the first
            // piece.
            Driver.Click("UiE1/Board/" + (placed[1].X * 10 + placed[1].Y));
            Assert.Equal(placed[1].gameObject, GameMixLine.instance.ob1);
            Move(placed[1].X, placed[1].Y, target.X, target.Y);
            Assert.True(target.Exist && target.id == 1 && placed[1].id == 0);
            // After one move the two pending pieces become placed and a new pair is dealt: 3 + 2 =
            // 5 placed, with 2 pending again.
            Assert.Equal(5, All.Count(s => s.Exist));
            Assert.Equal(2, All.Count(s => !s.Exist && s.id > 0));
            Assert.True(GameLoad.onPlay);

            // Five 3s in a row merge into a 4 at the moved piece, 3 x 5 points; the pending piece stays.
            Board("1,4,1,0", 0, 0, 3, 1, 0, 1, 0, 3, 1, 0, 2, 0, 3, 1, 0, 3, 0, 3, 1, 0, 5, 5, 3, 1, 0, 8, 8, 2, 0, 0);
            // Moving the 3 at (5, 5) to (4, 0) completes the row x = 0..4 at y = 0.
            Move(5, 5, 4, 0);
            Assert.Equal(new[] { 0, 0, 0, 0, 4 }, Enumerable.Range(0, 5).Select(x => C(x, 0).id));
            Assert.Equal("15", Text("Popup/Top/Score"));
            Assert.True(C(8, 8).id == 2 && !C(8, 8).Exist);

            // Five 7s blast the 5x5 around the moved piece and fire at the rock left.
            Board("1,8,0,0", 0, 5, 7, 1, 0, 1, 5, 7, 1, 0, 2, 5, 7, 1, 0, 3, 5, 7, 1, 0, 4, 9, 7, 1, 0,
                6, 7, 2, 1, 0, 7, 8, 2, 1, 0, 9, 0, 9, 1, 0, 9, 2, 10, 1, 0);
            // The 5x5 around (4, 5) spans x 2..6 and y 3..7, so (6, 7) is inside it and (7, 8) is
            // outside. The rock at (9, 0) and the bomb at (9, 2) are cleared as well.
            Move(4, 9, 4, 5, 3f);
            Assert.True(C(4, 5).id == 0 && C(6, 7).id == 0 && C(9, 0).id == 0 && C(9, 2).id == 0);
            Assert.True(GameMixLine.instance.obBom == null && I("Bom") + I("Rock") == 0);
            Assert.Equal(2, C(7, 8).id);
            Assert.Equal("500", Text("Popup/Top/Score"));

            // Five 8s pay a coin.
            Board("1,8,0,0", 0, 5, 8, 1, 0, 1, 5, 8, 1, 0, 2, 5, 8, 1, 0, 3, 5, 8, 1, 0, 4, 9, 8, 1, 0);
            Move(4, 9, 4, 5);
            // PlayerPrefs were reset by Board, so this single coin comes from the five-8 merge
            // alone.
            Assert.Equal(1, PlayerPrefs.GetInt(GameLoad._COIN));
            // Every 8 is consumed and no new piece is on the board after this merging move.
            Assert.Equal(0, All.Count(s => s.id > 0));
            Play.NoErrors();
        }

        [Fact]
        public void BombCountsDownAndBlastsAndTheMonsterEatsThenDies()
        {
            Random.InitState(4);
            // Lays out a bomb (10) at (5, 5) with one turn left, the monster (11) at (5, 4), and a
            // 7 at (4, 4) beside the monster.
            Board("1,2,0,0", 0, 0, 1, 1, 0, 5, 5, 10, 1, 1, 4, 5, 2, 1, 0, 6, 5, 3, 1, 0,
                5, 4, 11, 1, 0, 4, 4, 7, 1, 0, 6, 4, 2, 1, 0, 5, 3, 8, 1, 0);
            monsterCtr m = GameMixLine.instance.obMter.GetComponent<monsterCtr>();
            // The bomb cell's label shows its tiMe, here 1.
            Assert.Equal("1", C(5, 5).transform.GetChild(0).GetChild(0).GetComponent<Text>().text);
            Assert.True(Play.Get<Button>("UiE1/Boost/Kill").enabled);

            // The monster eats the 7 next to it; the batch ends and the bomb reaches 0.
            Move(0, 0, 0, 2);
            Assert.True(C(4, 4).id == 11 && C(4, 4).Exist && C(5, 4).id == 0 && C(6, 4).id == 2 && C(5, 3).id == 8);
            Assert.Equal(C(4, 4).gameObject, m.ImMonster);
            Assert.Equal(C(4, 4).transform.position, m.transform.position);
            Assert.Equal(C(5, 5).gameObject, GameMixLine.instance.obBom);

            // The next move sets it off: the pieces around turn to rocks, the monster dies for 100.
            Move(0, 2, 0, 0);
            // The bomb at (5, 5) reaches its 3x3 (x 4..6, y 4..6): the three pieces there turn to
            // rocks, giving Rock = 3, and the monster at (4, 4) dies. (5, 3) lies outside and
            // keeps its 8.
            Assert.True(C(4, 5).id == 9 && C(6, 5).id == 9 && C(6, 4).id == 9 && C(5, 3).id == 8);
            Assert.True(C(5, 5).id == 0 && C(4, 4).id != 11);
            Assert.Equal(3, I("Rock"));
            Assert.Equal(0, I("Monster") + I("Bom"));
            Assert.Equal("100", Text("Popup/Top/Score"));
            Assert.False(m.gameObject.activeSelf);
            // With no monster left, the Kill booster is disabled again.
            Assert.False(Play.Get<Button>("UiE1/Boost/Kill").enabled);
            Play.NoErrors();
        }

        [Fact]
        public void BoostersClearTheCentreAndKillTheMonsterOrOpenTheShop()
        {
            Board("1,4,1,0", 0, 0, 1, 1, 0, 2, 2, 3, 1, 0, 4, 5, 10, 1, 0, 7, 7, 1, 0, 0, 8, 8, 2, 1, 0, 9, 0, 11, 1, 0);
            Driver.Click("UiE1/Boost/Bomb");
            Driver.Wait(1.5f);
            // The bomb booster clears pieces at (2, 2) and (7, 7), the bomb at (4, 5), and the
            // pending piece at (7, 7). The pieces at (0, 0) and (8, 8) and the monster at (9, 0)
            // lie outside the cleared area.
            Assert.True(C(2, 2).id == 0 && C(4, 5).id == 0 && C(7, 7).id == 0);
            Assert.True(GameMixLine.instance.obBom == null && I("Bom") == 0);
            Assert.True(C(0, 0).Exist && C(8, 8).Exist && C(9, 0).id == 11);
            Assert.Equal(2, PlayerPrefs.GetInt(GameLoad._BOMB_MIXLINE));
            Assert.Equal("2", Text("UiE1/Boost/Bomb/Icon/Count"));
            Assert.Equal(0, I("Creat1"));
            Assert.True(GameLoad.onPlay);

            // With no Kill credits, the button opens the shop and the monster stays.
            PlayerPrefs.SetInt(GameLoad._KILLMONSTER_MIXLINE, 0);
            Driver.Click("UiE1/Boost/Kill");
            Assert.True(Open("Shop") && C(9, 0).id == 11);
            Driver.Click("Popup/Shop/Close");
            PlayerPrefs.SetInt(GameLoad._KILLMONSTER_MIXLINE, 1);
            Driver.Click("UiE1/Boost/Kill");
            Driver.Wait(1.5f);
            Assert.True(C(9, 0).id == 0 && I("Monster") == 0);
            Assert.Equal(0, PlayerPrefs.GetInt(GameLoad._KILLMONSTER_MIXLINE));
            Assert.Equal("100", Text("Popup/Top/Score"));
            // Once the credit is spent and the monster is gone, a further Kill click must fail.
            Assert.False(Driver.Click("UiE1/Boost/Kill"));

            PlayerPrefs.SetInt(GameLoad._BOMB_MIXLINE, 0);
            Driver.Click("UiE1/Boost/Bomb");
            Assert.True(Open("Shop") && C(0, 0).Exist);
            Play.NoErrors();
        }

        [Fact]
        public void BoardAndScoreAreSavedAndResumeAndANewBestIsStored()
        {
            Random.InitState(6);
            // The row y = 0, x = 0..3, holds four 2s, and (4, 6) supplies the fifth. The bomb at
            // (6, 6) has tiMe 7, and (8, 8) and (9, 9) are pending.
            Board("1,4,2,0", 0, 0, 2, 1, 0, 1, 0, 2, 1, 0, 2, 0, 2, 1, 0, 3, 0, 2, 1, 0, 4, 6, 2, 1, 0,
                8, 8, 3, 0, 0, 9, 9, 1, 0, 0, 6, 6, 10, 1, 7);
            // Five 2s merge into a 3 at (4, 0) for 2 x 5 = 10 points, which also becomes the
            // stored best.
            Move(4, 6, 4, 0);
            Assert.Equal(10, PlayerPrefs.GetInt(GameLoad._BEST_MIXLINE));
            string[] before = All.Select(c => c.id + "," + c.Exist + "," + c.tiMe).ToArray();
            Assert.Equal(3, C(4, 0).id);

            // Going home and reopening without Play.Start keeps PlayerPrefs, so the mode resumes
            // from what it saved.
            PopupCtr2.instan.backHomeBt();
            Driver.Wait(0.5f);
            Play.Mode(4);
            Assert.Equal(before, All.Select(c => c.id + "," + c.Exist + "," + c.tiMe));
            Assert.True(Text("Popup/Top/Score") == "10" && Text("Popup/Top/Best") == "10");
            Assert.Equal("7", C(6, 6).transform.GetChild(0).GetChild(0).GetComponent<Text>().text);

            // The saved pending pieces come back as the batch: the next move activates them.
            Move(4, 0, 4, 1);
            Assert.True(C(8, 8).Exist && C(9, 9).Exist);
            // The bomb's counter drops from 7 to 6 after one move.
            Assert.Equal("6", C(6, 6).transform.GetChild(0).GetChild(0).GetComponent<Text>().text);
            Play.NoErrors();
        }

        /// <summary>A full board without lines: (x + 2y) % 4 + 1 everywhere but the cells left out.</summary>
        static Func<int, int, string> Full(params int[] empty) => (x, y) =>
            Enumerable.Range(0, empty.Length / 2).Any(k => empty[2 * k] == x && empty[2 * k + 1] == y) ? "0,0,0" : ((x + 2 * y) % 4 + 1) + ",1,0";

        [Fact]
        public void GameOverOpensConfirmWithPlayAgainAndHome()
        {
            Random.InitState(7);
            // The Full pattern (x + 2y) % 4 + 1 gives four different ids in turn along a row and
            // two alternating ids down a column (1, 3, 1, 3 at x = 0). So no five in a line form,
            // and only (9, 9) is free.
            Board("1,5,0,0", Full(9, 9));
            // Moving (9, 8) into the last gap leaves (9, 8) as the only free cell, and the game
            // ends.
            Move(9, 8, 9, 9);
            Assert.True(Open("Confirm") && !GameLoad.onPlay);
            Assert.Equal(1, All.Count(c => c.id == 0 || !c.Exist));

            Driver.Click("Popup/Confirm/Home");
            Driver.Wait(0.5f);
            Assert.Equal("Menu", Play.SceneName);
            Play.Mode(4);
            // The ended game is still shown on reopening, so Confirm appears again without any
            // move.
            Assert.True(Open("Confirm"));
            Driver.Click("Popup/Confirm/PlayAgain");
            Driver.Wait(0.5f);
            Assert.False(Open("Confirm"));
            // Play Again starts a fresh game with the usual 3 placed and 2 pending pieces.
            Assert.True(All.Count(c => c.Exist) == 3 && All.Count(c => !c.Exist && c.id > 0) == 2);
            Assert.True(GameLoad.onPlay && Text("Popup/Top/Score") == "0");

            // Free cells but no piece able to move (checOver).
            Board("1,5,0,0", 0, 0, 1, 1, 0, 1, 0, 9, 1, 0, 0, 1, 9, 1, 0, 5, 5, 11, 1, 0);
            Assert.True(Open("Confirm"));
            Play.NoErrors();
        }

        [Fact]
        public void PathSearchGoesRoundAWallAndRefusesAClosedInTarget()
        {
            Random.InitState(8);
            int[] c = { 1, 1, 2, 1, 0, 0, 0, 3, 1, 0, 8, 9, 9, 1, 0, 9, 8, 9, 1, 0 };
            // Adds a wall of rocks at x = 5 for y 0..8, which leaves (5, 9) as the only way
            // across. The rocks at (8, 9) and (9, 8) close off (9, 9).
            Board("1,4,0,0", c.Concat(Enumerable.Range(0, 9).SelectMany(y => new[] { 5, y, 9, 1, 0 })).ToArray());
            // Moving onto a rock is refused and clears the selection.
            Move(1, 1, 8, 9, 0.5f);
            Assert.True(GameMixLine.instance.ob1 == null && GameLoad.onPlay);
            // The closed-in target is refused as well, and no pending batch is dealt, because the
            // refused move does not count.
            Move(1, 1, 9, 9);
            Assert.True(C(1, 1).id == 2 && C(9, 9).id == 0 && GameMixLine.instance.ob1 == null && GameLoad.onPlay);
            Assert.Equal(0, All.Count(s => !s.Exist && s.id > 0));

            // A later route does not run through the piece whose move was refused.
            Move(0, 0, 2, 2);
            Assert.True(C(2, 2).id == 3 && C(0, 0).id == 0 && C(1, 1).id == 2);

            // To reach (7, 0) from (1, 1), the route must go round the wall through (5, 9).
            Move(1, 1, 7, 0);
            Assert.True(C(7, 0).id == 2 && C(7, 0).Exist && C(1, 1).id == 0);
            Assert.All(Enumerable.Range(0, 9), y => Assert.Equal(9, C(5, y).id));
            Play.NoErrors();
        }

        [Fact]
        public void CheckEatCountsTheRowAndTheColumnThroughTheCell()
        {
            Board("1,4,0,0", 5, 4, 2, 1, 0, 6, 4, 2, 1, 0, 7, 4, 2, 1, 0, 8, 4, 2, 1, 0,
                4, 5, 2, 1, 0, 4, 6, 2, 1, 0, 4, 7, 2, 1, 0, 4, 8, 2, 1, 0, 9, 9, 2, 1, 0);
            // (4, 4) completes four 2s along x = 5..8 and four 2s along y = 5..8. All nine merge
            // into one 3 for 2 x 9 = 18 points.
            Move(9, 9, 4, 4);
            Assert.Equal(3, C(4, 4).id);
            Assert.Equal(1, All.Count(s => s.id > 0));
            Assert.Equal("18", Text("Popup/Top/Score"));
        }

        [Fact]
        public void CrYDDealsOneBombFewerThanSevenRocksAndOneMonster()
        {
            Random.InitState(9);
            Play.Start();
            Play.Mode(4);
            // Calls the private method directly, with maxId forced to 8.
            MethodInfo crYD = typeof(GameMixLine).GetMethod("crYD", BindingFlags.Instance | BindingFlags.NonPublic);
            Fi("maxId").SetValue(GameMixLine.instance, 8);
            Fi("ldCreM").SetValue(GameMixLine.instance, 0);
            int[] n = new int[12];
            for (int i = 0; i < 400; i++)
            {
                // fisYD is cleared before each call so that every draw may produce an obstacle.
                // Over 400 draws the obstacle counters stop at 7 rocks (9), 1 bomb (10) and 1
                // monster (11).
                Fi("fisYD").SetValue(GameMixLine.instance, false);
                n[(int)crYD.Invoke(GameMixLine.instance, null)]++;
            }
            Assert.Equal(new[] { 7, 1, 1 }, new[] { n[9], n[10], n[11] });
            Assert.Equal(new[] { 7, 1, 1 }, new[] { I("Rock"), I("Bom"), I("Monster") });
            Assert.Equal(0, n[0]);

            // One obstacle per move: with fisYD set only ids minId..maxId-1 come.
            Fi("Rock").SetValue(GameMixLine.instance, 0);
            Fi("Bom").SetValue(GameMixLine.instance, 0);
            Fi("Monster").SetValue(GameMixLine.instance, 0);
            Fi("fisYD").SetValue(GameMixLine.instance, true);
            Assert.All(Enumerable.Range(0, 200), i => Assert.InRange((int)crYD.Invoke(GameMixLine.instance, null), 1, 7));
        }

        [Fact]
        public void MonsterTakesA7ThenAn8ThenAnyPieceElseAnEmptyCell()
        {
            // Monster at (5, 5) with a 2, an 8 and a 7 beside it, plus a rock at (5, 4).
            Board("1,4,1,0", 5, 5, 11, 1, 0, 6, 5, 2, 1, 0, 4, 5, 8, 1, 0, 5, 6, 7, 1, 0, 5, 4, 9, 1, 0, 2, 2, 1, 0, 0);
            GameObject m = C(5, 5).gameObject;
            Assert.Equal(C(5, 6).gameObject, GameMixLine.instance.monterCheck(m));
            // getId(0, false) sets the eaten cell's id to 0, so the next check falls to the next
            // preference.
            C(5, 6).getId(0, false);
            Assert.Equal(C(4, 5).gameObject, GameMixLine.instance.monterCheck(m));
            C(4, 5).getId(0, false);
            Assert.Equal(C(6, 5).gameObject, GameMixLine.instance.monterCheck(m));
            C(6, 5).getId(0, false);
            // With every neighbour empty except the rock, the monster picks one of the three empty
            // cells.
            Assert.Contains(GameMixLine.instance.monterCheck(m), new[] { C(6, 5).gameObject, C(4, 5).gameObject, C(5, 6).gameObject });

            // Rocks, bombs and pending pieces are neither eaten nor stepped on.
            Board("1,4,1,0", 2, 3, 11, 1, 0, 1, 3, 9, 1, 0, 3, 3, 10, 1, 5, 2, 2, 1, 0, 0, 2, 4, 9, 1, 0);
            Assert.Null(GameMixLine.instance.monterCheck(C(2, 3).gameObject));
        }
    }
}
