using UnityEngine;

/// <summary>
/// Counts the number shown on its UILabel up or down to a target over duration seconds (a gold or
/// gem total changing). The count starts from the number the label shows.
/// </summary>
public class NumberChange : MonoBehaviour
{
	public float duration = 1f;

	private UILabel mLabel;
	private int beginNum;
	private int targetNum;
	private float curTime;
	private bool isChange;

	void Awake()
	{
		mLabel = GetComponent<UILabel>();
	}

	void Update()
	{
		if (!isChange)
		{
			return;
		}
		curTime += Time.deltaTime;
		float factor = duration > 0f ? Mathf.Clamp01(curTime / duration) : 1f;
		mLabel.text = ((int)(beginNum + (targetNum - beginNum) * factor)).ToString();
		if (factor >= 1f)
		{
			isChange = false;
		}
	}

	public void SetTargetNum(int num)
	{
		// A label that shows no number counts from 0.
		if (!int.TryParse(mLabel.text, out beginNum))
		{
			beginNum = 0;
		}
		targetNum = num;
		curTime = 0f;
		isChange = true;
	}
}
