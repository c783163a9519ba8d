/*
 * Drives the game through Play from the First scene to StartGame and checks each account path by
 * clicking and typing into its panels, then reading what the panels show, the stored prefs and the
 * save files. AtStartGame builds the Play and waits for StartGame. Tests that need a second start
 * pass the first run's SaveFolder back in, so the second run loads what the first stored. In
 * server mode the server keeps its users.json under the save folder, and StopServer lets a test
 * see how a sign-in ends when nothing answers.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
	/// <summary>Scenes First and StartGame: the version gate, play as guest, register, sign in, in local and
	/// server mode.</summary>
	public class AccountTests
	{
		static Play AtStartGame(bool online = false, string saveFolder = null)
		{
			Play game = new Play(online, saveFolder);
			// With no timeout, WaitFor uses Play's own default; game.Errors as the message shows
			// what the game logged if StartGame never comes.
			Assert.True(game.WaitFor(() => game.Scene == "StartGame"), game.Errors);
			// The caller's first command comes one second after StartGame is reached.
			game.Do("wait 1");
			return game;
		}

		/// <summary>Fills the register panel and presses OK.</summary>
		static void Register(Play game, string name, string password)
		{
			// Both password fields get the same text, so the mismatch warning never stops this
			// registration; the closing wait 1 lets the answer land before the caller reads the
			// panels.
			game.Do("click Button_Register", "type label_UserName_threePanel " + name, "type label_Password_threePanel " + password,
				"type label_Password_Again_threePanel " + password, "click Button_OK", "wait 1");
		}

		[Fact]
		public void AServerVersionAboveTheBuildsShowsTheUpgradePanelAndTheGameStaysThere()
		{
			// A serverVersion of 101 is above the build's own, so First shows upgradePanel; the
			// wait 5 then shows that the scene does not move on by itself.
			using (Play game = new Play(online: true, serverVersion: 101))
			{
				Assert.True(game.WaitFor(() => game.Show("upgradePanel") != "", 10f));
				game.Do("wait 5");
				Assert.Equal("First", game.Scene);
				game.Do("click Button_Ok_Upgrade");
				// The OK button opens exactly one URL, read back through Static from the engine's
				// OpenedURLs list.
				Assert.Single((System.Collections.IList)game.Static("UnityEngine.Engine", "OpenedURLs"));
			}
		}

		[Fact]
		public void SignInChecksTheNameRuleBeforeAnythingElse()
		{
			using (Play game = AtStartGame())
			{
				// "ab!" breaks the rule and the password is valid, so the warning can only come
				// from the name; next a valid name with an empty password (typed as "") warns on
				// the password, and neither click leaves StartGame.
				game.Do("type label_UserName ab!", "type label_Password secret1", "click Button_SignIn_SecondPanel");
				Assert.Contains("text=\"Use 4 to 12 letters or digits\"", game.Show("label_Warning_UserName_secondPanel"));
				game.Do("type label_UserName alice1", "type label_Password \"\"", "click Button_SignIn_SecondPanel");
				Assert.Contains("text=\"Cannot be empty\"", game.Show("label_Warning_Password_secondPanel"));
				Assert.Equal("StartGame", game.Scene);
			}
		}

		[Fact]
		public void AGuestPlaysStraightInLocally()
		{
			using (Play game = AtStartGame())
			{
				// Locally the guest needs no server: the village loads with the starting 1500
				// gold, 2500 elixir and 500 gems, and the SaveLocal pref is set to Yes.
				game.Do("click Button_GetGuestUserName");
				Assert.True(game.WaitFor(() => game.Show("label_TotalGolds").Contains("text=\"1500\"")), game.Errors);
				Assert.NotEqual("", game.Show("Town_0"));
				Assert.Contains("text=\"2500\"", game.Show("label_TotalElixirs"));
				Assert.Contains("text=\"500\"", game.Show("label_TotalGems"));
				Assert.Equal("Yes", game.Prefs("SaveLocal"));
			}
		}

		[Fact]
		public void AGuestIsRegisteredAndSignedInOnTheServerAndKeepsTheName()
		{
			string save;
			using (Play game = AtStartGame(online: true))
			{
				// Online, the server hands out the guest name guest1; it is stored as both
				// GuestUserName and CurUserName, and the default user file appears in the save
				// folder.
				game.Do("click Button_GetGuestUserName");
				Assert.True(game.WaitFor(() => game.Scene == "MainLogic"), game.Errors);
				Assert.Equal("guest1", game.Prefs("GuestUserName"));
				Assert.Equal("guest1", game.Prefs("CurUserName"));
				Assert.True(File.Exists(Play.UserFile(game.SaveFolder)));
				save = game.SaveFolder;
			}
			// On the next start the guest leaves the sign-in panel for the title's and signs in; that times out:
			// the title's panel comes back with the error.
			using (Play game = AtStartGame(online: true, saveFolder: save))
			{
				game.Do("click Button_Cancel");
				game.StopServer();
				game.Do("click Button_GetGuestUserName");
				// While the unanswered sign-in waits, the guest button is hidden; the wait allows
				// 120 seconds for the time-out warning.
				Assert.Equal("", game.Show("Button_GetGuestUserName"));
				Assert.True(game.WaitFor(() => game.Show("label_Warning_firstPanel").Contains("timed out"), 120f), game.Errors);
				Assert.NotEqual("", game.Show("Button_GetGuestUserName"));
			}
		}

		[Fact]
		public void ALocalAccountIsKeptAndOnlyItsPasswordSignsIn()
		{
			using (Play game = AtStartGame())
			{
				// The second password differs, so OK marks only the repeat field with X and
				// registers nothing; after it is retyped to match, alice1 is stored and fills the
				// sign-in panel's name.
				game.Do("click Button_Register", "type label_UserName_threePanel alice1", "type label_Password_threePanel secret1",
					"type label_Password_Again_threePanel secret2", "click Button_OK");
				Assert.Contains("text=\"X\"", game.Show("label_Warning_Password_Again_threePanel"));
				game.Do("type label_Password_Again_threePanel secret1", "click Button_OK");
				Assert.Equal("alice1", game.Prefs("UserName"));
				Assert.Contains("text=\"alice1\"", game.Show("label_UserName"));

				// A wrong password warns and stays on StartGame; the right one reaches MainLogic.
				game.Do("type label_Password wrong12", "click Button_SignIn_SecondPanel");
				Assert.Contains("text=\"Wrong user name or password\"", game.Show("label_Warning_secondPanel"));
				game.Do("type label_Password secret1", "click Button_SignIn_SecondPanel");
				Assert.True(game.WaitFor(() => game.Scene == "MainLogic"), game.Errors);
			}
		}

		[Fact]
		public void AnAccountRegisteredOnTheServerSignsInAgainByItselfOnTheNextStart()
		{
			string save;
			using (Play game = AtStartGame(online: true))
			{
				save = game.SaveFolder;
				// Button_SignIn_FirstPanel opens the sign-in panel, from which Register opens the
				// register panel.
				game.Do("click Button_SignIn_FirstPanel");
				Register(game, "alice1", "secret1");
				Assert.Contains("text=\"alice1\"", game.Show("label_UserName"));
				game.Do("type label_Password secret1", "click Button_SignIn_SecondPanel");
				Assert.True(game.WaitFor(() => game.Scene == "MainLogic"), game.Errors);
				Assert.Equal("Yes", game.Prefs("IsAutoLogin"));
			}
			using (Play game = AtStartGame(online: true, saveFolder: save))
			{
				// Because IsAutoLogin is Yes, the second start shows the auto sign-in panel and
				// reaches MainLogic unaided within 20 seconds; in the third start, cancelling it
				// clears the pref to empty and stays on StartGame.
				Assert.NotEqual("", game.Show("secondPanel_AutoSignIn"));
				Assert.True(game.WaitFor(() => game.Scene == "MainLogic", 20f), game.Errors);
			}
			using (Play game = AtStartGame(online: true, saveFolder: save))
			{
				game.Do("click Button_Cancel_AutoSignIn", "wait 4");
				Assert.Equal("StartGame", game.Scene);
				Assert.Equal("", game.Prefs("IsAutoLogin"));
			}
		}

		[Fact]
		public void ATakenNameIsRefusedAndAWrongPasswordDoesNotSignIn()
		{
			string save;
			using (Play game = AtStartGame(online: true))
			{
				save = game.SaveFolder;
				game.Do("click Button_SignIn_FirstPanel");
				Register(game, "alice1", "secret1");
				// Registering alice1 again is refused, so "other12" was never stored; signing in
				// with it fails with the server's "Sign-in failed".
				Register(game, "alice1", "other12");
				Assert.Contains("text=\"User name already exists\"", game.Show("label_Warning_threePanel"));
				game.Do("click Button_Back", "type label_UserName alice1", "type label_Password other12", "click Button_SignIn_SecondPanel", "wait 1");
				Assert.Contains("text=\"Sign-in failed\"", game.Show("label_Warning_secondPanel"));
				Assert.Equal("StartGame", game.Scene);
			}
		}

		[Fact]
		public void AGuestBindsAnAccountWithTheCheckbox()
		{
			string save;
			using (Play game = AtStartGame(online: true))
			{
				save = game.SaveFolder;
				game.Do("click Button_GetGuestUserName");
				Assert.True(game.WaitFor(() => game.Scene == "MainLogic"), game.Errors);
			}
			using (Play game = AtStartGame(online: true, saveFolder: save))
			{
				game.Do("click Button_SignIn_FirstPanel", "click Button_Register");
				// The guest saved in the first run makes the register panel show the bind
				// checkbox. After registering, users.json holds BIND_FINISH, the save's default
				// user file is gone and alice1 has her own.
				Assert.NotEqual("", game.Show("threePanel_Checkbox"));
				game.Do("type label_UserName_threePanel alice1", "type label_Password_threePanel secret1",
					"type label_Password_Again_threePanel secret1", "click Button_OK", "wait 1");
				Assert.Contains("text=\"alice1\"", game.Show("label_UserName"));
				Assert.Contains("BIND_FINISH", File.ReadAllText(Path.Combine(save, "server", "users.json")));
				Assert.False(File.Exists(Play.UserFile(save)));
				Assert.True(File.Exists(Play.UserFile(save, "alice1")));
			}
		}

		[Fact]
		public void CancelAndBackMoveBetweenThePanels()
		{
			using (Play game = AtStartGame(online: true))
			{
				game.Do("click Button_SignIn_FirstPanel");
				// An empty Show means the object is hidden: each forward click hides the previous
				// panel's button, and Back and Cancel bring them back in turn.
				Assert.Equal("", game.Show("Button_GetGuestUserName"));
				game.Do("click Button_Register");
				Assert.Equal("", game.Show("Button_SignIn_SecondPanel"));
				game.Do("click Button_Back");
				Assert.NotEqual("", game.Show("Button_SignIn_SecondPanel"));
				game.Do("click Button_Cancel");
				Assert.NotEqual("", game.Show("Button_GetGuestUserName"));
			}
		}
	}
}
