/*
 * Sets up a building's image: Init renames, toggles and tags the collider, then places and scales
 * the static sprite, or the animated one if no static sprite is assigned, and warns if neither
 * exists.
 */
using UnityEngine;

public class BuildingImage : MonoBehaviour
{
	//为了获取精灵表所有均匀缩放值和
	public Collider mCollider;
	public tk2dSprite mSprite;
	public tk2dAnimatedSprite mAnimSprite;
	public UIButtonTween uiTween;
	public WJ_TweenColor tweenColor;

	public void Init(string colliderName, bool isShowCollider, Vector3 imagePos, Vector3 imageScale)
	{
		mCollider.name = colliderName;
		mCollider.enabled = isShowCollider;
		mCollider.gameObject.tag = "building";

		if (mSprite != null)
		{
			mSprite.transform.localPosition = imagePos;
			mSprite.scale = imageScale;
		}
		else if (mAnimSprite != null)
		{
			mAnimSprite.transform.localPosition = imagePos;
			mAnimSprite.scale = imageScale;
		}
		else
		{
			Debug.LogWarning("Line 42 ---< " + colliderName + " >--- | Error : mSprite == null && mAnimSprite == null !");
		}
	}
}
