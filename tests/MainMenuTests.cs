/*
 * Drives the main menu through the Game helpers and checks where each choice leads. Without a
 * save, the single-player line loads the game scene and stores NewGame under the StartCommand
 * preference, while Continue stores Load. With a save, the single-player line first opens one
 * ContinueWindow, and its No button closes the window and leaves the menu lines clickable.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MainMenuTests
    {
        [Fact]
        public void SingleGameWithoutSaveStartsANewWorld()
        {
            Game.Start();
            Assert.Equal("SINGLE PLAYER", Game.Find("MainMenu/Lines/SingleGame").GetComponent<Text>().text);
            // Without a save the menu has no Continue line at all.
            Assert.Null(GameObject.Find("Continue"));

            Game.Click("MainMenu/Lines/SingleGame");

            Assert.Equal(Host.Scenes.GameScene, Engine.activeScene);
            Assert.Equal("NewGame", PlayerPrefs.GetString("StartCommand"));
        }

        [Fact]
        public void SingleGameOverASaveAsksFirstAndCancelKeepsTheMenu()
        {
            Game.Start(withSave: true);
            Assert.NotNull(Game.Find("MainMenu/Lines/Continue"));

            Game.Click("MainMenu/Lines/SingleGame");
            Game.Find("MainMenu/ContinueWindow");
            // A second click on the line while the window is up must not open a second window.
            Game.Click("MainMenu/Lines/SingleGame");
            Assert.Single(Object.FindObjectsOfType<ContinueWindow>());

            Game.Click("MainMenu/ContinueWindow/No");

            Assert.Empty(Object.FindObjectsOfType<ContinueWindow>());
            Assert.Equal("MainMenu", Engine.activeScene);
            Assert.True(MainMenuLine.clickable);
        }

        [Fact]
        public void ContinueLoadsTheSave()
        {
            Game.Start(withSave: true);

            Game.Click("MainMenu/Lines/Continue");

            Assert.Equal(Host.Scenes.GameScene, Engine.activeScene);
            Assert.Equal("Load", PlayerPrefs.GetString("StartCommand"));
        }
    }
}
