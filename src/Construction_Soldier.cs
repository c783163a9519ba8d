/*
 * Holds the UI references for one soldier entry: name and number labels, delete button, icon and
 * slot index.
 */
using UnityEngine;

public class Construction_Soldier : MonoBehaviour {
	public UILabel	label_Name;
	public UILabel 	label_Num;	
	public GameObject button_delete;
	public UISprite 	icon;
	public int posIndex;
}
