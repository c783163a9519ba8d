/*
 * Fills a detail panel for one soldier type at a given level from JSON stored in Config under
 * "<name>_<level>". The stat labels come from that level's record. The three fill bars compare it
 * with the record at sTopLevel, read through the same key scheme. Awake publishes the panel
 * through the static self.
 */
using UnityEngine;
using LitJson;

public class SoldiersInfo : MonoBehaviour {
		[HideInInspector]
		public  static SoldiersInfo self;
		public UISprite icon;
		public UILabel label_Title;
		public UILabel label_Level;
		public UILabel label_Description;
		public UILabel label_Damage;
		public UILabel label_DamageName;
		public UILabel label_Life;
		public UILabel label_Cost;
		public UILabel label_FavoriteType;
		public UILabel label_DamageType;
		public UILabel label_TargetType;
		public UILabel label_HouseSpace;
		public UILabel label_TrainTimes;
		public UILabel label_MovementSpeed;
	
		public UIFilledSprite fill_Life;
		public UIFilledSprite fill_Damage;
		public UIFilledSprite fill_Cost;
		public string levelHead;
		public string[] favoriteChinese;
		public string[] targetTypeChinese;
		public string[] attackTypeChinese;
		public string[] damageName;

		void  Awake ()
		{
				self = this;
		}
		
		public void  Init (AllSoldierNames mSolidersName, int level)
		{
				icon.spriteName = "Show_" + mSolidersName.ToString ();
				icon.MakePixelPerfect ();
				// Example: Soldiers_03 at level 2 reads the key "Soldiers_03_2".
				string str = Config.GetString (mSolidersName.ToString () + "_" + level);
				JsonData json = JsonMapper.ToObject<JsonData> (str);
				label_Level.text = LanguageSetting.GetLanguageText (TextID.UI10064) + level.ToString ();
				// 当前等级
				int curLife = (int)json ["sHealth"];
				label_Life.text = curLife.ToString ();
				label_HouseSpace.text = json ["sHousingSpace"].ToString ();
				label_MovementSpeed.text = json ["sMovementSpeed"].ToString ();
				string tempStr = (string)json ["sDamageType"];
				// Recognised values are replaced with localized text; any other value is shown as
				// stored, and the two switches below work the same way.
				switch (tempStr) {
				case "Single":
						tempStr = LanguageSetting.GetLanguageText (TextID.UI10365);
						break;
				case "Area":
						tempStr = LanguageSetting.GetLanguageText (TextID.UI10366);
						break;
				case "None":
						tempStr = LanguageSetting.GetLanguageText (TextID.UI10204);
						break;
				}
				label_DamageType.text = tempStr;
				// Soldiers_07 shows healing per second in place of damage, with its own caption;
				// the value is narrowed to short either way.
				short curDamage = mSolidersName == AllSoldierNames.Soldiers_07 ? (short)(int)json ["sCurePerSecond"] : (short)(int)json ["sDamagePerSecond"];
				label_Damage.text = curDamage.ToString ();
				label_DamageName.text = mSolidersName == AllSoldierNames.Soldiers_07 ? LanguageSetting.GetLanguageText (TextID.UI10367) : LanguageSetting.GetLanguageText (TextID.UI10086);
				int curCost = (int)json ["sTrainingCost"];
				label_Cost.text = curCost.ToString ();
				label_TrainTimes.text = WJ_Math.FormatTime ((int)json ["sTrainingTime"]);
				tempStr = (string)json ["sTargets"];
				switch (tempStr) {
				case "Army":
						tempStr = LanguageSetting.GetLanguageText (TextID.UI10205);
						break;
				case "Air":
						tempStr = LanguageSetting.GetLanguageText (TextID.UI10206);
						break;
				case "All":
						tempStr = LanguageSetting.GetLanguageText (TextID.UI10362);
						break;
				case "None":
						tempStr = LanguageSetting.GetLanguageText (TextID.UI10364);
						break;
				}
				label_TargetType.text = tempStr;
		
				tempStr = (string)json ["sFavoriteTargets"];
				switch (tempStr) {
				case "Any":
						tempStr = LanguageSetting.GetLanguageText (TextID.UI10363);
						break;
				case "Wall":
						tempStr = LanguageSetting.GetLanguageText (TextID.UI10357);
						break;
				case "Resource":
						tempStr = LanguageSetting.GetLanguageText (TextID.UI10025);
						break;
				case "Defenses":
						tempStr = LanguageSetting.GetLanguageText (TextID.UI10028);
						break;
				}
				label_FavoriteType.text = tempStr;
		
		
				// Any language other than English uses the Chinese fields.
				label_Description.text = Map.CurLanguage == Language.English ? (string)json ["sDescribe"] : (string)json ["sChinese"];
				label_Title.text = Map.CurLanguage == Language.English ? (string)json ["sName"] : (string)json ["sChineseName"];

		
				// 顶级情况
				int topLv = (int)json ["sTopLevel"];
				// The top-level record is loaded into the same variables, after all labels are
				// already set from the current level.
				str = Config.GetString (mSolidersName.ToString () + "_" + topLv);
				json = JsonMapper.ToObject<JsonData> (str);
				int topLife = (int)json ["sHealth"];
				int topDamage = mSolidersName == AllSoldierNames.Soldiers_07 ? (short)(int)json ["sCurePerSecond"] : (short)(int)json ["sDamagePerSecond"];
				int topCost = (int)json ["sTrainingCost"];
		
				// Each bar is the current value over the top-level value: health 150 against a top
				// of 600 fills 0.25; a top value of 0 gives an infinite or NaN fill.
				fill_Life.fillAmount = (float)curLife / (float)topLife;
				fill_Damage.fillAmount = (float)(int)curDamage / (float)topDamage;
				fill_Cost.fillAmount = (float)curCost / (float)topCost;
				str = null;
		}
}
