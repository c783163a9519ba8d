/*
 * Shows a building's name and level text. In Chinese the level word follows the number, e.g. "5" +
 * levelName_ch; in other languages it comes first, e.g. levelName_en + " 5".
 */
using UnityEngine;

public class BuildingNameAndLevelInfo : MonoBehaviour {
	
	public UILabel label_Name;
	public UILabel label_Level;
	
	public string levelName_ch;
	public string levelName_en;
	
	public void Init (string name, string level)
	{
		label_Name.text = name;
		
		if((Language)Map.GetSystemLanuage(Map.IsAutoGetLanuage) == Language.Chinese){
			label_Level.text = level + levelName_ch;
		}else{
			label_Level.text = levelName_en + " " + level;
		}
		
	}
	
}
