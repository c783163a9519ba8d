/*
 * One card in the soldier row, holding its widgets and hero id; a yellow background marks it
 * selected, and a tint marks it locked.
 */
using UnityEngine;

public class Soldier_Item : MonoBehaviour {
		public AllSoldierNames M_SoldierNames {
				get;
				set;
		}
		
		public Icon mIcon;
		public UISprite background;
		public UILabel label_Count;
		public UILabel label_CoolTime;
		public UIFilledSprite coolSprite;
		
		public void  Locked (Color tempColor)
		{
				mIcon.icon.color = tempColor;
		}
		public void  CancelLocked ()
		{
				mIcon.icon.color = Color.white;
		}
		public void  Check ()
		{
				background.spriteName = "background_yellow";
		}
		public void  CancelCheck ()
		{
				// When deselected, Soldiers_100 to Soldiers_102 get a purple background and every
				// other id gets blue.
				if (M_SoldierNames == AllSoldierNames.Soldiers_100 || M_SoldierNames == AllSoldierNames.Soldiers_101 || M_SoldierNames == AllSoldierNames.Soldiers_102)
						background.spriteName = "background_purple";
				else
						background.spriteName = "background_blue";
		}
}
