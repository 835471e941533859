using UnityEngine;
using DG.Tweening;
using EZObjectPools;
using ZennoVia.EnumList;

/// <summary>
/// Pulls the run's shots and effects from their pools when their events are posted: the heroes'
/// shots and skills, the enemies' shots and mines, the fire and meteor items, and the meteor
/// explosions, whose animation ends them.
/// </summary>
public class O_AttackPool : MonoBehaviour {
	public Transform floor;

	public EZObjectPool heroArrowPool;
	public EZObjectPool magicBallPool;
	public EZObjectPool firePool;
	public EZObjectPool heroMinePool;
	public EZObjectPool blackHolePool;
	public EZObjectPool meteoPool;
	public EZObjectPool explosionHeroPool;

	/// <summary>
	/// One pool per EnemyType: attackType picks the enemy's own shot.
	/// </summary>
	public EZObjectPool[] enemyAttackPool;
	public EZObjectPool enemyMinePool;

	public EZObjectPool itemFirePool;
	public EZObjectPool itemMeteoPool;
	public EZObjectPool explosionItemPool;

	GameObject nowObject;

	void Start() {
		InitEventListener ();
	}

	void InitEventListener()
	{
		M_EventManager.Instance.AddListener (EVENT_TYPE.SHOT_ARROW, OnEvent);
		M_EventManager.Instance.AddListener (EVENT_TYPE.SET_FIRE, OnEvent);
		M_EventManager.Instance.AddListener (EVENT_TYPE.SET_HERO_MINE, OnEvent);
		M_EventManager.Instance.AddListener (EVENT_TYPE.SET_BLACK_HOLE, OnEvent);
		M_EventManager.Instance.AddListener (EVENT_TYPE.SET_METEO, OnEvent);
		M_EventManager.Instance.AddListener (EVENT_TYPE.CREATE_EXPLOSION_HERO, OnEvent);
		M_EventManager.Instance.AddListener (EVENT_TYPE.SHOT_ENEMY_ATTACK, OnEvent);
		M_EventManager.Instance.AddListener (EVENT_TYPE.SET_MINE, OnEvent);
		M_EventManager.Instance.AddListener (EVENT_TYPE.SHOT_ITEM_FIRE, OnEvent);
		M_EventManager.Instance.AddListener (EVENT_TYPE.SET_ALL_METEO, OnEvent);
		M_EventManager.Instance.AddListener (EVENT_TYPE.CREATE_EXPLOSION_ITEM, OnEvent);
	}

	public void OnEvent (EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType) 
		{
		case EVENT_TYPE.SHOT_ARROW:
			OnShotArrow ((ArrowShotStruct)param);
			break;
		case EVENT_TYPE.SET_FIRE:
			OnSetFire ((Vector3)param);
			break;
		case EVENT_TYPE.SET_HERO_MINE:
			heroMinePool.TryGetNextObject ((Vector3)param, Quaternion.identity, out nowObject);
			nowObject.GetComponent<O_HeroMine> ().Init (false);
			break;
		case EVENT_TYPE.SET_BLACK_HOLE:
			blackHolePool.TryGetNextObject ((Vector3)param, Quaternion.identity, out nowObject);
			nowObject.GetComponent<O_BlackHole> ().Init ();
			break;
		case EVENT_TYPE.SET_METEO:
			meteoPool.TryGetNextObject ((Vector3)param, Quaternion.identity, out nowObject);
			nowObject.GetComponent<O_Meteo> ().Init (floor);
			break;
		case EVENT_TYPE.CREATE_EXPLOSION_HERO:
			explosionHeroPool.TryGetNextObject ((Vector3)param, Quaternion.identity);
			break;
		case EVENT_TYPE.SHOT_ENEMY_ATTACK:
			OnShotEnemyAttack ((EnemyAttackShotStruct)param);
			break;
		case EVENT_TYPE.SET_MINE:
			enemyMinePool.TryGetNextObject ((Vector3)param, Quaternion.identity, out nowObject);
			nowObject.GetComponent<ENEMY_MINE> ().Init ();
			break;
		case EVENT_TYPE.SHOT_ITEM_FIRE:
			OnShotItemFire ((ArrowShotStruct)param);
			break;
		case EVENT_TYPE.SET_ALL_METEO:
			itemMeteoPool.TryGetNextObject ((Vector3)param, Quaternion.identity, out nowObject);
			nowObject.GetComponent<O_ItemMeteo> ().Init (floor);
			break;
		case EVENT_TYPE.CREATE_EXPLOSION_ITEM:
			explosionItemPool.TryGetNextObject ((Vector3)param, Quaternion.identity);
			break;
		}
	}

	/// <summary>
	/// MAGICIAN_0 throws a magic ball, which flies for coolTimeAttackMagician0 at the arrow speed
	/// and hits every enemy on its way; every other hero shoots an arrow.
	/// </summary>
	void OnShotArrow(ArrowShotStruct param) {
		if (param.arrowType == HumanType.MAGICIAN_0) {
			magicBallPool.TryGetNextObject (param.shotPos, Quaternion.identity, out nowObject);
			GameObject tmpBall = nowObject;
			tmpBall.transform.DOKill ();
			tmpBall.transform.localScale = Vector3.one * SettingVar.magicBallScale;
			tmpBall.transform.DOMove (param.shotPos + param.shotDir.normalized * SettingVar.arrowSpeed * Time.fixedDeltaTime * SettingVar.coolTimeAttackMagician0, SettingVar.coolTimeAttackMagician0)
				.SetEase (Ease.Linear).OnComplete (() => {
					tmpBall.SetActive (false);
				});
		} else {
			heroArrowPool.TryGetNextObject (param.shotPos, Quaternion.identity, out nowObject);
			nowObject.GetComponent<O_HeroArrow> ().Init (param);
		}
	}

	/// <summary>
	/// The fire stands at full size for fireActiveTime; the tween to its own scale is the timer.
	/// </summary>
	void OnSetFire(Vector3 param) {
		firePool.TryGetNextObject (param, Quaternion.identity, out nowObject);
		GameObject tmpFire = nowObject;
		tmpFire.transform.DOKill ();
		tmpFire.transform.localScale = Vector3.one * SettingVar.fireScale;
		tmpFire.transform.DOScale (SettingVar.fireScale, SettingVar.fireActiveTime).OnComplete (() => {
			tmpFire.SetActive (false);
		});
	}

	void OnShotEnemyAttack(EnemyAttackShotStruct param) {
		enemyAttackPool [(int)param.attackType].TryGetNextObject (param.shotPos, Quaternion.identity, out nowObject);
		nowObject.GetComponent<O_Arrow> ().Init (param);
	}

	/// <summary>
	/// An item fire flies on from the dragon's head at the arrow speed, burning what it passes,
	/// until O_ItemFire shrinks it away.
	/// </summary>
	void OnShotItemFire(ArrowShotStruct param) {
		itemFirePool.TryGetNextObject (param.shotPos, Quaternion.identity, out nowObject);
		nowObject.GetComponent<O_ItemFire> ().Init ();
		nowObject.transform.DOMove (param.shotPos + param.shotDir.normalized * SettingVar.arrowSpeed * Time.fixedDeltaTime * SettingVar.itemFireActiveTime, SettingVar.itemFireActiveTime)
			.SetEase (Ease.Linear);
	}
}
