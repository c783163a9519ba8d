using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of what a unit throws at its target: a ranged hero's shot (a "Hero0NN_Ball") and a flying
/// skill (a "Sk10NN_Effect", for Skill.SkillType.Fly). Both are found by class name, so each
/// prefab's component is a subclass named that way. The ball flies from `from` to the target in
/// distance * cellDuration seconds, following a moving target, then hits: a shot deals its damage
/// as MagicArrow does, a skill uses its skill on the target and plays its own effects
/// (PlaySkillEffects). After endDuration it waits, inactive, in Map.HideObjPools under its class
/// name, where the shooters look first.
/// </summary>
public class Ball : MonoBehaviour
{
	public enum AttackMode : byte
	{
		Normal,		//普通攻击：命中时造成伤害
		Skill,		//技能攻击：命中时释放技能
	}

	public AttackMode mAttackMode = AttackMode.Normal;

	//每格飞行时间
	public float cellDuration = 0.05f;
	//命中后回收前的等待时间（技能效果在此期间播放）
	public float endDuration = 0.5f;

	/// <summary>
	/// The shooter's attack range in cells, for effects that spread around the target.
	/// </summary>
	public int AttackRange { get; set; }

	private bool isFly;
	public bool IsFly
	{
		get { return isFly; }
		set { isFly = value; }
	}

	protected bool isHuman;					//目标是否为士兵
	protected ArmyMan targetHuman;			//目标士兵
	protected Building targetBuilding;		//目标建筑
	protected ArmyMan targetSelf;			//发射者
	protected ArmyMan attackSelfEnemy;		//正在攻击发射者的敌人
	protected bool isWall;					//目标建筑是否为墙
	protected int damage;					//普通攻击的伤害
	protected float buffFactor = 1f;		//技能的buff系数
	protected Skill mSkill;					//技能攻击时的技能
	protected Vector3 from;					//起点
	protected Vector3 to;					//终点（目标存在时跟随目标）
	protected Transform target;

	private Transform mTransform;
	private float factor;
	private float speed;

	void Update()
	{
		if (!isFly)
		{
			return;
		}
		// A target that is still there is followed; once it is gone the last known point is kept.
		if (target != null)
		{
			to = target.position;
		}
		factor += speed * Time.deltaTime;
		factor = Mathf.Clamp01(factor);
		mTransform.position = Vector3.Lerp(from, to, factor);
		if (factor >= 1f)
		{
			isFly = false;
			Hit();
			StartCoroutine(Recycle());
		}
	}

	/// <summary>
	/// A flying skill: the skill is used on the target when the ball arrives.
	/// </summary>
	public void Init(bool targetIsHuman, ArmyMan targetEnemy, ArmyMan self, ArmyMan attackSelfEnemy, Building targetBuilding, float buffFactor, Skill skill, Vector3 from, Transform target, float cellDuration)
	{
		mAttackMode = AttackMode.Skill;
		isHuman = targetIsHuman;
		targetHuman = targetEnemy;
		targetSelf = self;
		this.attackSelfEnemy = attackSelfEnemy;
		this.targetBuilding = targetBuilding;
		this.buffFactor = buffFactor;
		mSkill = skill;
		isWall = false;
		damage = 0;
		this.target = target;
		InitData(from, target != null ? target.position : from, cellDuration);
	}

	/// <summary>
	/// A normal shot: damage is dealt to the target when the ball arrives.
	/// </summary>
	public void Init(bool targetIsHuman, ArmyMan targetEnemy, ArmyMan self, Building targetBuilding, bool isWall, int damage, Vector3 from, Transform target)
	{
		mAttackMode = AttackMode.Normal;
		isHuman = targetIsHuman;
		targetHuman = targetEnemy;
		targetSelf = self;
		attackSelfEnemy = null;
		this.targetBuilding = targetBuilding;
		this.isWall = isWall;
		this.damage = damage;
		buffFactor = 1f;
		mSkill = null;
		this.target = target;
		InitData(from, target != null ? target.position : from, cellDuration);
	}

	/// <summary>
	/// Sets the flight from one point to another. Called alone, the ball has no target and only
	/// flies there (the extra arrows of Sk1009_Effect).
	/// </summary>
	public void InitData(Vector3 from, Vector3 to, float cellDuration)
	{
		if (mTransform == null)
		{
			mTransform = transform;
		}
		this.from = from;
		this.to = to;
		this.cellDuration = cellDuration;
		factor = 0f;
		mTransform.position = from;

		// Flight time grows with distance: cellDuration 0.1 over a distance of 5 takes 0.5 s. A
		// ball with nowhere to go arrives at once.
		float distance = Vector3.Distance(from, to);
		speed = distance * cellDuration > 0f ? 1f / (distance * cellDuration) : float.MaxValue;
	}

	private void Hit()
	{
		if (mAttackMode == AttackMode.Skill)
		{
			if (mSkill != null)
			{
				// The skill's cooldown began at the throw (Skill.ExecuteCooling), so its functions
				// are applied at once here.
				mSkill.UseTheSkill(isHuman, targetHuman, targetSelf, attackSelfEnemy, targetBuilding, buffFactor, string.Empty);
			}
			PlaySkillEffects();
			return;
		}

		// A true result means the target died, and the shooter is told so it looks for another.
		if (isHuman)
		{
			if (targetHuman != null && targetHuman.ByEnemyAttack(damage, targetSelf))
			{
				if (targetSelf != null && !targetSelf.IsDead)
				{
					targetSelf.TargetDead();
				}
			}
		}
		else if (targetBuilding != null && targetBuilding.EnemyAttacks(damage))
		{
			if (targetSelf != null && !targetSelf.IsDead)
			{
				if (isWall)
				{
					targetSelf.TargetWallDead();
				}
				else
				{
					targetSelf.TargetDead();
				}
			}
		}
	}

	/// <summary>
	/// What a skill ball shows or does on arrival besides its skill; nothing by default.
	/// </summary>
	protected virtual void PlaySkillEffects()
	{
	}

	private IEnumerator Recycle()
	{
		yield return new WaitForSeconds(endDuration);

		List<GameObject> tempList;
		if (!Map.HideObjPools.TryGetValue(GetType().ToString(), out tempList))
		{
			tempList = new List<GameObject>();
			Map.HideObjPools.Add(GetType().ToString(), tempList);
		}
		tempList.Add(gameObject);
		target = null;
		gameObject.SetActiveRecursively(false);
	}
}
