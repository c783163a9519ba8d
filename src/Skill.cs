/*
 * Base component for hero skills. Init loads the skill's JSON config, keyed by the concrete class
 * name through MType, adds up to two FcBase components for fc1 and fc2, and fills two buff slots.
 * UseTheSkill starts UseTheSkillAsync, which begins the cooldown, starts PlaySkillAnim, waits
 * attackDelayTime and then invokes each configured function. Update runs the cooldown timer.
 * Subclasses change behaviour by overriding PlaySkillAnim or UseTheSkillAsync. Awake must run
 * before Init, and Init before any cast.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.Globalization;

public class Skill : MonoBehaviour {
	/// <summary>
	/// Normal, Instant and None are all 0, so Fly takes the next value, 1.
	/// </summary>
	public enum SkillType : byte
	{
		Normal = 0,
		Instant = Normal,
		None = Normal,
		Fly
	};
	
	public SkillType mSkillType = SkillType.Normal;
	
	/// <summary>
	/// damage and addBlood are only stored and forwarded to the function components' Init.
	/// </summary>
	private int damage = 0;
	private int addBlood = 0;

	/// <summary>
	/// These slots are created in Awake. Throughout this code an id of 0 marks a slot as
	/// unconfigured.
	/// </summary>
	protected FcStruct fc1 = null;
	protected FcStruct fc2 = null;
	
	protected BuffStruct buff1 = null;
	protected BuffStruct buff2 = null;
	
	protected ArmyMan mArmyMan = null;
	
	/// <summary>
	/// isCooling is true when the skill is ready: Start and the end of the countdown set it, and a
	/// cast clears it. isStartCd is true while the countdown runs.
	/// </summary>
	protected bool isCooling = false;
	protected bool isStartCd = false;
	private float curTime_StartCd = 0;

	public float attackDelayTime = 0.5f;
	public float recycleAnimTime = 1;
	private int cd;
	
	public string Name
	{
		get;
		set;
	}
	
	public int Level
	{
		get;
		set;
	}
	
	public int TopLevel
	{
		get;
		set;
	}
	
	public bool IsCooling
	{
		get
		{
			return isCooling;
		}
	}
	
	public SkillTriggerType TriggerType
	{
		get;
		set;
	}
	
	public SoldierStatus M_SoldierStatus
	{
		get
		{
			return mArmyMan.M_SoldierStatus;
		}
	}
	
	/// <summary>
	/// Parses the runtime class name into AllSkillType, so each subclass needs an enum member with
	/// exactly its name or Enum.Parse throws. The result also keys the JSON config and the pooled
	/// effect's name.
	/// </summary>
	public AllSkillType MType
	{
		get
		{
			return (AllSkillType)System.Enum.Parse(typeof(AllSkillType), this.GetType().ToString());
		}
	}
	
	/// <summary>
	/// Defenders get Map.AllDefenseArmyMan, and every other status gets Map.AllEnemyArmyMan. This
	/// reads mArmyMan, so it is only valid after Init.
	/// </summary>
	public List<ArmyMan> SelfTargetHumanList
	{
		get
		{
			if (M_SoldierStatus == SoldierStatus.Defense)
			{
				return Map.AllDefenseArmyMan;
			}
			else
			{
				return Map.AllEnemyArmyMan;
			}
		}
	}
	
	void Awake ()
	{
		fc1 = new FcStruct();
		fc2 = new FcStruct();
		buff1 = new BuffStruct();
		buff2 = new BuffStruct();
	}
	
	void Start ()
	{
		isStartCd = false;
		isCooling = true;
	}
	
	/// <summary>
	/// Counts seconds while isStartCd is set. With cd = 3, the skill becomes ready on the first
	/// frame where the accumulated time reaches 3, and the timer then resets to 0.
	/// </summary>
	void Update ()
	{
		if (isStartCd)
		{
			curTime_StartCd += Time.deltaTime;
			if (curTime_StartCd >= cd)
			{
				isStartCd = false;
				isCooling = true;
				curTime_StartCd = 0;
			}
		}
	}
	
	public void Init(int originDamage, int originAddBlood, ArmyMan mArmyMan)
	{
		this.damage = originDamage;
		this.addBlood = originAddBlood;
		this.mArmyMan = mArmyMan;
		// Level comes from Map, not from the JSON.
		Level = Map.GetTheSkillLevel(MType);
		
		string json = Config.GetString(MType.ToString());
		JsonData mJsonData = JsonMapper.ToObject<JsonData>(json);
		
		// The JSON int is narrowed to byte before the enum cast.
		TriggerType = (SkillTriggerType)(byte)(int)mJsonData["triggerType"];
		TopLevel = (int)mJsonData["topLevel"];
		cd = (int)mJsonData["cd"];
		// Language code 0 selects chineseName; any other code selects englishName.
		Name = (byte)Map.GetSystemLanuage (Map.IsAutoGetLanuage) == 0 ? (string)mJsonData["chineseName"] : (string)mJsonData["englishName"];
		
		fc1.id = (FcType)System.Enum.Parse(typeof(FcType), (string)mJsonData["fcId1"]);
		fc1.distance = (int)mJsonData["fc_distance1"];
		fc1.range = (int)mJsonData["fc_range1"];
		// Fractional values are stored as strings and parsed with float.Parse, using the
		// invariant culture.
		fc1.damageFactor = float.Parse((string)mJsonData["fc_damageFactor1"], CultureInfo.InvariantCulture);
		fc1.lvUp = float.Parse((string)mJsonData["fc_lvUp1"], CultureInfo.InvariantCulture);
		fc1.duration = float.Parse((string)mJsonData["fc_duration1"], CultureInfo.InvariantCulture);
		// Id 0 means no function. Otherwise a component is added whose class name equals the enum
		// member's name, resolved with Type.GetType.
		fc1.fuction = ((byte)fc1.id == 0) ? null : gameObject.AddComponent(System.Type.GetType(fc1.id.ToString())) as FcBase;
		if (fc1.fuction != null)
		{
			fc1.fuction.Init(fc1, Level, damage, addBlood, this);
		}
		
		fc2.id = (FcType)System.Enum.Parse(typeof(FcType), (string)mJsonData["fcId2"]);
		fc2.distance = (int)mJsonData["fc_distance2"];
		fc2.range = (int)mJsonData["fc_range2"];
		fc2.damageFactor = float.Parse((string)mJsonData["fc_damageFactor2"], CultureInfo.InvariantCulture);
		fc2.lvUp = float.Parse((string)mJsonData["fc_lvUp2"], CultureInfo.InvariantCulture);
		fc2.duration = float.Parse((string)mJsonData["fc_duration2"], CultureInfo.InvariantCulture);
		fc2.fuction = ((byte)fc2.id == 0) ? null : gameObject.AddComponent(System.Type.GetType(fc2.id.ToString())) as FcBase;
		if (fc2.fuction != null)
		{
			fc2.fuction.Init(fc2, Level, damage, addBlood, this);
		}
		
		buff1.id = (BuffType)System.Enum.Parse(typeof(BuffType), (string)mJsonData["buffId1"]);
		buff1.damageFactor = float.Parse((string)mJsonData["buff_damageFactor1"], CultureInfo.InvariantCulture);
		buff1.lvUp = float.Parse((string)mJsonData["buff_lvUp1"], CultureInfo.InvariantCulture);
		buff1.duration = float.Parse((string)mJsonData["buff_duration1"], CultureInfo.InvariantCulture);
		
		buff2.id = (BuffType)System.Enum.Parse(typeof(BuffType), (string)mJsonData["buffId2"]);
		buff2.damageFactor = float.Parse((string)mJsonData["buff_damageFactor2"], CultureInfo.InvariantCulture);
		buff2.lvUp = float.Parse((string)mJsonData["buff_lvUp2"], CultureInfo.InvariantCulture);
		buff2.duration = float.Parse((string)mJsonData["buff_duration2"], CultureInfo.InvariantCulture);
		
		// Buffs go to fc1 when it is configured, otherwise to fc2, never to both. For example,
		// with fc1 id 0, fc2 set and only buff1 set, fc2.buffList becomes [buff1]. Calling Init
		// again would append the buffs a second time.
		if ((byte)fc1.id != 0)
		{
			if ((byte)buff1.id != 0)
			{
				fc1.buffList.Add(buff1);
			}
			if ((byte)buff2.id != 0)
			{
				fc1.buffList.Add(buff2);
			}
		}
		else if ((byte)fc2.id != 0)
		{
			if ((byte)buff1.id != 0)
			{
				fc2.buffList.Add(buff1);
			}
			if ((byte)buff2.id != 0)
			{
				fc2.buffList.Add(buff2);
			}
		}
		// Hands each function the same FcStruct it received in its Init, now with buffList filled.
		if ((byte)fc1.id != 0)
		{
			fc1.fuction.M_FcStruct = fc1;
		}
		if ((byte)fc2.id != 0)
		{
			fc2.fuction.M_FcStruct = fc2;
		}
	}
	
	/// <summary>
	/// 使用技能
	/// </summary>
	public void UseTheSkill (bool isHuman, ArmyMan targetHuman, ArmyMan targetSelf, ArmyMan attackSelfEnemy, Building targetBuilding, float buffFactor)
	{
		// Runs through a coroutine, so the functions take effect attackDelayTime later, not during
		// this call.
		StartCoroutine(UseTheSkillAsync(isHuman, targetHuman, targetSelf, attackSelfEnemy, targetBuilding, buffFactor));
	}
	
	public void UseTheSkill (bool isHuman, ArmyMan targetHuman, ArmyMan targetSelf, ArmyMan attackSelfEnemy, Building targetBuilding, float buffFactor, string sendInfo)
	{
		// This overload skips the cooldown, the delay and the animation, and invokes the functions
		// immediately.
		if ((byte)fc1.id != 0)
		{
			fc1.fuction.UseTheSkill(isHuman, targetHuman, targetSelf, attackSelfEnemy, targetBuilding, buffFactor);
		}
		if ((byte)fc2.id != 0)
		{
			fc2.fuction.UseTheSkill(isHuman, targetHuman, targetSelf, attackSelfEnemy, targetBuilding, buffFactor);
		}
	}
	/// <summary>
	/// The cooldown starts at cast time, so the cd countdown overlaps attackDelayTime and the
	/// animation.
	/// </summary>
	protected virtual IEnumerator UseTheSkillAsync (bool isHuman, ArmyMan targetHuman, ArmyMan targetSelf, ArmyMan attackSelfEnemy, Building targetBuilding, float buffFactor)
	{
		isStartCd = true;
		isCooling = false;
		
		StartCoroutine(PlaySkillAnim(isHuman, targetHuman, attackSelfEnemy, targetBuilding));
		
		yield return new WaitForSeconds(attackDelayTime);
		
		// The animation coroutine runs on its own; the functions fire after the delay whether or
		// not it has finished.
		if ((byte)fc1.id != 0)
		{
			fc1.fuction.UseTheSkill(isHuman, targetHuman, targetSelf, attackSelfEnemy, targetBuilding, buffFactor);
		}
		if ((byte)fc2.id != 0)
		{
			fc2.fuction.UseTheSkill(isHuman, targetHuman, targetSelf, attackSelfEnemy, targetBuilding, buffFactor);
		}
	}
	
	/// <summary>
	/// Starts the cooldown without casting. Calling it while a countdown runs does not reset
	/// curTime_StartCd, so counting continues from where it was.
	/// </summary>
	public void ExecuteCooling ()
	{
		isStartCd = true;
		isCooling = false;
	}
	
	protected virtual IEnumerator PlaySkillAnim (bool isHuman, ArmyMan targetHuman, ArmyMan attackSelfEnemy, Building targetBuilding)
	{
		// The default effect sits on the caster for recycleAnimTime plus fc1's duration, then is
		// reparented under SkillParent and deactivated.
		GameObject tempSkillAnim = ObjectPools.self.GetNeedObject(MType.ToString() + "_Effect");
		tempSkillAnim.transform.parent = mArmyMan.transform;
		tempSkillAnim.transform.localPosition = Vector3.zero;
		tempSkillAnim.transform.localScale = Vector3.one;
		
		yield return new WaitForSeconds(recycleAnimTime + fc1.duration);
		
		tempSkillAnim.transform.parent = SkillParent.self.gameObject.transform;
		tempSkillAnim.gameObject.SetActiveRecursively(false);
		tempSkillAnim = null;
	}
	
	/// <summary>
	/// Logs every parsed config value. Name is dereferenced, so this must run after Init.
	/// </summary>
	private void Output ()
	{
		Debug.Log ("--------------------------- <" + gameObject.name + "> ---------------------------");

		Debug.Log("TriggerType : " + TriggerType.ToString());
		Debug.Log("TopLevel : " + TopLevel.ToString());
		Debug.Log("cd : " + cd.ToString());
		Debug.Log("Name : " + Name.ToString());
		
		Debug.Log("fc1.id : " + fc1.id.ToString());
		Debug.Log("fc1.distance : " + fc1.distance.ToString());
		Debug.Log("fc1.range : " + fc1.range.ToString());
		Debug.Log("fc1.damageFactor : " + fc1.damageFactor.ToString());
		Debug.Log("fc1.lvUp : " + fc1.lvUp.ToString());
		Debug.Log("fc1.duration : " + fc1.duration.ToString());
		
		Debug.Log("fc2.id : " + fc2.id.ToString());
		Debug.Log("fc2.distance : " + fc2.distance.ToString());
		Debug.Log("fc2.range : " + fc2.range.ToString());
		Debug.Log("fc2.damageFactor : " + fc2.damageFactor.ToString());
		Debug.Log("fc2.lvUp : " + fc2.lvUp.ToString());
		Debug.Log("fc2.duration : " + fc2.duration.ToString());

		Debug.Log("buff1.id : " + buff1.id.ToString());
		Debug.Log("buff1.damageFactor : " + buff1.damageFactor.ToString());
		Debug.Log("buff1.lvUp : " + buff1.lvUp.ToString());
		Debug.Log("buff1.duration : " + buff1.duration.ToString());

		Debug.Log("buff2.id : " + buff2.id.ToString());
		Debug.Log("buff2.damageFactor : " + buff2.damageFactor.ToString());
		Debug.Log("buff2.lvUp : " + buff2.lvUp.ToString());
		Debug.Log("buff2.duration : " + buff2.duration.ToString());
		
		Debug.Log ("--------------------------- < End > ---------------------------");
	}
}

/// <summary>
/// Config for one function slot. fuction stays null when id is 0, and buffList starts empty and is
/// filled by Skill.Init.
/// </summary>
public class FcStruct
{
	public FcType id;
	public int distance;
	public int range;
	public float damageFactor;
	public float lvUp;
	public float duration;
	public FcBase fuction;
	public List<BuffStruct> buffList = new List<BuffStruct>();
}

/// <summary>
/// Config for one buff slot; id 0 means no buff, and callers check that before use.
/// </summary>
public class BuffStruct
{
	public BuffType id;
	public float damageFactor;
	public float lvUp;
	public float duration;
}
