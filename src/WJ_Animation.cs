/*
 * Frame-by-frame sprite animation on a UISprite. Start turns frames into seconds per frame. Update
 * swaps the sprite to clipName_index each time that interval passes. Play restarts the cycle and
 * Stop halts it.
 */
using UnityEngine;

public class WJ_Animation : MonoBehaviour {
	
	
	private UISprite mSprite;
	
	public int frames = 15;
	
	private float rate;
	private float mDelta;
	private int mIndex;
	
	public int animClipFrameCount = 10;
	
	private bool isPlay;
	private string mAnimClipName;
	
	public string clipName = string.Empty;
	
	void Start () {
		rate = frames > 0 ? 1f / frames : 0f ;
		mSprite = GetComponent<UISprite>();
		if (clipName != string.Empty) 
		{
			Play(clipName);	
		}	
	}
	
	
	void Update () 
	{
		if(isPlay){
			mDelta += Time.deltaTime;
			if (rate < mDelta)
			{
				mDelta = rate > 0f ? mDelta - rate : 0f;
				// The index wraps to 0 at animClipFrameCount; with 10, frames _0 to _9 repeat.
				mIndex = ++mIndex >= animClipFrameCount ? 0 : mIndex;
				mSprite.spriteName = mAnimClipName + "_" + mIndex;
				mSprite.MakePixelPerfect();
			}
		}
	}
	
	public void Play( string animClipName ){
		isPlay = true;
		mIndex = 0;
		mAnimClipName = animClipName;
		mSprite.spriteName = mAnimClipName + "_" + mIndex;
		mSprite.MakePixelPerfect();
	}
	

	public void Stop(){
		isPlay = false;
	}
	
	
	
}
