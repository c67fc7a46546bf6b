/*
 * Drives the Match3 mode (opened as mode 5, random seed 7) with simulated swipes, taps and frames,
 * then checks the board. Cells are found by point tests at cell centres: the "SQR" layer gives a
 * cell's component and the "UiSqr" layer gives the tile object drawn there. Fill and Put overwrite
 * the board with known colours and levels before a move. Until steps frames until a condition
 * holds or a game-time limit passes. Each test opens the mode itself, and Dispose calls Play.End
 * after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class Match3Tests : IDisposable
    {
        public void Dispose() => Play.End();

        // Cell (i, j): column i from the left, row j from the bottom.
        static Vector2 P(int i, int j) => new Vector2(-3.32f + i * .83f, -3.32f + j * .83f);
        static SqrMatch3 C(int i, int j) => FScript._checkLayer(P(i, j), "SQR").GetComponent<SqrMatch3>();
        static GameObject T(int i, int j) => FScript._checkLayer(P(i, j), "UiSqr");
        /// <summary>
        /// Tiles reach a cell by animation, so a tile counts as there when it is within 0.01 world
        /// units of the cell's centre.
        /// </summary>
        static bool At(GameObject t, int i, int j) => Vector2.Distance(t.transform.position, P(i, j)) < .01f;
        static IEnumerable<(int, int)> All() => from i in Enumerable.Range(0, 9) from j in Enumerable.Range(0, 9) select (i, j);
        /// <summary>
        /// Cells with ID 0, the cleared state these tests look for between a match and the refill.
        /// </summary>
        static List<(int, int)> Empty() => All().Where(c => C(c.Item1, c.Item2).ID == 0).ToList();

        static void Open()
        {
            Play.Start();
            // The seed is fixed after Play.Start and before the mode opens, so random choices
            // repeat from run to run.
            UnityEngine.Random.InitState(7);
            Play.Mode(5);
        }

        static bool Until(Func<bool> f, float s = 3)
        {
            // Elapsed time grows by Driver.Dt per frame, so s is game time, not wall time. The
            // last f() call reports whether the condition held when the loop stopped, either at
            // the first frame where f is true or once s seconds have passed.
            for (float t = 0; t < s && !f(); t += Driver.Dt) Driver.Frame();
            return f();
        }

        /// <summary>
        /// Fails the test unless GameLoad.onPlay comes back within 10 game seconds, which these
        /// tests treat as the board being idle again.
        /// </summary>
        static void Settle() => Assert.True(Until(() => GameLoad.onPlay, 10));

        static void Swipe(int i, int j, int di, int dj)
        {
            // Drags from the centre of (i, j) to the centre of (i + di, j + dj); callers pass
            // one-cell steps.
            Driver.Drag(P(i, j).x, P(i, j).y, P(i + di, j + dj).x, P(i + di, j + dj).y);
        }

        // A board with no line: 1 + (i + 2j) % 4, so colours 5 to 8 are only where Put sets them.
        static void Fill()
        {
            // Row 0 reads 1,2,3,4,1,… and row 1 starts at 3, so horizontal neighbours differ by 1
            // and vertical ones by 2 (mod 4), and no three equal cells ever line up.
            foreach ((int i, int j) in All()) Put(1 + (i + 2 * j) % 4, 0, (i, j));
        }

        static void Put(int id, int lev, params (int i, int j)[] cells)
        {
            foreach ((int i, int j) in cells)
            {
                C(i, j).Lev = lev;
                C(i, j).configSqr(id);
            }
        }

        static void Gap(params (int, int)[] cells)
        {
            Assert.True(Until(() => Empty().Count > 0));
            // The comparison runs at the first frame with any gap, and the order of cells is
            // ignored.
            Assert.Equal(cells.OrderBy(c => c), Empty().OrderBy(c => c));
        }

        /// <summary>
        /// Reads the private field arTableId of the running GameMatch3 by reflection. Its first
        /// entry splits on '-' into one "ID,Lev" string per cell, indexed i * 9 + j.
        /// </summary>
        static string[] Table() => ((string[])typeof(GameMatch3).GetField("arTableId", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameMatch3.instance))[0].Split('-');

        static void IsStart()
        {
            string[] t = Table();
            foreach ((int i, int j) in All())
            {
                // Checks both the cell's data and that its tile sits back on the cell's centre.
                Assert.Equal(t[i * 9 + j], C(i, j).ID + "," + C(i, j).Lev);
                Assert.True(At(C(i, j).obUiSqr, i, j));
            }
        }

        [Fact]
        public void SwipeSwapsClearsTheLineAndSlidesTilesInTheSwipeDirection()
        {
            Open();
            IsStart();
            // This tile is two cells left of the swap. After the line at (3..5, 2) clears, tiles
            // slide in the swipe direction, so it is expected to end at (3, 2).
            GameObject behind = T(0, 2);
            Swipe(2, 2, 1, 0);
            Gap((3, 2), (4, 2), (5, 2));
            Assert.True(Until(() => At(behind, 3, 2)));
            Settle();
            Assert.Empty(Empty());
            Play.NoErrors();
        }

        [Fact]
        public void SpecialsGoOffByTapAndSwapAndRightClickResetsALevel()
        {
            Open();
            Fill();
            // Swapping a level-4 colour 8 with a level-1 colour 5 is expected to empty more than
            // 14 cells.
            Put(8, 4, (4, 4));
            Put(5, 1, (5, 4));
            Swipe(4, 4, 1, 0);
            Assert.True(Until(() => Empty().Count > 14));
            // The sum is 0 only when both IDs are 0, so every cell of row 4 and of column 5 must
            // be empty.
            Assert.All(Enumerable.Range(0, 9), k => Assert.Equal(0, C(k, 4).ID + C(5, k).ID));
            Settle();
            Fill();
            Put(8, 4, (4, 4));
            Driver.Tap(P(4, 4).x, P(4, 4).y);
            Gap((3, 3), (4, 3), (5, 3), (3, 4), (4, 4), (5, 4), (3, 5), (4, 5), (5, 5));
            Settle();
            Put(6, 3, (2, 2));
            // Button 1 is the right button: the level-3 colour 6 is expected to go back to colour
            // 1, level 0.
            Driver.Tap(P(2, 2).x, P(2, 2).y, 1);
            Assert.Equal((1, 0), (C(2, 2).ID, C(2, 2).Lev));
            Play.NoErrors();
        }

        [Fact]
        public void ResetPutsTheStartBoardBack()
        {
            Open();
            Swipe(2, 2, 1, 0);
            Settle();
            Fill();
            Put(8, 4, (0, 0));
            // Reset is clicked after a played move and a rewritten board, yet it must restore the
            // start table exactly and leave play on.
            Driver.Find("Popup/Reset").GetComponent<UnityEngine.UI.Button>().Click();
            IsStart();
            Assert.True(GameLoad.onPlay);
            Play.NoErrors();
        }

        [Fact]
        public void CheckEatFindsAColumnLine()
        {
            Open();
            Fill();
            // (2, 2) and (2, 3) hold 6, and swiping (3, 4) left moves its 6 to (2, 4), completing
            // a column of three.
            Put(6, 0, (2, 2), (2, 3), (3, 4));
            Swipe(3, 4, -1, 0);
            Gap((2, 2), (2, 3), (2, 4));
        }

        [Fact]
        public void AnLShapeAddsItsColumnToTheRow()
        {
            Open();
            Fill();
            // Swiping (4, 3) up puts its 5 at (4, 4), joining row (2..4, 4) and column (4, 4..6).
            // (4, 4) stays out of the gap because it becomes the special, colour 5 level 3.
            Put(5, 0, (2, 4), (3, 4), (4, 3), (4, 5), (4, 6));
            Swipe(4, 3, 0, 1);
            Gap((2, 4), (3, 4), (4, 5), (4, 6));
            Assert.True(Until(() => C(4, 4).Lev > 0));
            Assert.Equal((5, 3), (C(4, 4).ID, C(4, 4).Lev));
        }

        [Fact]
        public void ARunOf4To7MakesItsSpecial()
        {
            Open();
            int[][] want = { new[] { 5, 2 }, new[] { 5, 3 }, new[] { 8, 4 }, new[] { 7, 5 } };
            for (int n = 4; n <= 7; n++)
            {
                // Settle comes first so that each round starts from an idle board, including after
                // the previous round's clear.
                Settle();
                Fill();
                // Row 4 holds n colour-5 tiles from column 0, except column 2, whose 5 sits at (2,
                // 5); swiping it down completes a run of n. For example, n = 4 expects colour 5
                // level 2 at (2, 4), and n = 7 expects colour 7 level 5.
                for (int i = 0; i < n; i++) Put(5, 0, (i, i == 2 ? 5 : 4));
                Swipe(2, 5, 0, -1);
                Assert.True(Until(() => C(2, 4).Lev > 0));
                Assert.Equal(want[n - 4], new[] { C(2, 4).ID, C(2, 4).Lev });
            }
        }

        [Fact]
        public void AStripedTileInALineClearsItsRow()
        {
            Open();
            Fill();
            // Swiping (5, 5) down makes the line (3..5, 4) that includes the level-2 tile. All of
            // row 4 must empty, while (3, 5) above it keeps a colour.
            Put(5, 2, (3, 4));
            Put(5, 0, (4, 4), (5, 5));
            Swipe(5, 5, 0, -1);
            Assert.True(Until(() => Enumerable.Range(0, 9).All(k => C(k, 4).ID == 0)));
            Assert.NotEqual(0, C(3, 5).ID);
        }

        [Fact]
        public void RefillLeavesNoEmptyCell()
        {
            Open();
            Fill();
            // A level-5 colour 7 in a swap empties more than 15 cells; after settling, every cell
            // must hold colour 1 to 8 with its tile on the cell's centre.
            Put(7, 5, (4, 4));
            Swipe(4, 4, 1, 0);
            Assert.True(Until(() => Empty().Count > 15));
            Settle();
            foreach ((int i, int j) in All())
            {
                Assert.InRange(C(i, j).ID, 1, 8);
                Assert.True(At(C(i, j).obUiSqr, i, j));
            }
        }

        [Fact]
        public void ASwapThatMakesNoLineSwapsBack()
        {
            Open();
            Fill();
            // Fill gives (4, 4) colour 1, since (4 + 8) % 4 = 0, and (5, 4) colour 2, so this swap
            // makes no line.
            GameObject a = T(4, 4), b = T(5, 4);
            Swipe(4, 4, 1, 0);
            // Tile a first reaches (5, 4), showing that the swap animates, and then both tiles
            // return.
            Assert.True(Until(() => At(a, 5, 4)));
            Settle();
            Assert.True(At(a, 4, 4) && At(b, 5, 4));
            Assert.Equal((1, 2), (C(4, 4).ID, C(5, 4).ID));
        }
    }
}
