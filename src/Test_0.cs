/*
 * Button handlers: the hero-form one copies each UITips JSON entry into Config under Text_ plus
 * its tReverseId, then sends user name, GUID and two integer fields as recruitHeroReq when a logic
 * connection exists; the others open the hero book and first-pay forms.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using LitJson;
public class Test_0 : MonoBehaviour
{
	public UITexture mTexture;

	/// <summary>
	/// Parallel lists: index i of each describes one outgoing field, so all three must stay equal
	/// length; integers travel as strings tagged INT.
	/// </summary>
	public List<string> keyList = new List<string>();
	public List<string> dataList = new List<string>();
	public List<SubmitDataType> typeList = new List<SubmitDataType>();

	void Start()
	{

	}
	
	void Update()
	{

	}

	public void OnBtnHeroFormClick()
	{
		#region 开发提示
		TextAsset ttd = Resources.Load("UITips") as TextAsset;
		string ht = ttd.text;
		JsonData jdt = LitJson.JsonMapper.ToObject<JsonData>(ht);
		JsonData jdt0 = jdt["data"];
		for(int i = 0; i != jdt0.Count; ++i)
		{
			ht = LitJson.JsonMapper.ToJson(jdt0[i]);
			Config.SetString ("Text_" + (string)jdt0[i]["tReverseId"], ht);
		}
		ht = null;
		Resources.UnloadAsset(ttd);
		#endregion

		// Cleared first so a repeated click sends only this click's four fields.
		keyList.Clear();
		dataList.Clear();
		typeList.Clear();
		keyList.Add("userName");
		dataList.Add(PlayerPrefs.GetString("CurUserName"));
		typeList.Add(SubmitDataType.STRING);

		keyList.Add("GUID");
		dataList.Add(Map.GUID);
		typeList.Add(SubmitDataType.STRING);

		keyList.Add("type");
		dataList.Add("1");
		typeList.Add(SubmitDataType.INT);

		keyList.Add("costType");
		dataList.Add("1");
		typeList.Add(SubmitDataType.INT);

		if(Map.LogicConnection != null)
		{
			Map.LogicConnection.SendMessageToSFX(keyList, dataList, typeList, "recruitHeroReq");
		}
	}

	public void OnBtnHeroBookClick()
	{
		Config.SetString("HeroBookList", "Hero010,Hero013,Hero017,Hero020,Hero023,Hero024");
		HeroBookScript.self.Open();
	}

	public void OnBtnFirstPayClick()
	{
		FirstPayForm.self.Open();
	}
}
