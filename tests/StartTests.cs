/*
 * Starts the game and checks that scene zero opens the Menu scene with default stored settings, a
 * zero coin label and play enabled. It then stores a coin count, reloads scene zero and checks
 * that the count and the Menu scene survive the reload. Dispose ends play after the test.
 */
using System;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : IDisposable
    {
        public void Dispose() => Play.End();

        [Fact]
        public void SceneZeroPreparesTheGameAndOpensTheMenu()
        {
            Play.Start();
            Assert.Equal("Menu", Play.SceneName);
            Assert.Equal("0", PlayerPrefs.GetString(GameLoad._STATUSEASY));
            Assert.Equal(3, PlayerPrefs.GetInt(GameLoad._SOUND));
            Assert.Equal("0", Play.Get<UnityEngine.UI.Text>("Popup/Top/Coin").text);
            Assert.True(GameLoad.onPlay);
            Assert.Equal(3, PlayerPrefs.GetInt(GameLoad._BOMB_TRIGON));
            // The value 40 is written before the reload so that a reset of stored values on load
            // would show up as a changed coin count.
            PlayerPrefs.SetInt(GameLoad._COIN, 40);
            PlayerLoop.LoadScene(0);
            Driver.Wait(0.5f);
            Assert.Equal(40, PlayerPrefs.GetInt(GameLoad._COIN));
            Assert.Equal("Menu", Play.SceneName);
            Play.NoErrors();
        }
    }
}
