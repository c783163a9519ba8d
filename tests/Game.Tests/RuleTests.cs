using System;
using System.Collections;
using System.IO;
using LitJson;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The rules the jobs rest on, through the game's own classes in a fresh engine world.</summary>
	public class RuleTests
	{
		[Theory]
		[InlineData("abcd", true)]
		[InlineData("Ab12cd34EF56", true)]
		[InlineData("abc", false)]
		[InlineData("abcdefghijklm", false)]
		[InlineData("ab_cd", false)]
		[InlineData("名字名字", false)]
		public void AccountNamesAndPasswordsAreFourToTwelveLettersOrDigits(string text, bool allowed)
		{
			// The accepted set is four to twelve ASCII letters or digits. Three and thirteen
			// characters sit just outside the bounds, and an underscore or non-Latin letters fail
			// whatever the length.
			Assert.Equal(allowed, WJ_Math.Checkout_String_MeetTheRequirements(text));
		}

		/// <summary>
		/// There is no server here: the reply goes straight into the connection's handler as an
		/// extension-response event. "cmd" names the reply and "params" carries its data.
		/// </summary>
		static void Reply(Connection connection, string cmd, SFSObject data)
		{
			Hashtable args = new Hashtable();
			args["cmd"] = cmd;
			args["params"] = data;
			connection.Extension_Response(new BaseEvent(SFSEvent.EXTENSION_RESPONSE, args));
		}

		static Connection AccountConnection()
		{
			// Start from a fresh world and an empty config so that rows and flags from earlier
			// tests cannot leak in. Only the two error rows the account replies show are loaded.
			Fixtures.World();
			Config.Clear();
			Config.SetString("Text_UI10411", "{\"tReverseId\":\"UI10411\",\"tMessage\":\"taken\",\"tChineseMessage\":\"-\"}");
			Config.SetString("Text_UI10412", "{\"tReverseId\":\"UI10412\",\"tMessage\":\"failed\",\"tChineseMessage\":\"-\"}");
			Connection connection = new GameObject("AccountConnection").AddComponent<Connection>();
			connection.connectionType = Connection.ConnectionType.Account;
			return connection;
		}

		[Fact]
		public void ASignInReplySignsInOrSaysWhyNot()
		{
			Connection connection = AccountConnection();
			SFSObject refused = new SFSObject();
			refused.PutInt("result", 404);
			refused.PutUtfString("balanceIp", "127.0.0.1");
			// Map's flags are static and outlive a test, so they are reset before the reply that
			// should set them.
			Map.IsLoginSuccess = false;
			Map.IsAccountError = false;
			// Result 404 is a refusal. Sign-in stays off, the account-error flag is raised, and
			// the UI10412 message becomes the error text.
			Reply(connection, "loginResp", refused);
			Assert.False(Map.IsLoginSuccess);
			Assert.True(Map.IsAccountError);
			Assert.Equal("failed", Map.RequestErrorText);

			SFSObject accepted = new SFSObject();
			accepted.PutInt("result", 200);
			accepted.PutUtfString("balanceIp", "127.0.0.2");
			// With IsAccountLogin on, a 200 reply signs in, takes the reply's balanceIp as the
			// connection URL and stores "Yes" for auto-login.
			Map.IsAccountLogin = true;
			Reply(connection, "loginResp", accepted);
			Assert.True(Map.IsLoginSuccess);
			Assert.Equal("127.0.0.2", connection.URL);
			Assert.Equal("Yes", PlayerPrefs.GetString("IsAutoLogin"));
		}

		[Fact]
		public void ARegisterReplyForATakenNameIsAnError()
		{
			Connection connection = AccountConnection();
			SFSObject taken = new SFSObject();
			// Result 304 means the name is taken, and the error text comes from UI10411.
			taken.PutInt("result", 304);
			Map.IsAccountRegisterSuccess = false;
			Map.IsAccountRegisterError = false;
			Reply(connection, "registNormalResp", taken);
			Assert.True(Map.IsAccountRegisterError);
			Assert.False(Map.IsAccountRegisterSuccess);
			Assert.Equal("taken", Map.RequestErrorText);
		}

		[Fact]
		public void AFailedUserArgumentRequestIsAskedAgain()
		{
			Connection connection = AccountConnection();
			SFSObject failed = new SFSObject();
			// This result is a string, not a number. REQUEST_FAILED clears the requesting flag
			// without marking the load finished, so the request can be sent again.
			failed.PutUtfString("result", "REQUEST_FAILED");
			Map.IsLoadUserArgumentInfoFinish = false;
			Map.IsUserArgumentRequesting = true;
			Reply(connection, "getUserArgumentResp", failed);
			Assert.False(Map.IsUserArgumentRequesting);
			Assert.False(Map.IsLoadUserArgumentInfoFinish);
		}

		[Fact]
		public void ABuffLastsItsDurationAndScalesWithItsLevel()
		{
			Fixtures.World();
			Hero004 hero = new GameObject("Hero004").AddComponent<Hero004>();
			BuffStruct rage = new BuffStruct();
			rage.id = BuffType.Buff1002;
			rage.damageFactor = 1.0f;
			rage.lvUp = 0.1f;
			rage.duration = 2f;
			// The damage factor at level 3 is 1.0 + 0.1 × (3 − 1) = 1.2. The speed factor is left
			// at 1.
			hero.AddBuff(rage, 3);
			Buff1002 buff = hero.GetComponent<Buff1002>();
			float damage = 1f, speed = 1f;
			buff.GetDamageBuffFactor(ref damage);
			buff.GetSpeedBuffFactor(ref speed);
			Assert.Equal(1.2f, damage, 3);
			Assert.Equal(1f, speed, 3);

			Engine.Run(1.5f);
			Assert.True(hero.GetComponent<Buff1002>() != null);
			// Adding the buff again at 1.5 s restarts its 2 s duration. It is still there at 3 s
			// and gone by 4 s, where without the restart it would have ended at 2 s.
			hero.AddBuff(rage, 3);
			Engine.Run(1.5f);
			Assert.True(hero.GetComponent<Buff1002>() != null);
			Engine.Run(1f);
			Assert.True(hero.GetComponent<Buff1002>() == null);
		}

		[Fact]
		public void AThreePointTweenGoesFromToMidThenToTo()
		{
			Fixtures.World();
			TweenScaleEx tween = new GameObject("pop").AddComponent<TweenScaleEx>();
			tween.from = Vector3.zero;
			tween.mid = new Vector3(2, 2, 2);
			tween.to = Vector3.one;
			tween.duration = 1f;
			// With a mid point, the first half runs from to mid and the second half runs mid to
			// to. At 0.25 the scale is halfway to 2, which is 1; at 0.75 it is halfway from 2 back
			// to 1, which is 1.5.
			tween.Sample(0.25f, false);
			Assert.Equal(new Vector3(1, 1, 1), tween.transform.localScale);
			tween.Sample(0.5f, false);
			Assert.Equal(new Vector3(2, 2, 2), tween.transform.localScale);
			tween.Sample(0.75f, false);
			Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), tween.transform.localScale);

			// Run past its duration, the tween rests on to and disables itself.
			tween.Play(true);
			Engine.Run(1.5f);
			Assert.Equal(Vector3.one, tween.transform.localScale);
			Assert.False(tween.enabled);
		}

		[Fact]
		public void TheNamesThatServeAsKeysMatchTheirRowsAndClasses()
		{
			string resources = Path.Combine(AppContext.BaseDirectory, "Resources");
			JsonData tips = JsonMapper.ToObject(File.ReadAllText(Path.Combine(resources, "UITips.txt")))["data"];
			System.Collections.Generic.HashSet<string> rows = new System.Collections.Generic.HashSet<string>();
			// Every TextID except Empty is looked up by its name as a tReverseId, so each one
			// needs a row in UITips.
			for (int i = 0; i < tips.Count; i++) rows.Add((string)tips[i]["tReverseId"]);
			foreach (TextID id in Enum.GetValues(typeof(TextID)))
				if (id != TextID.Empty) Assert.Contains(id.ToString(), rows);

			// A buff's id names the component added for it, so every BuffType except None must
			// name a class derived from BuffBase.
			foreach (BuffType buff in Enum.GetValues(typeof(BuffType)))
				if (buff != BuffType.None) Assert.True(typeof(BuffBase).IsAssignableFrom(Engine.FindComponentType(buff.ToString())), buff.ToString());

			string pools = File.ReadAllText(Path.Combine(resources, "ObjectPools.txt"));
			// This is a plain text search, so each key must be written in ObjectPools exactly as
			// "Key":"name", with no spaces.
			foreach (CollectionType key in Enum.GetValues(typeof(CollectionType)))
				Assert.Contains("\"Key\":\"" + key + "\"", pools);
		}
	}
}
