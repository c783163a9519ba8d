/*
 * Instantiates prefabs by name from Resources/ObjectPools, using a name-to-path directory read
 * from the ObjectPools text asset, where each line is a JSON object with Key and Value.
 * SaveDirectoryData appends entries in the same format to the asset's source file.
 * ReadDirectoryData must run before GetNeedObject, and it sets IsReadFinish when done.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.IO;
using LitJson;

public class ObjectPools : MonoBehaviour
{
	public static ObjectPools self;
	//切换场景是否销毁
	public bool isDestroyInChangeScene = false;

	//预存对象池
	private Dictionary<string, GameObject> objPools = new Dictionary<string, GameObject>();
	//目录存放池
	private Dictionary<string, string> objPoolsDirectorys = new Dictionary<string, string>();
	public Dictionary<string, GameObject> ObjPools
	{
		get
		{
			return objPools;
		}
	}

	public bool IsReadFinish
	{
		get;
		set;
	}

	void Awake()
	{
		self = this;
		// Kept across scene loads unless isDestroyInChangeScene is set in the inspector.
		if (!isDestroyInChangeScene)
		{
			DontDestroyOnLoad(gameObject);
		}

	}

	public GameObject GetNeedObject(string objName)
	{
		try
		{
			// An unknown name throws from the directory lookup and is caught below, so callers get
			// null plus an error log.
			return Instantiate(Resources.Load("ObjectPools/" + objPoolsDirectorys[objName])) as GameObject;
		}
		catch (Exception e)
		{
			string errorTxt = e.ToString();
		
			Debug.LogError("Line 53 ---< " + gameObject.name + " >--- | objName : " + objName + "\n Send Error : errorTxt : " + errorTxt);

			return null;
		}

	}


	/// <summary>
	/// 存对象目录表
	/// </summary>
	private void SaveDirectoryData()
	{
		// The true argument appends, so saving twice writes each entry twice.
		using (StreamWriter mWriter = new StreamWriter(Application.dataPath + "/Resources/ObjectPools.txt", true))
		{
			StringBuilder sb;
			JsonWriter writer;

			foreach (string key in objPoolsDirectorys.Keys)
			{
                sb = new StringBuilder();
                writer = new JsonWriter(sb);
				writer.WriteObjectStart();
                    writer.WritePropertyName("Key"); writer.Write(key);
                    writer.WritePropertyName("Value"); writer.Write(objPoolsDirectorys[key]);
				writer.WriteObjectEnd();
				
				mWriter.WriteLine(sb.ToString());
			}
		}
	}

	/// <summary>
	/// 读取对象目录表
	/// </summary>
	public void ReadDirectoryData()
	{
		//从文本中读数据
		TextAsset textData = Resources.Load("ObjectPools") as TextAsset;
		string dataText = textData.text;
		
		char[] charSplit = { '\n', '\r' };
		// Splits on both line-break characters and drops empty entries, so CRLF files and blank
		// lines leave only the JSON lines.
		string[] dataLineText = dataText.Split(charSplit, System.StringSplitOptions.RemoveEmptyEntries);
		
		for (int i = 0; i != dataLineText.Length; i++)
		{
			JsonData temp = JsonMapper.ToObject<JsonData>(dataLineText[i]);
			
			// Add throws on a key that is already present, so each name may appear once and
			// reading the same data a second time throws.
			objPoolsDirectorys.Add((string)temp["Key"], (string)temp["Value"]);
		}

		IsReadFinish = true;
	}
}
