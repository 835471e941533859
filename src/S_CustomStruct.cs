/*
 * Small value structs bundle the fields of a hero change, an enemy shot, an arrow shot and a keyed
 * flag, each filled by a constructor that copies its arguments. An enum lists four background
 * kinds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Boomlagoon.JSON;
using ZennoVia.EnumList;

public struct ChangeHumanStruct
{
	public int changeIndex;
	public int changeHuman;
	
	public ChangeHumanStruct(int tmpChangeIndex, int tmpChangeHuman)
	{
		changeIndex = tmpChangeIndex;
		changeHuman = tmpChangeHuman;
	}
}

public struct EnemyAttackShotStruct
{
	public Vector2 shotPos;
	public Vector2 shotDir;
	
	public EnemyType attackType;
	public int power;
	public bool isBoss;
	
	
	/// <summary>
	/// Power and the boss flag travel with the shot itself, so whoever receives it needs no lookup
	/// by attackType to apply them.
	/// </summary>
	public EnemyAttackShotStruct(Vector2 tmpShotPos, Vector2 tmpShotDir, EnemyType tmpAttackType, int tmpPower, bool tmpIsBoss)
	{
		shotPos = tmpShotPos;
		shotDir = tmpShotDir;
		
		attackType = tmpAttackType;
		power = tmpPower;
		isBoss = tmpIsBoss;
	}
}

public struct ArrowShotStruct
{
	public Vector2 shotPos;
	public Vector2 shotDir;
	
	//ArrowType
	public HumanType arrowType;
	
	public ArrowShotStruct(Vector2 tmpShotPos, Vector2 tmpShotDir, HumanType tmpArrowType)
	{
		shotPos = tmpShotPos;
		shotDir = tmpShotDir;
		
		arrowType = tmpArrowType;
	}
}

public struct IsNew
{
	public int key;
	
	public bool value;
	
	public IsNew(int tmpKey, bool tmpValue)
	{
		key = tmpKey;
		value = tmpValue;
	}
}

/// <summary>
/// Normal and hard backgrounds, each with a boss variant.
/// </summary>
public enum BackGroundType
{
	BACK_GROUND,
	BACK_GROUND_BOSS,
	BACK_GROUND_HARD,
	BACK_GROUND_HARD_BOSS
}
