using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Boomlagoon.JSON;
using ZennoVia.EnumList;

/// <summary>
/// Numbering starts at 1 so values index the SettingVar hero tables directly. There are 18 hero values,
/// matching humanCount; HORSE (0) is a horse with no rider.
/// </summary>
public enum HumanType
{
	HORSE = 0,
	KNIGHT_0 = 1,
	KNIGHT_1,
	KNIGHT_2,
	KNIGHT_3,
	KNIGHT_4,
	KNIGHT_5,
	HUNTER_0,
	HUNTER_1,
	HUNTER_2,
	HUNTER_3,
	HUNTER_4,
	HUNTER_5,
	MAGICIAN_0,
	MAGICIAN_1,
	MAGICIAN_2,
	MAGICIAN_3,
	MAGICIAN_4,
	MAGICIAN_5
}

public enum DragonType
{
	DRAGON_00,
	DRAGON_01,
	DRAGON_02,
	DRAGON_03,
	DRAGON_04,
	DRAGON_05,
	DRAGON_06,
	DRAGON_07
}

/// <summary>
/// The first seven values are regular enemies, matching enemyCount and the waveLeveling columns.
/// The next four (BOSS_00 to BOSS_03) are bosses; each BOSS_wave_N after them names wave N's boss by an
/// earlier value. gainEnemyCoin depends on this order.
/// </summary>
public enum EnemyType
{
	ENEMY_00_MIDDLE_SHORT,
	ENEMY_01_MIDDLE_LONG,
	ENEMY_02_MIDDLE_RARE,
	ENEMY_03_TOP_SHORT,
	ENEMY_04_TOP_LONG,
	ENEMY_05_TOP_RARE,
	ENEMY_06_BOTTOM_SHORT,
	BOSS_00,
	BOSS_01,
	BOSS_02,
	BOSS_03,
	BOSS_wave_1 = ENEMY_01_MIDDLE_LONG,
	BOSS_wave_2 = ENEMY_02_MIDDLE_RARE,
	BOSS_wave_4 = ENEMY_04_TOP_LONG,
	BOSS_wave_5 = ENEMY_05_TOP_RARE,
	BOSS_wave_6 = ENEMY_06_BOTTOM_SHORT,
	BOSS_wave_7 = BOSS_00,
	BOSS_wave_8 = BOSS_01,
	BOSS_wave_9 = BOSS_02,
	BOSS_wave_10 = BOSS_03
}

/// <summary>
/// Members are numbered from 0 in declaration order, so reordering them changes the stored or
/// compared values.
/// </summary>
public enum ItemType
{
	ITEM_0_SHIELD,
	ITEM_1_LASER,
	ITEM_2_FIRE,
	ITEM_3_ALL,
	ITEM_4_POWER_UP,
	ITEM_5_SPEED_UP,
	ITEM_6_EGG_HEAL,
	ITEM_7_COIN
}

public interface IEnemy
{
	EnemyType enemyType
	{
		get;
		set;
	}
	
	int maxHp
	{
		get;
		set;
	}
	
	int hp
	{
		get;
		set;
	}
	
	int power
	{
		get;
		set;
	}
	
	float moveSpeed
	{
		get;
		set;
	}
	
	float shotSpeed
	{
		get;
		set;
	}
	
	Vector3 hpPos
	{
		get;
		set;
	}
	
	Vector3 eggPos
	{
		get;
		set;
	}
	
	Vector3 destination
	{
		get;
		set;
	}
	
	Vector3 initPos
	{
		get;
		set;
	}
	
	Image enemyHpBarFront
	{
		get;
		set;
	}
	
	Transform enemyHpBarTrans
	{
		get;
		set;
	}
	
	Transform trans
	{
		get;
		set;
	}
	
	GameObject ice
	{
		get;
		set;
	}
	
	GameObject thunder
	{
		get;
		set;
	}
	
	int[] heroLevel
	{
		get;
		set;
	}
	
	int miniDragonLevel
	{
		get;
		set;
	}
	
	bool isBoss
	{
		get;
		set;
	}
	
	/// <summary>
	/// Sets up a pooled enemy for reuse. hp is also taken as the starting value.
	/// </summary>
	void SetInfo(EnemyType tmpEnemyType, Vector3 tmpInitPos, Vector3 tmpDestination, Vector3 tmpEggPos, float tmpMoveSpeed, float tmpShotSpeed, int tmpHp, int power, GameObject enemyHpBar, bool isBoss);
	
	void HitEnemy(HumanType tmpHeroType);
	
	void HitEnemyItem(ItemType tmpItemType);
	
	void BlackHoleExit();
	
	void BlackHoleEnter(Vector2 colPos);
}

public interface IHuman
{
	Transform trans
	{
		get;
		set;
	}

	HumanType type
	{
		get;
		set;
	}
	
	int lv
	{
		get;
		set;
	}
	
	int maxHp
	{
		get;
		set;
	}
	
	int hp
	{
		get;
		set;
	}
	
	Vector3 hpPos
	{
		get;
		set;
	}
	
	Image heroHpBarFront
	{
		get;
		set;
	}
	
	Transform heroHpBarTrans
	{
		get;
		set;
	}
	
	//Element k is the value of needed Life for level k
	int[] heroLevel
	{
		get;
		set;
	}
	
	float coolTime
	{
		get;
		set;
	}
	
	float coolTimer
	{
		get;
		set;
	}
	
	//Level value init for each level
	void InitHuman(int dragonBodyIndex);
	
	void Damage(int damage);

	//Set the character's hp value bar
	void SetHpBar(GameObject tmpHpBar, int tmpHp, bool isCreating);
}
