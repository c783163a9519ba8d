using UnityEngine;

namespace Player
{
	/// <summary>The hero book (scene HeroBookScene, opened from the village's menu): a carousel of the
	/// heroes, the centred one's name, kind, description and skills (a skill's detail on a tap), and the
	/// button back to the village.</summary>
	public static partial class Scenes
	{
		/// <summary>The heroes the book shows: those the game has rows for.</summary>
		static readonly string[] BookHeroes = { "Hero004" };

		static void HeroBookScene()
		{
			GameObject ui = UIRoot();
			HeroBookScript book = Script<HeroBookScript>(ui, "HeroBookScript");
			GameObject go = book.gameObject;
			UIPanel panel = Script<UIPanel>(go, "mPanel");
			book.mGrid = Child(panel.gameObject, "mGrid");
			book.mGrid.AddComponent<MyGrid>();
			book.mGrid.AddComponent<MyCenterOnChild>();
			for (int i = 0; i < BookHeroes.Length; i++)
			{
				HeroBookItemScript item = Script<HeroBookItemScript>(book.mGrid, BookHeroes[i]);
				item.SetItemInfo(BookHeroes[i]);
				item.transform.localPosition = new Vector3(300f * i, 0f, 0f);
			}
			book.mLblName = Label(go, "mLblName");
			book.mLblIntro = Label(go, "mLblIntro");
			book.mIconType = Script<UISprite>(go, "mIconType");
			SkillDetail detail = Script<SkillDetail>(go, "mSkillDetailPanel");
			detail.mName = Label(detail.gameObject, "mName");
			detail.mCoolDown = Label(detail.gameObject, "mCoolDown");
			detail.mDesc = Label(detail.gameObject, "mDesc");
			book.mSkillDetailPanel = detail.gameObject;
			book.mSkills = new SkillItemScript[4];
			for (int i = 0; i < book.mSkills.Length; i++)
			{
				book.mSkills[i] = Script<SkillItemScript>(go, "mSkill_" + i);
				book.mSkills[i].gameObject.AddComponent<BoxCollider>();
				book.mSkills[i].skillDetailForm = detail;
			}
			Button(go, book, "OnBtnCloseClick");
		}
	}
}
