/*
 * Drives the game mode that Play.Mode(3) opens through player input, and checks dealing, turning,
 * dropping, line clears, boosts, saving and game over. The helpers find the three held slots and
 * the 96 board cells by path, fill cells, pick free placements from GameLoad.arChTrg[1], and drag
 * or tap pieces, waiting so the game can settle. Each test calls Open first, and Dispose ends play
 * afterwards.
 */
using System;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TrigonTests : IDisposable
    {
        public void Dispose() => Play.End();

        /// <summary>
        /// This is a property, so GameTrigon.instance is read again on every use and still reaches
        /// the live instance after a scene reload, as in the saving test.
        /// </summary>
        static GameTrigon G => GameTrigon.instance;

        /// <summary>
        /// Slots are numbered 0 to 2. The path is looked up on every call, so the helper still
        /// works after the scene is rebuilt.
        /// </summary>
        static blockHoldTrigCtr Slot(int k) => Play.Get<blockHoldTrigCtr>("Uid1/Blocks/block (" + k + ")");

        /// <summary>
        /// Cells are named "0" to "95", which is why loops build names with "" + n.
        /// </summary>
        static SqrTrigCtr Cell(string n) => Driver.Find("Uid1/Board/" + n).GetComponent<SqrTrigCtr>();

        /// <summary>
        /// The entry for an id holds its placements separated by "-", and each placement is a list
        /// of cell names separated by ",". The placements of ids 0 and 1 are single cells.
        /// </summary>
        static string[] Places(int id) => GameLoad.arChTrg[1].arNameOb[id].Split('-');

        /// <summary>
        /// activeSelf reads only the object's own flag, not whether its parents are active.
        /// </summary>
        static bool Active(string path) => Driver.Find(path).activeSelf;

        static void Open()
        {
            Play.Start();
            Play.Mode(3);
        }

        /// <summary>
        /// Only cells that pass the predicate are set with setConfigSqr(1); the others keep
        /// whatever they held.
        /// </summary>
        static void Fill(Func<int, bool> on)
        {
            for (int n = 0; n < 96; n++)
            {
                if (on(n)) Cell("" + n).setConfigSqr(1);
            }
        }

        // The first placement of piece id whose cells are all empty.
        static string Free(int id) => Places(id).First(pl => pl.Split(',').All(c => Cell(c).COL == 0));

        // Drags slot k's piece, as a player does, so that its first part lands on the first cell of
        // placement pl (the piece is drawn 1.2 above the pointer), and lets the game settle.
        static void Drop(int k, string pl)
        {
            Transform s = Slot(k).transform;
            // The offset is divided by the slot's world scale, giving it at scale 1. For example,
            // a world offset of 0.3 at scale 0.5 becomes 0.6.
            Vector3 off = (Slot(k).arActChild[0].transform.position - s.position) / s.lossyScale.x;
            // The pointer target is the cell, minus the part offset, minus the 1.2 lift, so the
            // first part ends up on the cell.
            Vector3 to = Cell(pl.Split(',')[0]).transform.position - off - new Vector3(0, 1.2f, 0);
            // The drag starts at the slot's own position, so the slot is picked up first.
            Driver.Drag(s.position.x, s.position.y, to.x, to.y);
            Driver.Wait(1f);
        }

        static void TapSlot(int k)
        {
            // The tap hits the slot's centre. The tests use it to turn the held piece, and to
            // trigger the game-over check.
            Driver.Tap(Slot(k).transform.position.x, Slot(k).transform.position.y);
            Driver.Wait(0.5f);
        }

        [Fact]
        public void PlayDealsTurnsDropsAndDealsAgain()
        {
            Open();
            // Every slot holds a piece as soon as the mode opens.
            Assert.All(new[] { 0, 1, 2 }, k => Assert.Equal(1, Slot(k).Exist));
            Assert.InRange(Slot(2)._blockCur, 13, 31);
            int id = Slot(0)._blockCur;
            TapSlot(0);
            // A tap replaces the id with xetBlockRota(id, false), the next id in its group.
            Assert.Equal(G.xetBlockRota(id, false), Slot(0)._blockCur);
            int score = 0;
            for (int k = 0; k < 3; k++)
            {
                // The free placement is chosen after the turn, so it fits the turned id.
                string pl = Free(Slot(k)._blockCur);
                // The cells take the slot's _ncl plus 1 as their COL. The score grows by the
                // piece's part count, with no lines cleared at this point.
                int col = Slot(k)._ncl + 1;
                score += Slot(k).arActChild.Length;
                Drop(k, pl);
                Assert.All(pl.Split(','), c => Assert.Equal(col, Cell(c).COL));
                Assert.Equal(score, G.Score);
                // The first two drops leave their slots empty. After the third, slot 2 already
                // holds a newly dealt piece.
                Assert.Equal(k < 2 ? 0 : 1, Slot(k).Exist);
            }
            // The third drop emptied the last slot: three new pieces.
            Assert.All(new[] { 0, 1, 2 }, k => Assert.Equal(1, Slot(k).Exist));
            Assert.Equal("" + score, Play.Get<Text>("Popup/Top/Score").text);
            Play.NoErrors();
        }

        [Fact]
        public void BombClearsTheRingsInThreeWavesAndWithNoneLeftOpensTheShop()
        {
            Open();
            Fill(n => true);
            // Each "-"-separated ring in _arBom is a list of cell names separated by ",". Only the
            // first three are checked.
            string[][] rings = GameLoad._arBom.Split('-').Select(r => r.Split(',')).ToArray();
            Assert.True(Driver.Click("Uid1/Boost/Bomb"));
            Assert.True(Active("effBomb"));
            // when[r] records the first frame at which ring r is fully empty; 0 means it has not
            // emptied yet.
            int[] when = new int[3];
            for (int f = 1; f < 60; f++)
            {
                Driver.Frame();
                for (int r = 0; r < 3; r++)
                {
                    if (when[r] == 0 && rings[r].All(c => Cell(c).COL == 0)) when[r] = f;
                }
            }
            // The rings must empty in order on distinct frames. On failure, the message shows the
            // three frame numbers.
            Assert.True(when[0] > 0 && when[0] < when[1] && when[1] < when[2], string.Join(",", when));
            // 54 cells are cleared, leaving 42 of the 96.
            Assert.Equal(96 - 54, Enumerable.Range(0, 96).Count(n => Cell("" + n).COL > 0));
            // The stored bomb count drops from the 3 set at start to 2.
            Assert.Equal(2, PlayerPrefs.GetInt(GameLoad._BOMB_TRIGON));
            Assert.Equal("2", Play.Get<Text>("Uid1/Boost/Bomb/Count/Tx").text);
            Assert.False(Active("effBomb"));
            Driver.Wait(0.5f);
            // With the count at zero, a click opens the shop instead, and the board keeps its 42
            // cells.
            PlayerPrefs.SetInt(GameLoad._BOMB_TRIGON, 0);
            Assert.True(Driver.Click("Uid1/Boost/Bomb"));
            Assert.True(Active("Popup/Shop"));
            Assert.Equal(42, Enumerable.Range(0, 96).Count(n => Cell("" + n).COL > 0));
            Play.NoErrors();
        }

        [Fact]
        public void SwapDealsThreeNewSmallPiecesAndWithNoneLeftOpensTheShop()
        {
            Open();
            // Slot 0 is emptied first, so the check below shows that the swap refills every slot,
            // not just the occupied ones.
            Drop(0, Free(Slot(0)._blockCur));
            Assert.True(Driver.Click("Uid1/Boost/Swap"));
            Driver.Wait(1.2f);
            Assert.Equal(2, PlayerPrefs.GetInt(GameLoad._DEL_TRIGON));
            Assert.Equal("2", Play.Get<Text>("Uid1/Boost/Swap/Count/Tx").text);
            for (int k = 0; k < 3; k++)
            {
                Assert.Equal(1, Slot(k).Exist);
                Assert.InRange(Slot(k)._blockCur, 0, 4);
                Assert.Equal(Vector3.one * 0.5f, Slot(k).transform.localScale);
            }
            // The three new ids, each in 0 to 4 and shown at half scale, must all differ.
            Assert.Equal(3, new[] { 0, 1, 2 }.Select(k => Slot(k)._blockCur).Distinct().Count());
            Assert.False(Active("effDelBlock"));
            PlayerPrefs.SetInt(GameLoad._DEL_TRIGON, 0);
            int id = Slot(0)._blockCur;
            Assert.True(Driver.Click("Uid1/Boost/Swap"));
            Driver.Wait(0.5f);
            Assert.True(Active("Popup/Shop"));
            // With no swaps left, the click leaves slot 0's piece unchanged.
            Assert.Equal(id, Slot(0)._blockCur);
            Play.NoErrors();
        }

        [Fact]
        public void SavingResumesBoardPiecesAndScoreAndStoresANewBest()
        {
            Open();
            // Slot 1 is dropped so that the saved layout has an empty middle slot.
            string pl = Free(Slot(1)._blockCur);
            int col = Slot(1)._ncl + 1;
            Drop(1, pl);
            int score = G.Score;
            Assert.Equal(score, PlayerPrefs.GetInt(GameLoad._SCORE_TRIGON));
            Assert.Equal(score, PlayerPrefs.GetInt(GameLoad._BEST_TRIGON));
            // After a leading 0, the saved string has one "-"-separated entry per slot in the form
            // "1,id,_ncl", with "0,0,0" for an empty slot. With ids 5 and 20 and _ncl values 2 and
            // 1, it reads "0-1,5,2-0,0,0-1,20,1".
            string held = "0-1," + Slot(0)._blockCur + "," + Slot(0)._ncl + "-0,0,0-1," + Slot(2)._blockCur + "," + Slot(2)._ncl;
            Assert.Equal(held, PlayerPrefs.GetString(GameLoad._BLOCKMOVE_TRIGON));
            Assert.True(Driver.Click("Popup/Home"));
            Driver.Wait(0.5f);
            Assert.Equal("Menu", Play.SceneName);
            // Reopening the mode must restore the score, show it as Best, keep the saved layout,
            // leave slot 1 without parts and redraw only the dropped cells.
            Play.Mode(3);
            Assert.Equal(score, G.Score);
            Assert.Equal("" + score, Play.Get<Text>("Popup/Top/Best").text);
            Assert.Equal(held, PlayerPrefs.GetString(GameLoad._BLOCKMOVE_TRIGON));
            Assert.Equal(0, Slot(1).Exist);
            Assert.DoesNotContain("part", Driver.Show("Uid1/Blocks/block (1)"));
            for (int n = 0; n < 96; n++)
            {
                Assert.Equal(pl.Split(',').Contains("" + n) ? col : 0, Cell("" + n).COL);
            }
            Play.NoErrors();
        }

        [Fact]
        public void GameOverOpensConfirmWherePlayAgainStartsANewGameAndHomeGoesToTheMenu()
        {
            Open();
            // Slot 0 is emptied and the board filled, so the tap on slot 1 finds that no held
            // piece fits.
            Drop(0, Free(Slot(0)._blockCur));
            Fill(n => true);
            TapSlot(1);
            Assert.True(Active("Popup/Confirm"));
            Assert.False(GameLoad.onPlay);
            // Play again must reset the score, clear the board, deal three pieces and re-enable
            // play.
            Assert.True(Driver.Click("Popup/Confirm/PlayAgain"));
            Driver.Wait(0.5f);
            Assert.False(Active("Popup/Confirm"));
            Assert.Equal(0, G.Score);
            Assert.Equal(0, Enumerable.Range(0, 96).Count(n => Cell("" + n).COL > 0));
            Assert.All(new[] { 0, 1, 2 }, k => Assert.Equal(1, Slot(k).Exist));
            Assert.True(GameLoad.onPlay);
            // The board is filled again and a slot tapped to reach the confirm popup a second
            // time, this time to test Home.
            Fill(n => true);
            TapSlot(0);
            Assert.True(Driver.Click("Popup/Confirm/Home"));
            Driver.Wait(0.5f);
            Assert.Equal("Menu", Play.SceneName);
            Play.NoErrors();
        }

        [Fact]
        public void CheckLayRefusesACellOfTheOtherOrientation()
        {
            Open();
            Vector3 home = Slot(0).transform.position;
            // This puts id 0 with _ncl 2 in slot 0, so a placed cell must read COL 3.
            Slot(0).createBlockH(0, 2);
            // Cell "1" is not among id 0's placements, so the drop is refused. The cell stays
            // empty, and the piece stays held and returns to its start position.
            Drop(0, "1");
            Assert.Equal(0, Cell("1").COL);
            Assert.Equal(1, Slot(0).Exist);
            Assert.Equal(home, Slot(0).transform.position);
            Assert.True(GameLoad.onPlay);
            Drop(0, "0");
            Assert.Equal(3, Cell("0").COL);
            Assert.Equal(0, Slot(0).Exist);
            Play.NoErrors();
        }

        [Fact]
        public void FullLinesClearAndScoreTheirCellsWithThePiece()
        {
            Open();
            // Row 0 and the first slanted strip share cell 0, an up cell.
            string[] row = GameLoad.arChTrg[0].arNameOb[0].Split(','), strip = GameLoad.arChTrg[0].arNameOb[8].Split(',');
            // Every cell of both lines except cell 0 is filled, so the single drop on cell 0
            // completes both lines.
            Fill(n => n != 0 && (row.Contains("" + n) || strip.Contains("" + n)));
            Slot(0).createBlockH(0, 2);
            Drop(0, "0");
            Assert.All(row.Concat(strip), c => Assert.Equal(0, Cell(c).COL));
            // The expected 19 is one for the single-part piece plus nine per cleared line.
            Assert.Equal(9 + 9 + 1, G.Score);
            Play.NoErrors();
        }

        [Fact]
        public void EveryPlacementOfEveryIdIsListedAndLiesOnCellsOfItsPartsOrientations()
        {
            Open();
            blockHoldTrigCtr s = Slot(0);
            for (int id = 0; id < 32; id++)
            {
                s.createBlockH(id, 0);
                GameObject[] parts = s.arActChild;
                // Part offsets are taken relative to the first part at scale 1, so they can be
                // added to cell positions.
                Vector3[] off = parts.Select(p => (p.transform.position - parts[0].transform.position) / s.transform.lossyScale.x).ToArray();
                // Each part's label, taken mod 2, must match the parity of chanLe on the cell it
                // covers.
                int[] lab = parts.Select(p => int.Parse(p.transform.GetChild(0).GetComponent<Text>().text) % 2).ToArray();
                string[] places = Places(id);
                Assert.Equal(places.Length, places.Distinct().Count());
                foreach (string pl in places)
                {
                    string[] cells = pl.Split(',');
                    // Each placement has one cell per part, and every cell sits at the first
                    // cell's position plus that part's offset.
                    Assert.Equal(parts.Length, cells.Length);
                    for (int i = 0; i < cells.Length; i++)
                    {
                        Assert.Equal(lab[i], Cell(cells[i]).chanLe % 2);
                        Assert.Equal(Cell(cells[0]).transform.position + off[i], Cell(cells[i]).transform.position);
                    }
                }
                // Every cell of the first part's orientation where all parts land on cells is one
                // listed placement.
                int fits = Enumerable.Range(0, 96).Count(n => Cell("" + n).chanLe % 2 == lab[0]
                    && off.All(o => FScript._checkLayer(Cell("" + n).transform.position + o, "SQR") != null));
                Assert.Equal(fits, places.Length);
            }
            for (int id = 0; id < 2; id++)
            {
                // The placements of ids 0 and 1 are exactly the cells whose chanLe % 2 equals the
                // id, compared in ascending order.
                Assert.Equal(Enumerable.Range(0, 96).Where(n => Cell("" + n).chanLe % 2 == id), Places(id).Select(int.Parse).OrderBy(n => n));
            }
        }

        [Fact]
        public void XetBlockRotaCyclesEachGroup()
        {
            Open();
            // For each of 10 groups, xetBlockRota(id, true) must give the group index, and false
            // must step from arMin up to arMax and then wrap. A group from 5 to 7 would run 5, 6,
            // 7, 5.
            for (int g = 0; g < 10; g++)
            {
                int id = G.arMin[g];
                for (int t = G.arMin[g]; t <= G.arMax[g]; t++)
                {
                    Assert.Equal(g, G.xetBlockRota(id, true));
                    id = G.xetBlockRota(id, false);
                    Assert.Equal(t == G.arMax[g] ? G.arMin[g] : t + 1, id);
                }
            }
        }

        [Fact]
        public void OverOnlyWhenNoTurnOfAHeldPieceFits()
        {
            Open();
            // Only cell 1, a down cell, is free; the one held piece is a down triangle.
            Fill(n => n != 1);
            Slot(0).createBlockH(1, 0);
            Slot(1).setReturnB(3);
            Slot(2).setReturnB(3);
            // A tap turns id 1 into id 0. That id fits nowhere, so its parts are dimmed, but no
            // game-over popup appears.
            TapSlot(0);
            // Turned up it fits nowhere: dimmed, but a turn fits, so the game goes on.
            Assert.Equal(0, Slot(0)._blockCur);
            Assert.True(Slot(0).arActChild[0].GetComponent<Image>().color.a < 1);
            Assert.False(Active("Popup/Confirm"));
            // A second tap turns it back to a fitting id, which restores the part's full white
            // colour.
            TapSlot(0);
            Assert.Equal(Color.white, Slot(0).arActChild[0].GetComponent<Image>().color);
            Assert.False(Active("Popup/Confirm"));
            Play.NoErrors();
        }
    }
}
