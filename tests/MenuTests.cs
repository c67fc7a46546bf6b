/*
 * Checks the menu scene: each mode button, and the quest list, whose rows are objects named
 * "state-index-column-id-coin" under "Quest/0/0". Quest state comes from PlayerPrefs values that a
 * test writes before reloading the menu with Menu(). Driver.Click returns whether a click was
 * taken, and the tests assert on that result.
 */
using System;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MenuTests : IDisposable
    {
        public void Dispose() => Play.End();

        /// <summary>
        /// In button order; button sw is expected to load build index sw + 2.
        /// </summary>
        static readonly string[] modes = { "Endless", "Puzzle", "Merge", "Trigon", "MixLine", "Match3" };

        static void Menu()
        {
            SceneManager.LoadScene("Menu");
            // SceneManager.LoadScene takes effect at the end of the frame, so the short wait lets
            // the new menu build before rows are read.
            Driver.Wait(0.1f);
        }

        // The quest rows in list order, each "state-index-column-id-coin".
        static string[] Rows()
        {
            Transform list = Driver.Find("Quest/0/0").transform;
            return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).name).ToArray();
        }

        static string Id(string row) => row.Split('-')[3];

        [Fact]
        public void EachModeButtonPlaysItsAnimationThenLoadsTheModeScene()
        {
            Play.Start();
            for (int sw = 0; sw < modes.Length; sw++)
            {
                // Both flags are set true before each click so that the test can see the mode load
                // clear them.
                GameLoad.lok = GameLoad.useIt = true;
                Assert.True(Driver.Click("Modes/" + modes[sw]));
                // At 0.5 s the menu is still shown with Spin active; by 1.2 s the mode's scene is
                // active.
                Driver.Wait(0.5f);
                Assert.Equal("Menu", Play.SceneName);
                Assert.True(Driver.Find("Spin").activeSelf);
                Driver.Wait(0.7f);
                Assert.Equal(sw + 2, SceneManager.GetActiveScene().buildIndex);
                Assert.False(GameLoad.lok || GameLoad.useIt);
                // Returns to the menu through PopupCtr2 so that the next button can be tried.
                PopupCtr2.instan.backHomeBt();
                Driver.Wait(0.1f);
            }
            Play.Mode(0, 0.1f);
            Assert.True(Driver.Click("Popup/Home"));
            Driver.Wait(0.1f);
            Assert.Equal("Menu", Play.SceneName);
            Play.NoErrors();
        }

        [Fact]
        public void ClaimingAReadyQuestPaysItAndItDoesNotComeBack()
        {
            Play.Start();
            // With this best merge score the merge quests are ready, and ready rows are listed
            // first.
            PlayerPrefs.SetInt(GameLoad._BEST_MERGE, 1000000);
            Menu();
            string[] all = Rows().Select(Id).ToArray();
            string mine = Id(Rows()[0]);
            // Records every other quest id as claimed, so that after the reload only this row
            // remains: state 1, index 0, column 2.
            PlayerPrefs.SetString(GameLoad._QUEST, string.Join(",", all.Where(id => id != mine)));
            Menu();
            string row = Assert.Single(Rows());
            Assert.StartsWith("1-0-2-" + mine + "-", row);
            int coin = int.Parse(row.Split('-')[4]);

            Assert.True(Driver.Click("Quest/0/0/0/0"));
            // Claiming appends ",id" to the stored list and pays the row's coin. A second click is
            // refused and pays nothing.
            Assert.Contains("," + mine, PlayerPrefs.GetString(GameLoad._QUEST));
            Assert.Equal(coin, PlayerPrefs.GetInt(GameLoad._COIN));
            Assert.Equal("You receive " + coin + " coin!", Play.Get<Text>("Popup/Notify").text);
            Assert.True(Driver.Find("Popup/Notify").activeSelf);
            Assert.Equal("" + coin, Play.Get<Text>("Popup/Top/Coin").text);
            Assert.Equal("tabBg2", Play.Get<Image>("Quest/0/0/0").sprite.name);
            Assert.False(Driver.Click("Quest/0/0/0/0"));
            Assert.Equal(coin, PlayerPrefs.GetInt(GameLoad._COIN));

            // After a reload the claimed quest is gone, and Quest/2 shows once no rows are left.
            Menu();
            Assert.Empty(Rows());
            Assert.True(Driver.Find("Quest/2").activeSelf);
            Play.NoErrors();
        }

        [Fact]
        public void AQuestNotReachedOffersItsModeAndYesLoadsIt()
        {
            Play.Start();
            // The first puzzle quest: its mode, 1, is not msce's starting value.
            int r = Array.FindIndex(Rows(), row => row.Split('-')[2] == "1");
            // The click opens the confirm popup, sets msce to the quest's mode, and pauses play
            // without paying or recording anything. No resumes play.
            Assert.True(Driver.Click("Quest/0/0/" + r + "/0"));
            Assert.Equal(1, PopupCtr2.instan.msce);
            Assert.True(Driver.Find("Popup/XacNhan").activeSelf);
            Assert.False(GameLoad.onPlay);
            Assert.Equal(0, PlayerPrefs.GetInt(GameLoad._COIN));
            Assert.Equal("", PlayerPrefs.GetString(GameLoad._QUEST));
            Assert.True(Driver.Click("Popup/XacNhan/No"));
            Assert.True(GameLoad.onPlay);
            Assert.True(Driver.Click("Quest/0/0/" + r + "/0"));
            Assert.True(Driver.Find("Popup/XacNhan").activeSelf);
            Assert.True(Driver.Click("Popup/XacNhan/Yes"));
            Driver.Wait(0.1f);
            Assert.Equal("GamePuzzle", Play.SceneName);
            Play.NoErrors();
        }

        [Fact]
        public void ReadyMeansBestReachesTargetClaimedAreLeftOutAndReadyRowsComeFirst()
        {
            Play.Start();
            // Best merge 2000, the given _STATUSEASY value and m1 claimed: p1 and m2 are expected
            // ready and first, m1 is absent, and the other 14 follow in a fixed order.
            PlayerPrefs.SetInt(GameLoad._BEST_MERGE, 2000);
            PlayerPrefs.SetString(GameLoad._STATUSEASY, "3,2,0");
            PlayerPrefs.SetString(GameLoad._QUEST, "m1");
            Menu();
            string[] rows = Rows();
            Assert.Equal("p1 m2 e1 t1 l1 x1 e2 p2 t2 l2 x2 e3 p3 m3 t3 l3", string.Join(" ", rows.Select(Id)));
            Assert.Equal("1 1" + string.Concat(Enumerable.Repeat(" 0", 14)), string.Join(" ", rows.Select(r => r.Split('-')[0])));
            // Row 1 (m2) is ready and drawn with tabBg1; row 2 is not ready and its button shows
            // tabBt0.
            Assert.Equal("tabBg1", Play.Get<Image>("Quest/0/0/1").sprite.name);
            Assert.Equal("tabBt0", Play.Get<Image>("Quest/0/0/2/0").sprite.name);
            Assert.Equal("Get 2000 score \n in game block merge", Play.Get<Text>("Quest/0/0/1/1").text);
            Assert.False(Driver.Find("Quest/2").activeSelf);
            Play.NoErrors();
        }
    }
}
