/*
 * Slides a button between its starting position and the local position of mTargetTransform while
 * fading its icon and label together. Start records both positions, so mTargetTransform must be
 * set before Start runs. Show or Hide sets the fade direction, the starting alpha and the goal
 * position, then raises mStart. Update then steps alpha and position each frame until alpha passes
 * 1 or 0, snaps both to their end values and stops.
 */
using UnityEngine;

public class ButtonAnimation : MonoBehaviour {

	public UISprite mIcon;
	public UILabel mText;
	public Transform mTargetTransform;
	public float speed = 1000f;

	private Vector3 mOriginPosition;
	private Vector3 mHidePosition;
	private Vector3 mTargetPosition;
	
	private float AlphaSpeed = 15f;
	
	private int mDir = -1;
	private float mAlpha = 0;

	private bool mStart = false;

	// Use this for initialization
	void Start () {
		mOriginPosition = transform.localPosition;
		mHidePosition = mTargetTransform.localPosition;
	
	}

	void Update()
	{
        if(!mStart || mTargetTransform == null) return;

        // With AlphaSpeed 15, alpha crosses from 0 to 1 in about 0.067 s, and at speed 1000 the
        // button moves about 67 units in that time. Any distance still left is covered by the snap
        // to mTargetPosition below.
        mAlpha += Time.deltaTime * mDir  * AlphaSpeed;


        transform.localPosition = Vector3.MoveTowards(transform.localPosition, mTargetPosition, Time.deltaTime * speed);

        mIcon.color = new Color(mIcon.color.r, mIcon.color.g, mIcon.color.b, mAlpha);
        mText.color = new Color(mText.color.r, mText.color.g, mText.color.b, mAlpha);

        // Either end stops the animation, so Show ends on full alpha at the origin and Hide ends
        // on zero alpha at the hide position.
        if(mAlpha >= 1)        
        {
            mIcon.color = new Color(mIcon.color.r, mIcon.color.g, mIcon.color.b, 1f);
            mText.color = new Color(mText.color.r, mText.color.g, mText.color.b, 1f);                                    
            transform.localPosition = mTargetPosition; 
            mStart = false;
        }
        else if(mAlpha <= 0)
        {
            mIcon.color = new Color(mIcon.color.r, mIcon.color.g, mIcon.color.b, 0f);
            mText.color = new Color(mText.color.r, mText.color.g, mText.color.b, 0f);                                    
            transform.localPosition = mTargetPosition; 
            mStart = false;
        }

	}

    public void Show()
    {
        if(mIcon == null) return;
        
        mDir = 1;
        mAlpha = 0;
        mTargetPosition = mOriginPosition;
        mStart = true;
    }

    public void Hide()
    {
        if(mIcon == null) return;
        
        mDir = -1;
        mAlpha = 1;
        mTargetPosition = mHidePosition;
        mStart = true;
    }
}
