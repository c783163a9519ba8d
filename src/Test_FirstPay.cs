using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Opens the first-purchase window when this object is clicked.
/// </summary>
public class Test_FirstPay : MonoBehaviour 
{

	/// <summary>
	/// Parallel field lists, kept in step by index.
	/// </summary>
	public List<string> keyList = new List<string>();
	public List<string> dataList = new List<string>();
	public List<SubmitDataType> typeList = new List<SubmitDataType>();

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	void OnClick()
	{
		FirstPayForm.self.Open();

	}
}
