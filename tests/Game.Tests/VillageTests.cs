/*
 * Drives the running game through the Play harness to check how a player enters and leaves the
 * village. Most tests start a returning guest, wait for the village by polling what is shown, then
 * act through Do commands and check the scene name, player prefs and shown objects. The quit test
 * instead starts fresh and waits for the title. Each Play is disposed at the end of its using
 * block, so tests share no state, and every assertion reports game.Errors as its message.
 */
using System;
using System.IO;
using Xunit;

namespace Game.Tests
{
	/// <summary>Entering the game: Loading, then MainLogic shows the village; the account panel, the
	/// background rule, the server-error popup and the quit dialog.</summary>
	public class VillageTests
	{
		[Fact]
		public void WithTheTutorialDoneTheVillageComesFromTheServer()
		{
			using (Play game = Play.Returning())
			{
				// The tips are checked before the player name appears, while the Loading scene is
				// still up.
				Assert.True(game.WaitFor(() => game.Show("loadingTips").Contains("text=\"Tip ")), game.Errors);
				Assert.Equal("Loading", game.Scene);
				Assert.True(game.WaitFor(() => game.Show("label_PlayerName").Contains("Chief")), game.Errors);
				Assert.Equal("No", game.Prefs("SaveLocal"));
				Assert.Contains("text=\"1\"", game.Show("label_Level"));
				Assert.True(game.WaitFor(() => game.Show("Town_0") != ""), game.Errors);
				// Polls the user file in the save folder until it holds the Town entry, since the
				// file can lag behind what is shown.
				Assert.True(game.WaitFor(() => File.ReadAllText(Play.UserFile(game.SaveFolder)).Contains("Town_,Town")));
				Assert.True(game.Errors == "", game.Errors);
			}
		}

		[Fact]
		public void AGuestBindsAnAccountFromTheAccountPanelAndLogsOut()
		{
			using (Play game = Play.Returning())
			{
				Assert.True(game.WaitFor(() => game.Show("label_PlayerName").Contains("Chief")), game.Errors);
				game.Do("click Button_Account");
				// An empty Show means hidden, so a guest has no log-out button until an account is
				// bound.
				Assert.Equal("", game.Show("Button_LogOut"));
				game.Do("type label_UserName_threePanel alice1", "type label_Password_threePanel secret1",
					"type label_Password_Again_threePanel secret1", "click Button_OK", "wait 1");
				Assert.Equal("alice1", game.Prefs("UserName"));
				Assert.Equal("No", game.Prefs("IsGuestLogin"));
				Assert.Equal("", game.Show("threePanel"));

				game.Do("click Button_Account", "click Button_LogOut", "click Button_OK_LogOut");
				Assert.True(game.WaitFor(() => game.Scene == "StartGame"), game.Errors);
				Assert.Equal("", game.Prefs("UserName"));
			}
		}

		[Fact]
		public void AMinuteInTheBackgroundGoesBackToTheTitle()
		{
			using (Play game = Play.Returning())
			{
				Assert.True(game.WaitFor(() => game.Show("label_PlayerName").Contains("Chief")), game.Errors);
				// A short pause and resume keeps MainLogic; only the stored background time
				// matters.
				game.Do("pause", "resume", "wait 1");
				Assert.Equal("MainLogic", game.Scene);
				game.Do("pause");
				// The minute passes while the game is away.
				game.Invoke("UnityEngine.PlayerPrefs", "SetString", "EnterBackgroundTime", DateTime.Now.AddSeconds(-61).ToString());
				game.Do("resume");
				Assert.True(game.WaitFor(() => game.Scene == "StartGame"), game.Errors);
			}
		}

		[Fact]
		public void WhenTheServerIsGoneTheErrorPopupsOkGoesBackToTheTitle()
		{
			using (Play game = Play.Returning())
			{
				Assert.True(game.WaitFor(() => game.Show("label_PlayerName").Contains("Chief")), game.Errors);
				game.StopServer();
				// The wait is raised to 120 seconds because the popup comes only after the
				// connection times out.
				Assert.True(game.WaitFor(() => game.Show("warningPanel") != "", 120f), game.Errors);
				Assert.Contains("text=\"Connection to the server timed out\"", game.Show("label_Text"));
				game.Do("click Button_Ok_Warning");
				Assert.True(game.WaitFor(() => game.Scene == "StartGame"), game.Errors);
			}
		}

		[Fact]
		public void TheQuitDialogsOkQuitsTheGame()
		{
			using (Play game = new Play())
			{
				Assert.True(game.WaitFor(() => game.Scene == "StartGame"), game.Errors);
				game.Do("click DebugManager Button_Exit_Ok");
				// The quit is read from QuitRequested rather than from the process ending.
				Assert.True((bool)game.Static("UnityEngine.Engine", "QuitRequested"));
			}
		}
	}
}
