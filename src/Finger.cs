/*
 * Runs a repeating three-ring pulse. While IsPlay is true, Update gives the small, middle and big
 * rings a timed stage each. When a stage ends, that ring's sprite is made transparent, its tween
 * plays, and the next stage starts; the big stage hands back to the small one. Setting IsPlay true
 * restarts the cycle and shows every object, and setting it false hides them.
 */
using UnityEngine;

public class Finger : MonoBehaviour {
	
	/// <summary>
	/// Assigned in Awake so other code can reach the instance; a second Finger would overwrite it.
	/// </summary>
	[HideInInspector]
	public static Finger self;
	
	public GameObject icon;
	
	public UIButtonTween circle_Small;
	public UIButtonTween circle_Middle;
	public UIButtonTween circle_Big;
	
	public float duration = 0.3f;
	
	public UISprite circle_Small_Icon;
	public UISprite circle_Middle_Icon;
	public UISprite circle_Big_Icon;
	
	private bool isPlay;
	private bool isCircle_Small;
	private bool isCircle_Middle;
	private bool isCircle_Big;
	
	private float curTime_Circle_Small;
	private float curTime_Circle_Middle;
	private float curTime_Circle_Big;
	
	/// <summary>
	/// Setting true always restarts at the small stage with all three sprites transparent, so
	/// toggling mid-cycle never resumes a half-finished stage.
	/// </summary>
	public bool IsPlay{ 
		get{ return isPlay; }
		set{
			this.isPlay = value;
			if(this.isPlay){
				this.curTime_Circle_Small = 0f;
				this.isCircle_Small = true;
				this.isCircle_Middle = false;
				this.isCircle_Big = false;
				this.HideAllCircle();
				this.circle_Small_Icon.gameObject.SetActiveRecursively(true);
				this.circle_Middle_Icon.gameObject.SetActiveRecursively(true);
				this.circle_Big_Icon.gameObject.SetActiveRecursively(true);
				this.icon.SetActiveRecursively(true);
			}
			else{
				this.HideAllCircle();
				this.circle_Small_Icon.gameObject.SetActiveRecursively(false);
				this.circle_Middle_Icon.gameObject.SetActiveRecursively(false);
				this.circle_Big_Icon.gameObject.SetActiveRecursively(false);
				this.icon.SetActiveRecursively(false);
			}
		}
	}
	
	void Awake(){
		self = this;
	}
	
	/// <summary>
	/// The checks run in order within one frame, so when the small or middle stage ends, the next
	/// stage counts that same frame's deltaTime. With duration 0.3 a full cycle takes about 0.3 +
	/// 0.3 + 0.5 = 1.1 seconds.
	/// </summary>
	void Update(){
		if(this.isPlay){
			if(this.isCircle_Small){
				this.curTime_Circle_Small += Time.deltaTime;
				if(this.curTime_Circle_Small >= duration){
					this.isCircle_Small = false;
					this.isCircle_Middle = true;
					this.circle_Small_Icon.color = new Color(255f, 255f, 255f, 0f);
					this.circle_Small.Play(true);
					this.curTime_Circle_Middle = 0f;
				}
			}
			if(this.isCircle_Middle){
				this.curTime_Circle_Middle += Time.deltaTime;
				if(this.curTime_Circle_Middle >= duration){
					this.isCircle_Middle = false;
					this.isCircle_Big = true;
					this.circle_Middle_Icon.color = new Color(255f, 255f, 255f, 0f);
					this.circle_Middle.Play(true);
					this.curTime_Circle_Big = 0f;
				}
			}
			if(this.isCircle_Big){
				this.curTime_Circle_Big += Time.deltaTime;
				if(this.curTime_Circle_Big >= duration + 0.2f){
					this.isCircle_Big = false;
					this.isCircle_Small = true;
					this.circle_Big_Icon.color = new Color(255f, 255f, 255f, 0f);
					this.circle_Big.Play(true);
					this.curTime_Circle_Small = 0f;
				}
			}
		}
	}
	
	/// <summary>
	/// Only the alpha is zeroed; the sprite objects stay active.
	/// </summary>
	private void HideAllCircle(){
		this.circle_Small_Icon.color = new Color(255f, 255f, 255f, 0f);
		this.circle_Middle_Icon.color = new Color(255f, 255f, 255f, 0f);
		this.circle_Big_Icon.color = new Color(255f, 255f, 255f, 0f);
	}
}
