/*
 * Shows lock state by switching the OK sprite between its gray and green frames, looked up by
 * name.
 */
using UnityEngine;

public class BuildingButton : MonoBehaviour
{
	public tk2dSprite button_OK_Sprite;

	public void Lock()
	{
		button_OK_Sprite.spriteId = button_OK_Sprite.GetSpriteIdByName("Yes_gray");
	}

	public void UnLock()
	{
		button_OK_Sprite.spriteId = button_OK_Sprite.GetSpriteIdByName("Yes_green");
	}
}
