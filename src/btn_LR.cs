/*
 * Hides the left or right scroll button when the hero list's scroll bar reaches an end, and shows
 * both buttons in between.
 */
using UnityEngine;

public class Btn_LR : MonoBehaviour {
	public UIScrollBar heroListBar;
	public GameObject btnLeft;
	public GameObject btnRight;
	private float lastScrollValue = -1f;

    // Use this for initialization
    void Start()
    {
		if(heroListBar != null && btnLeft != null && btnRight != null)
		{
			// The handler is registered and run once at once with the current value, but only when
			// all three references are set.
			heroListBar.onChange += OnHeroListBarChanged;
			OnHeroListBarChanged(heroListBar);
		}
    }
	
	private void OnHeroListBarChanged(UIScrollBar sb)
	{
		// An unchanged value is skipped; lastScrollValue starts at -1, so the first call always
		// runs.
		if(sb.scrollValue == lastScrollValue)
		{
			return;
		}
		
		// At an end only that side's button is changed, and the other keeps its last state.
		if(sb.scrollValue < 0.01f)
		{
			btnLeft.SetActiveRecursively(false);
		}
		else if(sb.scrollValue > 0.99f)
		{
			btnRight.SetActiveRecursively(false);
		}
		else
		{
			btnLeft.SetActiveRecursively(true);
			btnRight.SetActiveRecursively(true);
		}
		
		lastScrollValue = sb.scrollValue;
	}
}
