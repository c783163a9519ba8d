/*
 * Opens the info panel for the soldier type whose index ends this object's name, e.g.
 * Button_Info_3.
 */
using UnityEngine;

public class Item_Button_Info : MonoBehaviour {
	public ToolsManagers toolsManagers;

	void ResquestShowInfos() {
		AllSoldierNames mSoldierName = (AllSoldierNames)(int.Parse(gameObject.name.Substring(gameObject.name.LastIndexOf('_') + 1)));
		
		toolsManagers.ShowSoliderInfos(mSoldierName);
	}
}
