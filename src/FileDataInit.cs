/*
 * Fills the Config store from JSON text assets in Resources, one asset per frame, and raises
 * IsInitFinish when done so that First.Update can go on. It first makes sure three empty save
 * files exist, in the data folder or, on Android and iOS, in the persistent data folder. Each JSON
 * record is stored back as its own JSON string, under a key taken from one of its fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.IO;

public class FileDataInit : MonoBehaviour {
	public static FileDataInit self;
	
	public string[] txtNames;
	public bool IsInitFinish { get; set; }
	
	void Awake () {
		self = this;
		IsInitFinish = false;
	}
	
	public IEnumerator InitConfigInfo () {
		string path = Application.dataPath;
		if (Application.platform == RuntimePlatform.Android 
			|| Application.platform == RuntimePlatform.IPhonePlayer) {
			path = Application.persistentDataPath;
		}
		
		// Only missing files are created and existing ones are left untouched; each creation costs
		// one frame.
		if (!File.Exists(path + "/Map.txt")) {
			File.CreateText(path + "/Map.txt").Close();
			yield return null;
		}
		
		if (!File.Exists(path + "/TrainQueue.txt")) {
			File.CreateText(path + "/TrainQueue.txt").Close();
			yield return null;
		}
		
		if (!File.Exists(path + "/Barracks.txt")) {
			File.CreateText(path + "/Barracks.txt").Close();
			yield return null;
		}
		
		// Clear the Config information !
		Config.Clear();
		
		// Init the info of the all Buildings !
		string saveData = null;
		for (int i = 0; i != txtNames.Length; i ++) {
			// Each txtNames entry has the form "asset,field". The part before the comma names the
			// asset under JsonData/, and the part after names the field whose trimmed value keys
			// each record.
			TextAsset txt = Resources.Load("JsonData/" + txtNames[i].Substring(0, txtNames[i].IndexOf(','))) as TextAsset;
			saveData = txt.text;
			JsonData jd = JsonMapper.ToObject<JsonData>(txt.text);
			JsonData jdArray = jd["data"];
			for (var j = 0; j != jdArray.Count; j ++) {
				saveData = JsonMapper.ToJson(jdArray[j]);
				
				Config.SetString(((string)jdArray[j][txtNames[i].Substring(txtNames[i].IndexOf(',') + 1)]).Trim(), saveData);
			}
			
			saveData = null;
			Resources.UnloadAsset(txt);		// Unload the Resources use the 'Resources.Load'
			
			yield return null;
		}
		
		// Init the roles housing space info !
		for (var i = 0; i < 6; i ++) {
			var tempLevel_1Data = Config.GetString((AllSoldierNames)((byte)i) + "_1");
			var jd = JsonMapper.ToObject<JsonData>(tempLevel_1Data);
			Config.SetString((AllSoldierNames)((byte)i) + "_Space", ((int)jd["sHousingSpace"]).ToString());
			Config.SetString((AllSoldierNames)((byte)i) + "_TrainTime", ((int)jd["sTrainingTime"]).ToString());
		}
		yield return null;
		
		// Init Treasure info let LuckDraw
		TextAsset txt1 = Resources.Load("Treasure") as TextAsset;
		saveData = txt1.text;
		JsonData jd4 = JsonMapper.ToObject<JsonData>(saveData);
		JsonData jdArray4 = jd4["data"];
		for (var i = 0; i != jdArray4.Count; i ++) {
			saveData = JsonMapper.ToJson(jdArray4[i]);

			// Treasure records get an _Info suffix, Loading records no affix and UITips records a
			// Text_ prefix, all in the one Config key space.
			Config.SetString(((string)jdArray4[i]["tReverseId"]).Trim() + "_Info", saveData);
		}
		
		saveData = null;
		Resources.UnloadAsset(txt1);		// Unload the Resources use the 'Resources.Load'
		yield return null;
		
		// Init Loading's Map info !
		txt1 = Resources.Load("Loading") as TextAsset;
		saveData = txt1.text;
		JsonData jd6 = JsonMapper.ToObject<JsonData>(saveData);
		JsonData jdArray6 = jd6["data"];
		for (var i = 0; i != jdArray6.Count; i ++) {
			saveData = JsonMapper.ToJson(jdArray6[i]);

			Config.SetString(((string)jdArray6[i]["tReverseId"]).Trim(), saveData);
		}
		
		saveData = null;
		Resources.UnloadAsset(txt1);		// Unload the Resources use the 'Resources.Load'
		yield return null;

		// Init the UITips File Data
		txt1 = Resources.Load("UITips") as TextAsset;
		saveData = txt1.text;
		JsonData jd8 = JsonMapper.ToObject<JsonData>(saveData);
		JsonData jdArray8 = jd8["data"];
		for (var i = 0; i != jdArray8.Count; i ++) {
			saveData = JsonMapper.ToJson(jdArray8[i]);

			Config.SetString("Text_" + ((string)jdArray8[i]["tReverseId"]).Trim(), saveData);
		}
		
		saveData = null;
		Resources.UnloadAsset(txt1);		// Unload the Resources use the 'Resources.Load'
		yield return null;

		// Init the directory info
		ObjectPools.self.ReadDirectoryData();		
		yield return null;
		
		// Init is Finish
		IsInitFinish = true;
	}
}
