using UnityEngine;

namespace Player
{
	/// <summary>The hero book (scene HeroBookScene, opened from the village's menu): a carousel of the
	/// heroes, the centred one's name, kind, description and skills (a skill's detail on a tap), and the
	/// button back to the village.</summary>
	public static partial class Scenes
	{
		static void HeroBookScene()
		{
			GameObject ui = UIRoot();
			HeroBookScript book = Script<HeroBookScript>(ui, "HeroBookScript");
			GameObject go = book.gameObject;
			UIPanel panel = Script<UIPanel>(go, "mPanel");
			book.mGrid = Child(panel.gameObject, "mGrid");
			book.mGrid.AddComponent<MyGrid>();
			book.mGrid.AddComponent<MyCenterOnChild>();
			// Every hero the tables hold (Hero001 to Hero024).
			for (AllSoldierNames hero = AllSoldierNames.Hero001; hero <= AllSoldierNames.Hero024; hero++)
			{
				HeroBookItemScript item = Script<HeroBookItemScript>(book.mGrid, hero.ToString());
				item.SetItemInfo(hero.ToString());
				item.transform.localPosition = new Vector3(300f * (hero - AllSoldierNames.Hero001), 0f, 0f);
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
