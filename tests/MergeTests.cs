/*
 * Plays the Merge mode (mode 2) on a 5x5 board of numbered tiles, either from a seeded random deal
 * or from a save that Resume writes into PlayerPrefs. Pieces are placed by dragging from the
 * holder to a point below the target cell. Results are read from each cell's COL, the holder's Num
 * texts, the score texts and PlayerPrefs. Private GameMerged methods are invoked by reflection
 * through Call.
 */
using System;
using System.IO;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Board cell (x, y) sits at world (X(x), Y(y)); the piece holder at (0, -2.6). A dragged piece
    // rides 1.5 above the finger; a vertical pair's first tile 0.3 above that.
    public class MergeTests : IDisposable
    {
        public void Dispose() => Play.End();

        static GameMerged G => GameMerged.instance;
        /// <summary>
        /// Cells are 0.6 apart: x = 0 is at -1.2 and x = 4 at 1.2, while y = 0 is the top row at
        /// 2.2 and y = 4 is at -0.2.
        /// </summary>
        static float X(int x) => -1.2f + 0.6f * x;
        static float Y(int y) => 2.2f - 0.6f * y;
        /// <summary>
        /// Board children are named x * 5 + y, so (1, 0) is child 5.
        /// </summary>
        static int Col(int x, int y) => Driver.Find("UiC1/Board/" + (x * 5 + y)).GetComponent<SqrCtr>().COL;
        static string Tile(int i) => Play.Get<Text>("UiC1/Bottom/Hold/Piece/" + i + "/Num").text;
        static string Score => Play.Get<Text>("Popup/Top/Score").text;
        static bool Active(string path) => Driver.Find(path).activeSelf;
        /// <summary>
        /// Reflection wraps any exception thrown by the method in a TargetInvocationException.
        /// </summary>
        static object Call(string method, params object[] args) =>
            typeof(GameMerged).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(G, args);

        // Drops the piece with its first tile on cell (x, y); pair: 1.8 (upright), single: 1.5.
        static void Drop(float x, int y, float up = 1.5f, float wait = 2)
        {
            // The drag ends up units below the cell because the piece rides above the finger. For
            // example, Drop(X(2), 2) ends at (0, 1.0 - 1.5) = (0, -0.5).
            Driver.Drag(0, -2.6f, x, Y(y) - up);
            Driver.Wait(wait);
        }

        // rows[y][x] in the save's order (x major).
        static string Board(string[] rows)
        {
            // For example, rows "12345","34512","51234",… start "1,3,5,…", since x = 0 is written
            // for y = 0 to 4 before x = 1.
            string s = "";
            for (int x = 0; x < 5; x++)
                for (int y = 0; y < 5; y++) s += (s == "" ? "" : ",") + rows[y][x];
            return s;
        }

        // Opens the mode on a saved game: piece "min,max,Yd,tile0,tile1", score and board rows.
        static void Resume(string piece, int score, params string[] rows)
        {
            Play.Start();
            PlayerPrefs.SetInt(GameLoad._FIRST_MERGE, 1);
            PlayerPrefs.SetString(GameLoad._ARSQR_MERGE, Board(rows));
            PlayerPrefs.SetString(GameLoad._BLOCKMOVE_MERGE, piece);
            PlayerPrefs.SetInt(GameLoad._SCORE_MERGE, score);
            Play.Mode(2);
        }

        [Fact]
        public void PlayDropsTurnsAndMergesIntoChainsAndBlasts()
        {
            Play.Start();
            UnityEngine.Random.InitState(3);
            Play.Mode(2);
            // A tap on the holder turns the pair. After the drop, (1, 0) and (2, 0) hold b then a,
            // the reverse of the dealt order.
            int a = int.Parse(Tile(0)), b = int.Parse(Tile(1));
            Driver.Tap(0, -2.6f);
            Driver.Wait(0.3f);
            Assert.True(Driver.Find("UiC1/Bottom/Hold/Piece/0").transform.position.x > 0.2f);
            Drop(X(1) + 0.3f, 0);
            Assert.Equal(new[] { b, a }, new[] { Col(1, 0), Col(2, 0) });

            // A 6 joins two 6s: they merge into a 7 at the dropped cell, which joins two 7s: the
            // chained merge of 7s clears the 3x3 around it and the combo pays coins.
            Resume("1,7,5,6,0", 10, "12121", "34343", "66077", "21212", "43434");
            Drop(X(2), 2, 1.5f, 3);
            // Merged and blasted cells must be empty, and cells away from the blast keep their
            // numbers.
            Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 0 }, new[] { Col(0, 2), Col(1, 2), Col(2, 2), Col(4, 2), Col(1, 1), Col(3, 3), Col(3, 1) });
            Assert.Equal(new[] { 1, 3, 4, 2 }, new[] { Col(0, 0), Col(0, 1), Col(4, 4), Col(4, 3) });
            Assert.Equal(64, G.Score);
            int coins = PlayerPrefs.GetInt(GameLoad._COIN);
            // The coin payment varies, so only its range and its display are checked.
            Assert.InRange(coins, 2, 4);
            Assert.Equal("" + coins, Play.Get<Text>("Popup/Top/Coin").text);
            Play.NoErrors();
        }

        [Fact]
        public void DeleteBoosterDealsASingleTileThenOpensTheShop()
        {
            Play.Start();
            PlayerPrefs.SetInt(GameLoad._DEL_MERGE, 1);
            Play.Mode(2);
            Assert.NotEqual("", Tile(1));
            Assert.True(Driver.Click("UiC1/Bottom/Delete"));
            Driver.Wait(1.5f);
            Assert.Equal(0, PlayerPrefs.GetInt(GameLoad._DEL_MERGE));
            Assert.NotEqual("", Tile(0));
            Assert.Equal("", Tile(1));
            Assert.True(Active("UiC1/Bottom/Delete/Badge/Plus") && !Active("UiC1/Bottom/Delete/Badge/Count"));
            Assert.True(GameLoad.onPlay);
            Driver.Click("UiC1/Bottom/Delete");
            Assert.True(Active("Popup/Shop"));
            Driver.Click("Popup/Shop/Close");
            Assert.True(GameLoad.onPlay);
            Play.NoErrors();
        }

        [Fact]
        public void ScoreAndBestShowAreStoredReportedAndTheBoardResumes()
        {
            Play.Start();
            UnityEngine.Random.InitState(5);
            Play.Mode(2);
            int a = int.Parse(Tile(0)), b = int.Parse(Tile(1));
            // Console output is captured to see the Debug.Log line written when Social.ReportScore
            // fails. It is restored in finally so that a failing assertion still leaves
            // Console.Out as it was.
            TextWriter old = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                // The short wait keeps the floating "+(a + b)" text on screen. It is expected to
                // rise and then be gone a second later.
                Drop(X(0), 0, 1.8f, 0.2f);
                Assert.Equal("+" + (a + b), Play.Get<Text>("Popup/UiText(Clone)").text);
                float y = Driver.Find("Popup/UiText(Clone)").transform.position.y;
                Driver.Wait(0.2f);
                Assert.True(Driver.Find("Popup/UiText(Clone)").transform.position.y > y);
                Driver.Wait(1);
            }
            finally
            {
                Console.SetOut(old);
            }
            Assert.Null(Driver.Find("Popup/UiText(Clone)"));
            Assert.Equal("" + (a + b), Score);
            Assert.Equal("" + (a + b), Play.Get<Text>("Popup/Top/Best").text);
            Assert.Equal(a + b, PlayerPrefs.GetInt(GameLoad._BEST_MERGE));
            Assert.Contains("Score not reported", log.ToString());
            string c = Tile(0), d = Tile(1);

            // Going home and reopening mode 2 must bring back the board, the score and the same
            // held piece.
            PopupCtr2.instan.backHomeBt();
            Driver.Wait(0.5f);
            Play.Mode(2);
            Assert.Equal(new[] { a, b }, new[] { Col(0, 0), Col(0, 1) });
            Assert.Equal("" + (a + b), Score);
            Assert.Equal(c + d, Tile(0) + Tile(1));
            Play.NoErrors();
        }

        // A board with no three equal touching numbers and one empty cell, (4, 3), where a 1 fits.
        static void Over(string button)
        {
            // The piece is a 1 with second tile 0, dropped as a single into the one gap at (4, 3).
            // It makes no three, so no space is left.
            Resume("1,4,2,1,0", 40, "12345", "34512", "51234", "23450", "45123");
            Drop(X(4), 3);
            Assert.True(Active("Popup/Over") && Active("UiC1/Bottom/NoSpace"));
            Assert.Equal(0, PlayerPrefs.GetInt(GameLoad._FIRST_MERGE));
            Assert.Equal(Score, Play.Get<Text>("Popup/Top/Best").text);
            Assert.Equal(Score, "" + PlayerPrefs.GetInt(GameLoad._BEST_MERGE));
            Assert.True(Driver.Click("Popup/Over/" + button));
            Driver.Wait(1);
        }

        [Fact]
        public void GameOverOpensOverWhosePlayAgainStartsANewGameAndHomeGoesToTheMenu()
        {
            Over("PlayAgain");
            Assert.False(Active("Popup/Over") || Active("UiC1/Bottom/NoSpace"));
            // After PlayAgain all 25 cells are empty and the score is 0.
            for (int i = 0; i < 25; i++) Assert.Equal(0, Col(i / 5, i % 5));
            Assert.Equal("0", Score);
            Assert.NotEqual("", Tile(0));
            Assert.True(GameLoad.onPlay);
            Play.NoErrors();
            Over("Home");
            Assert.Equal("Menu", Play.SceneName);
            Play.NoErrors();
        }

        [Fact]
        public void CheckSameMergesThreeOrMoreButLeavesTwo()
        {
            // The 1 makes three 1s: they merge into a 2 at the dropped cell; that 2 and the
            // piece's other tile, a 2, are only two and stay.
            Resume("1,4,3,1,2", 0, "00011", "00000", "00000", "00000", "00000");
            // The 1.8 lift puts the upright pair's first tile, the 1, on (2, 0) and its 2 on (2,
            // 1).
            Drop(X(2), 0, 1.8f);
            Assert.Equal(new[] { 2, 2, 0, 0 }, new[] { Col(2, 0), Col(2, 1), Col(3, 0), Col(4, 0) });
            Assert.Equal(3 * 1 + 3, G.Score);
            Play.NoErrors();
        }

        [Fact]
        public void SevenBlastIsCutAtTheBoardEdge()
        {
            // The 7 dropped on (0, 4) joins the 7s at (1, 4) and (2, 4) in the bottom row, and
            // only cells on the board are cleared.
            Resume("1,8,6,7,0", 0, "12121", "34343", "12121", "21212", "07734");
            Drop(X(0), 4, 1.5f, 0.5f);
            Driver.Wait(2);
            Assert.Equal(new[] { 0, 0, 0, 0, 0 }, new[] { Col(0, 4), Col(1, 4), Col(2, 4), Col(0, 3), Col(1, 3) });
            Assert.Equal(new[] { 2, 1, 2, 3 }, new[] { Col(2, 3), Col(0, 2), Col(1, 2), Col(3, 4) });
            Assert.Equal(3 * 10 + 7, G.Score);
            Play.NoErrors();
        }

        [Fact]
        public void CheckDKAnswersFullSinglesOrTouchingPair()
        {
            Play.Start();
            Play.Mode(2);
            // Sets a cell's number directly, with no drop or merge.
            Action<int, int, int> set = (x, y, v) => Driver.Find("UiC1/Board/" + (x * 5 + y)).GetComponent<SqrCtr>().setConfigSqr(v);
            for (int i = 0; i < 25; i++) set(i / 5, i % 5, 1 + i % 3);
            // With 1,2,3 repeating there is no empty cell, giving 0. Two empty cells that do not
            // touch give 1; emptying the touching (4, 3) and (4, 4) gives 2. Refilling (4, 3)
            // gives 1 again, and emptying (3, 4) beside (4, 4) gives 2.
            Assert.Equal(0, Call("checkDK"));
            set(0, 0, 0);
            set(2, 0, 0);
            Assert.Equal(1, Call("checkDK"));
            set(4, 3, 0);
            set(4, 4, 0);
            Assert.Equal(2, Call("checkDK"));
            set(4, 3, 1);
            Assert.Equal(1, Call("checkDK"));
            set(3, 4, 0);
            Assert.Equal(2, Call("checkDK"));
        }

        [Fact]
        public void SetScoTxCountsEveryQueuedPointIntoScore()
        {
            Play.Start();
            Play.Mode(2);
            // After one frame only 25 - 9 points are expected in Score. Half a second later every
            // queued point counts, 28 and then 35, and both texts show 35.
            Call("addSco", 25);
            Driver.Frame();
            Assert.Equal(25 - 9, G.Score);
            Call("addSco", 3);
            Driver.Wait(0.5f);
            Assert.Equal(28, G.Score);
            Call("addSco", 7);
            Driver.Wait(0.5f);
            Assert.Equal(35, G.Score);
            Assert.Equal("35", Score);
            Assert.Equal("35", Play.Get<Text>("Popup/Top/Best").text);
            Play.NoErrors();
        }
    }
}
