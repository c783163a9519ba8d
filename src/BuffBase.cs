using UnityEngine;

/// <summary>
/// Base of the buffs a skill leaves on a unit (FcBase.ReleaseBuff → ArmyMan.AddBuff). The concrete
/// buff is added by the name of its BuffType member, so every member needs a subclass of that name.
/// A buff lasts BuffStruct.duration seconds and then asks its owner to delete it; while it lasts,
/// GetAttackFactor and GetSpeedFactor pass their factors through it.
/// </summary>
public abstract class BuffBase : MonoBehaviour
{
	/// <summary>
	/// Parses the runtime class name into BuffType, the same way FcBase.MType does, so ArmyMan.GetBuff
	/// finds a buff by its type.
	/// </summary>
	public BuffType MType
	{
		get
		{
			return (BuffType)System.Enum.Parse(typeof(BuffType), this.GetType().ToString());
		}
	}

	protected ArmyMan owner;
	/// <summary>
	/// The buff's strength at its level: damageFactor grows by lvUp per level above the first, as
	/// the skill functions' factor does (FcBase.Init); 1.0 and 0.1 at level 3 give 1.2.
	/// </summary>
	protected float buffFactor = 1f;
	protected float duration;
	protected float curTime;
	private bool isOver;

	public void Init(ArmyMan owner, BuffStruct data, int level)
	{
		this.owner = owner;
		Refresh(data, level);
	}

	/// <summary>
	/// The same buff again: it takes the new data and level and lasts its whole duration from now.
	/// </summary>
	public void Refresh(BuffStruct data, int level)
	{
		buffFactor = data.damageFactor + (level - 1) * data.lvUp;
		duration = data.duration;
		curTime = 0f;
		isOver = false;
	}

	void Update()
	{
		if (isOver || owner == null)
		{
			return;
		}
		curTime += Time.deltaTime;
		if (curTime >= duration)
		{
			// Asked once: the owner destroys the component. An owner that died has already cleared
			// its list and keeps this one, which then stays idle.
			isOver = true;
			owner.DeleteBuff(this);
		}
	}

	/// <summary>
	/// Multiplies into the attack factor; a buff that leaves damage alone keeps it as it is.
	/// </summary>
	public virtual void GetDamageBuffFactor(ref float factor)
	{
	}

	/// <summary>
	/// Multiplies into the walking speed factor; a buff that leaves speed alone keeps it as it is.
	/// </summary>
	public virtual void GetSpeedBuffFactor(ref float factor)
	{
	}
}
