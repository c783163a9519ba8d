/*
 * Central audio player kept across scene loads: one AudioSource plays background music, and two
 * effect channels, soundEffect and heroEffect, are each fed by a short batching queue. Play
 * methods build a Resources path, reuse or load the clip through the shared Map.HideSoundClipPools
 * cache, and add it to the channel's dictionary keyed by path, so repeated requests in one batch
 * play once. Each addition restarts a 0.01 s timer in Update; when the timer expires, a coroutine
 * plays the queued clips one per frame and then clears the queue. Update also sends a heartbeat
 * request every 60 s while IsHeartBeatTime is true.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

#region 配置结构体

/// <summary>
/// Per-hero clip file names under Musics/Hero/&lt;action&gt;/, picked by matching the enum name's
/// text; volume is passed to PlayOneShot as the volume scale.
/// </summary>
[System.Serializable]
public class HeroSound
{
	//关键字名
	public AllSoldierNames name;
	//攻击音效名
	public string clipName_Attack;
	//技能音效名
	public string clipName_Skill;
	//死亡音效名
	public string clipName_Dead;
	//音量大小
	public int volume;
}

/// <summary>
/// Per-soldier clip names under Musics/Soldiers/, with the volume scale used on the heroEffect
/// channel.
/// </summary>
[System.Serializable]
public class SoldierSound
{
	//关键字名
	public AllSoldierNames name;
	//攻击音效名
	public string clipName_Attack;
	//死亡音效名
	public string clipName_Dead;
	//音量大小
	public int volume;
}

/// <summary>
/// Per-building attack clip name under Musics/Buildings/; these clips play at volume_SoundEffect.
/// </summary>
[System.Serializable]
public class DefenseBuildingSound
{
	//关键字名
	public AllBuildingName name;
	//攻击音效名
	public string clipName_Attack;
	public int volume;
}

#endregion

public class MusicManagers : MonoBehaviour
{
	//单件
	public static MusicManagers self;
	#region 声音源
	//背景音乐源
	private AudioSource mSource;
	//音效源
	public AudioSource soundEffect;
	//英雄音效源
	public AudioSource heroEffect;

	private AudioSource tempHeroEffect;
	#endregion

	#region 背景音乐
	public AudioClip villageClip;
	public float volume_Village = 1.0f;

	public AudioClip battleClip;
	public float volume_Battle = 1.0f;

	public AudioClip findClip;
	public float volume_Find = 1.0f;
	#endregion

#region 特殊音效
	//是否处于心跳状态
	private bool isHeartBeatTime = false;
	//心跳间隔时间
	private float duration_HeartBeatTime = 60.0f;
	//当前计时
	private float curTime_HeartBeatTime = 0.0f;
#endregion

	public bool IsPlayEffect
	{
		get
		{
			// Reads the source's own state, independent of the queue flags below.
			return soundEffect.isPlaying;
		}
	}

	public bool IsHeartBeatTime
	{
		get
		{
			return isHeartBeatTime;
		}
		set
		{
			isHeartBeatTime = value;
		}
	}

	#region 音效
	public float volume_SoundEffect = 1.0f;
	[SerializeField]public HeroSound[] mHeroSoundArray;
	[SerializeField]public SoldierSound[] mSoldierSoundArray;
	[SerializeField]public DefenseBuildingSound[] mDefenseBuildingSoundArray;

	public bool isPlayHeroSound; 

	private HeroSound mHeroSound;
	private SoldierSound mSoldiersSound;
	private DefenseBuildingSound mDefenseBuildingSound;

	private AudioClip mClip;
	private AudioClip mHeroClip;
	private AudioClip tempClip;

	public float volume_ResourceEffect = 1.0f;


#region 音效源播放排序
	
	//音效源Play排序字典
	private Dictionary<string, AudioClip> delayPlayDic_SoundEffect = new Dictionary<string, AudioClip>();
	/// <summary>
	/// Quiet period after the last queued request before the batch plays; each new key resets the
	/// timer.
	/// </summary>
	private float duration_SoundEffect = 0.01f;
	private float curTime_SoundEffect = 0;
	private bool isDelay_SoundEffect = false;
	/// <summary>
	/// True while the coroutine is playing a batch; Play methods drop requests then, which also
	/// keeps the dictionary unchanged while it is being enumerated.
	/// </summary>
	private bool isPlay_SoundEffect = false;
	//英雄音效源Play排序字典
	private Dictionary<string, HeroSoundInfo> delayPlayDic_heroEffect = new Dictionary<string, HeroSoundInfo>();
	private HeroSoundInfo mHeroSoundInfo;
	private float duration_heroEffect = 0.01f;
	private float curTime_heroEffect = 0;
	private bool isDelay_heroEffect = false;
	private bool isPlay_heroEffect = false;

	/// <summary>
	/// Keeps each queued clip with its own volume, since hero and soldier entries share one
	/// channel.
	/// </summary>
	public class HeroSoundInfo
	{
		public AudioClip clip;
		public float volume;
	}
#endregion


#endregion

	private void Awake()
	{
		self = this;

		// Background music uses the AudioSource on this object; the effect sources are assigned in
		// the inspector.
		mSource = gameObject.GetComponent<AudioSource>();

		// Keeps the player and its queues alive across scene loads.
		DontDestroyOnLoad(gameObject);

		if (mSource == null)
		{
			Debug.LogWarning("Line 18 ---< " + gameObject.name + " >--- | Warning : AudioSource == null !");
		}
	}
	private void Update()
	{
#region 心跳状态
		if (isHeartBeatTime)
		{
			curTime_HeartBeatTime += Time.deltaTime;

			// The time must strictly exceed 60 s, and the timer then restarts from zero rather
			// than carrying the overshoot.
			if (curTime_HeartBeatTime > duration_HeartBeatTime)
			{
				// Sends the heartbeat through Map.LogicConnection with three fixed string
				// arguments.
				Map.LogicConnection.SendMessageToSFX("HeartBeat", "HeartBeat", "heartBeatsReq");

				curTime_HeartBeatTime = 0.0f;
			}
		}
#endregion

#region 音效播放序列
		if (isDelay_SoundEffect)
		{
			curTime_SoundEffect += Time.deltaTime;

			if (curTime_SoundEffect >= duration_SoundEffect)
			{
				// The flag is cleared before starting the coroutine so the same batch is not
				// started again on later frames.
				isDelay_SoundEffect = false;
				curTime_SoundEffect = 0.0f;
				StartCoroutine(DelayPlay_SoundEffect());
			}
		}

		if (isDelay_heroEffect)
		{
			curTime_heroEffect += Time.deltaTime;

			if (curTime_heroEffect >= duration_heroEffect)
			{
				isDelay_heroEffect = false;
				curTime_heroEffect = 0.0f;
				StartCoroutine(DelayPlay_HeroEffect());
			}
		}

#endregion
	}


#region 播放背景音乐
	public void PlayVillage()
	{
		// Assigning a clip and calling Play restarts the track from the beginning even if it was
		// already playing.
		mSource.clip = villageClip;
		mSource.volume = volume_Village;
		mSource.Play();
	}

	public void PlayBattle()
	{
		mSource.clip = battleClip;
		mSource.volume = volume_Battle;
		mSource.Play();
	}

	public void PlayFind()
	{
		mSource.clip = findClip;
		mSource.volume = volume_Find;
		mSource.Play();
	}
#endregion





#region 播放音效！
	/// <summary>
	/// 播放音效（有序循环播放，播出只是个概念，真正功能是通过ClipName字符串的关键字辨认实现）
	/// </summary>
	public void PlayCollectGolds()
	{
		// Requests arriving while a batch is playing are dropped, not deferred.
		if (isPlay_SoundEffect)
		{
			return;
		}

		// The cache is keyed by the full Resources path, so each clip is loaded from Resources at
		// most once across all callers.
		if (Map.HideSoundClipPools.TryGetValue(@"Musics/Other/CollectionGolds", out mClip) == false)
		{
			//角色音效播放
			mClip = Resources.Load(@"Musics/Other/CollectionGolds") as AudioClip;

			Map.HideSoundClipPools.Add(@"Musics/Other/CollectionGolds", mClip);
		}

		// Adds the clip to the batch unless this path is already queued, and restarts the 0.01 s
		// timer.
		SetDelayPlayDic_SoundEffect(@"Musics/Other/CollectionGolds", mClip);
	}

	/// <summary>
	/// 播放音效（有序循环播放，播出只是个概念，真正功能是通过ClipName字符串的关键字辨认实现）
	/// </summary>
	public void PlayCollectElixirs()
	{
		if (isPlay_SoundEffect)
		{
			return;
		}

		if (Map.HideSoundClipPools.TryGetValue(@"Musics/Other/CollectionElixirs", out mClip) == false)
		{
			//角色音效播放
			mClip = Resources.Load(@"Musics/Other/CollectionElixirs") as AudioClip;

			Map.HideSoundClipPools.Add(@"Musics/Other/CollectionElixirs", mClip);
		}

		SetDelayPlayDic_SoundEffect(@"Musics/Other/CollectionElixirs", mClip);
	}

	/// <summary>
	/// 播放音效（有序循环播放，播出只是个概念，真正功能是通过ClipName字符串的关键字辨认实现）
	/// </summary>
	public void PlaySelectBuilding()
	{
		if (isPlay_SoundEffect)
		{
			return;
		}

		if (Map.HideSoundClipPools.TryGetValue(@"Musics/Other/SelectBuilding", out mClip) == false)
		{
			//角色音效播放
			mClip = Resources.Load(@"Musics/Other/SelectBuilding") as AudioClip;

			Map.HideSoundClipPools.Add(@"Musics/Other/SelectBuilding", mClip);
		}

		SetDelayPlayDic_SoundEffect(@"Musics/Other/SelectBuilding", mClip);
	}

	/// <summary>
	/// 播放音效（有序循环播放，播出只是个概念，真正功能是通过ClipName字符串的关键字辨认实现）
	/// </summary>
	public void PlayBuildingDead()
	{
		if (isPlay_SoundEffect)
		{
			return;
		}

		if (Map.HideSoundClipPools.TryGetValue(@"Musics/Other/BuildingDestroy", out mClip) == false)
		{
			//角色音效播放
			mClip = Resources.Load(@"Musics/Other/BuildingDestroy") as AudioClip;

			Map.HideSoundClipPools.Add(@"Musics/Other/BuildingDestroy", mClip);
		}

		SetDelayPlayDic_SoundEffect(@"Musics/Other/BuildingDestroy", mClip);
	}

	public void PlayAttackBuilding()
	{

	}

	/// <summary>
	/// 播放音效（有序循环播放，播出只是个概念，真正功能是通过ClipName字符串的关键字辨认实现）
	/// </summary>
	public void PlayBattleWin()
	{
		if (isPlay_SoundEffect)
		{
			return;
		}

		if (Map.HideSoundClipPools.TryGetValue(@"Musics/Other/Won", out mClip) == false)
		{
			//角色音效播放
			mClip = Resources.Load(@"Musics/Other/Won") as AudioClip;

			Map.HideSoundClipPools.Add(@"Musics/Other/Won", mClip);
		}

		SetDelayPlayDic_SoundEffect(@"Musics/Other/Won", mClip);
	}

	/// <summary>
	/// 播放音效（有序循环播放，播出只是个概念，真正功能是通过ClipName字符串的关键字辨认实现）
	/// </summary>
	public void PlayMove()
	{
		if (isPlay_SoundEffect)
		{
			return;
		}

		if (Map.HideSoundClipPools.TryGetValue(@"Musics/Other/MoveBuilding", out mClip) == false)
		{
			//角色音效播放
			mClip = Resources.Load(@"Musics/Other/MoveBuilding") as AudioClip;

			Map.HideSoundClipPools.Add(@"Musics/Other/MoveBuilding", mClip);
		}

		SetDelayPlayDic_SoundEffect(@"Musics/Other/MoveBuilding", mClip);
	}

	public void PlayPutDown_OK()
	{
		if (isPlay_SoundEffect)
		{
			return;
		}

		if (Map.HideSoundClipPools.TryGetValue(@"Musics/Other/PutDown_OK", out mClip) == false)
		{
			//角色音效播放
			mClip = Resources.Load(@"Musics/Other/PutDown_OK") as AudioClip;

			Map.HideSoundClipPools.Add(@"Musics/Other/PutDown_OK", mClip);
		}

		SetDelayPlayDic_SoundEffect(@"Musics/Other/PutDown_OK", mClip);
	}

	public void PlayPutDown_NO()
	{
		if (isPlay_SoundEffect)
		{
			return;
		}

		if (Map.HideSoundClipPools.TryGetValue(@"Musics/Other/PutDown_NO", out mClip) == false)
		{
			//角色音效播放
			mClip = Resources.Load(@"Musics/Other/PutDown_NO") as AudioClip;

			Map.HideSoundClipPools.Add(@"Musics/Other/PutDown_NO", mClip);
		}

		SetDelayPlayDic_SoundEffect(@"Musics/Other/PutDown_NO", mClip);
	}

	public void PlayWorkerSound()
	{
		if (isPlay_SoundEffect)
		{
			return;
		}

		if (Map.HideSoundClipPools.TryGetValue(@"Musics/Other/worker", out mClip) == false)
		{
			//角色音效播放
			mClip = Resources.Load(@"Musics/Other/worker") as AudioClip;
			
			Map.HideSoundClipPools.Add(@"Musics/Other/worker", mClip);
		}
		
		SetDelayPlayDic_SoundEffect(@"Musics/Other/worker", mClip);
	}

	/// <summary>
	/// 播放音效（有序循环播放，播出只是个概念，真正功能是通过ClipName字符串的关键字辨认实现）
	/// </summary>
	public void PlayHeroSound(string heroName, string action)
	{
		// Shares isPlay_heroEffect with PlaySoldiersSound, since both queue on the heroEffect
		// channel.
		if (isPlay_heroEffect)
		{
			return;
		}

		mHeroSound = GetHeroSound(heroName);

		string ClipName = string.Empty;

		// The action also names a subfolder: Skill with clip name x becomes the path
		// Musics/Hero/Skill/x.
		switch (action)
		{
			case "Attack":
				ClipName = action + "/" + mHeroSound.clipName_Attack; 
				break;
			case "Skill":
				ClipName = action + "/" + mHeroSound.clipName_Skill; 
				break;
			case "Dead":
				ClipName = action + "/" + mHeroSound.clipName_Dead; 
				break;
		}

		// When isPlayHeroSound is false the hero request ends here, with nothing loaded or queued.
		if (isPlayHeroSound)
		{
			if (Map.HideSoundClipPools.TryGetValue(@"Musics/Hero/" + ClipName, out mHeroClip) == false)
			{
				//角色音效播放
				mHeroClip = Resources.Load(@"Musics/Hero/" + ClipName) as AudioClip;
				
				Map.HideSoundClipPools.Add(@"Musics/Hero/" + ClipName, mHeroClip);
			}
			
			SetDelayPlayDic_HeroEffect(@"Musics/Hero/" + ClipName, mHeroClip, mHeroSound.volume);
		}
	}

	private HeroSound GetHeroSound(string name)
	{
		// Linear scan comparing the given name with each entry's enum name as text; the first
		// match wins, and no match logs a warning and returns null.
		for (int i = 0; i != mHeroSoundArray.Length; i++)
		{
			if (name.Equals(mHeroSoundArray[i].name.ToString()))
			{
				return mHeroSoundArray[i];
			}
		}

		Debug.LogWarning("Line 214 ---< " + gameObject.name + " >--- | Error : Method < GetHeroSound() > | mHeroSound = null!");

		return null;
	}

	/// <summary>
	/// 播放音效（有序循环播放，播出只是个概念，真正功能是通过ClipName字符串的关键字辨认实现）
	/// </summary>
	public void PlaySoldiersSound(string soldierName, string action)
	{
		if (isPlay_heroEffect)
		{
			return;
		}

		mSoldiersSound = GetSoldiersSound(soldierName);

		string ClipName = string.Empty;

		// Unlike hero clips, soldier clips sit directly under Musics/Soldiers/ with no action
		// subfolder.
		switch (action)
		{
			case "Attack":
				ClipName = mSoldiersSound.clipName_Attack; 
				break;
			case "Dead":
				ClipName = mSoldiersSound.clipName_Dead; 
				break;
		}


		if (Map.HideSoundClipPools.TryGetValue(@"Musics/Soldiers/" + ClipName, out mHeroClip) == false)
		{
			//角色音效播放
			mHeroClip = Resources.Load(@"Musics/Soldiers/" + ClipName) as AudioClip;
			
			Map.HideSoundClipPools.Add(@"Musics/Soldiers/" + ClipName, mHeroClip);
		}
		
		// Soldier sounds go to the hero channel with the entry's own volume.
		SetDelayPlayDic_HeroEffect(@"Musics/Soldiers/" + ClipName, mHeroClip, mSoldiersSound.volume);
	}

	/// <summary>
	/// Same scan as GetHeroSound, over the soldier array.
	/// </summary>
	private SoldierSound GetSoldiersSound(string name)
	{
		for (int i = 0; i != mSoldierSoundArray.Length; i++)
		{
			if (name.Equals(mSoldierSoundArray[i].name.ToString()))
			{
				return mSoldierSoundArray[i];
			}
		}

		Debug.LogWarning("Line 426 ---< " + gameObject.name + " >--- | Error : Method < GetSoldiersSound() > | mSoldierSound = null!");

		return null;
	}

	public void PlayDefenseBuildingSound(string buildingName, string action)
	{
		// Building sounds use the general effect channel and its guard, not the hero one.
		if (isPlay_SoundEffect)
		{
			return;
		}

		mDefenseBuildingSound = GetDefenseBuildingSound(buildingName);

		string ClipName = string.Empty;

		// Attack is the only action mapped for buildings.
		switch (action)
		{
			case "Attack":
				ClipName = mDefenseBuildingSound.clipName_Attack; 
				break;
		}

		if (Map.HideSoundClipPools.TryGetValue(@"Musics/Buildings/" + ClipName, out mClip) == false)
		{
			//角色音效播放
			mClip = Resources.Load(@"Musics/Buildings/" + ClipName) as AudioClip;

			Map.HideSoundClipPools.Add("Musics/Buildings/" + ClipName, mClip);
		}

		SetDelayPlayDic_SoundEffect(@"Musics/Buildings/" + ClipName, mClip);
	}

	private DefenseBuildingSound GetDefenseBuildingSound(string name)
	{
		for (int i = 0; i != mDefenseBuildingSoundArray.Length; i++)
		{
			if (name.Equals(mDefenseBuildingSoundArray[i].name.ToString()))
			{
				return mDefenseBuildingSoundArray[i];
			}
		}

		Debug.LogWarning("Line 275 ---< " + gameObject.name + " >--- | Error : Method < GetDefenseBuildingSound() > | mDefenseBuildingSound = null!");
		
		return null;
	}

	#region 音效源播放排序功能
	//设置排序序列
	private void SetDelayPlayDic_SoundEffect(string key, AudioClip clip)
	{
		// A key that is already queued is ignored and does not restart the timer; tempClip only
		// receives the TryGetValue result.
		if (delayPlayDic_SoundEffect.TryGetValue(key, out tempClip) == false)
		{
			delayPlayDic_SoundEffect.Add(key, clip);
			isDelay_SoundEffect = true;
			curTime_SoundEffect = 0;
		}
	}
	//逐个播出
	private IEnumerator DelayPlay_SoundEffect()
	{
		isPlay_SoundEffect = true;

		// Plays one clip per frame, so a batch of three spans four yields before
		// isPlay_SoundEffect is cleared.
		foreach (string key in delayPlayDic_SoundEffect.Keys)
		{
			// PlayOneShot lets clips overlap on one source, each scaled by volume_SoundEffect.
			soundEffect.PlayOneShot(delayPlayDic_SoundEffect[key], volume_SoundEffect);
			yield return null;
		}

		// Cleared only after the loop finishes, because changing a dictionary during foreach would
		// throw.
		delayPlayDic_SoundEffect.Clear();

		yield return null;

		isPlay_SoundEffect = false;
	}

	private void SetDelayPlayDic_HeroEffect(string key, AudioClip clip, float volume)
	{
		// Same dedupe rule as the effect queue; mHeroSoundInfo is reused as scratch for the lookup
		// and for the new entry.
		if (delayPlayDic_heroEffect.TryGetValue(key, out mHeroSoundInfo) == false)
		{
			mHeroSoundInfo = new HeroSoundInfo();
			mHeroSoundInfo.clip = clip;
			mHeroSoundInfo.volume = volume;

			delayPlayDic_heroEffect.Add(key, mHeroSoundInfo);
			isDelay_heroEffect = true;
			curTime_heroEffect = 0;
		}
	}
	//逐个播出
	private IEnumerator DelayPlay_HeroEffect()
	{
		isPlay_heroEffect = true;

		foreach (string key in delayPlayDic_heroEffect.Keys)
		{
			// Each entry plays with the volume stored when it was queued.
			heroEffect.PlayOneShot(delayPlayDic_heroEffect[key].clip, delayPlayDic_heroEffect[key].volume);
			yield return null;
		}

		delayPlayDic_heroEffect.Clear();

		yield return null;

		isPlay_heroEffect = false;
	}

	#endregion

#endregion

	public void StopSoundEffect()
	{
		// Stops the effect source only; queued entries and the busy flag are left as they are.
		soundEffect.Stop();
	}

	public void Stop()
	{
		// Stops background music only.
		mSource.Stop();
	}

	void OnDestroy()
	{
	}


}
