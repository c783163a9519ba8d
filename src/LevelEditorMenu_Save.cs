using UnityEngine;
using System.IO;
using System.Text;
using System.Collections;

public partial class LevelEditorMenu
{
	#region save
	//保存关卡：英雄信息写入TempLevel.txt，再把TempLevel.txt写入关卡文件
	/// <summary>
	/// Writes the heroes of the standing hero houses into TempLevel.txt, drops the heroes of the
	/// deleted houses and the empty lines, and writes the result both back to TempLevel.txt and to
	/// Resources/Level/&lt;label_LevelId&gt;.txt, the level Editor_Script copied from (or the id
	/// picked in the save panel for a new level).
	/// </summary>
	private IEnumerator Save()
	{
		foreach (string houseObjectId in heroHouseInfoDictionary.Keys)
		{
			SaveHeroInfoToLocal(houseObjectId);
			yield return null;
		}

		string filePath = Application.dataPath;
		// The temp file lives where SaveHeroInfoToLocal and LevelEditor keep it; the level files
		// are read by Editor_Script from dataPath.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			filePath = Application.persistentDataPath;
		}
		string levelFilePath = Application.dataPath + "/Resources/Level/" + label_LevelId.text + ".txt";

		bool isSuccess = true;
		try
		{
			readLines.Clear();
			string line = null;
			using (StreamReader sr = File.OpenText(filePath + "/TempLevel.txt"))
			{
				while ((line = sr.ReadLine()) != null)
				{
					// A removed building leaves an empty line; a deleted hero house leaves its
					// hero's line, whose head is the hero uid.
					if (line == string.Empty || heroInfoDeleteList.Contains(line.Substring(0, line.IndexOf('{'))))
					{
						continue;
					}
					readLines.Add(line);
				}
			}

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i != readLines.Count; i++)
			{
				sb.AppendLine(readLines[i]);
			}
			writeData = sb.ToString();

			File.WriteAllText(filePath + "/TempLevel.txt", writeData);
			File.WriteAllText(levelFilePath, writeData);
			heroInfoDeleteList.Clear();
		}
		catch (IOException e)
		{
			Debug.LogWarning("LevelEditorMenu | Save | Error : " + levelFilePath + " | " + e.Message);
			isSuccess = false;
		}

		label_Warning.text = isSuccess ? warning_Success : warning_Failed;
		savePanel.SetActiveRecursively(false);

		dontTouch.active = false;
		isSaving = false;
	}
	#endregion
}
