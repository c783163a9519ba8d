using Xunit;

namespace Game.Tests
{
	/// <summary>Scene StartGame: play as guest, register, sign in, in local and server mode.</summary>
	public class AccountTests
	{
		[Fact]
		public void SignInChecksTheNameRuleBeforeAnythingElse()
		{
			using (Play game = new Play())
			{
				Assert.True(game.WaitFor(() => game.Scene == "StartGame"));
				game.Do("type label_UserName ab!", "type label_Password secret1", "click Button_SignIn_SecondPanel");
				Assert.Contains("text=\"Use 4 to 12 letters or digits\"", game.Show("label_Warning_UserName_secondPanel"));
				Assert.Equal("StartGame", game.Scene);
			}
		}
	}
}
