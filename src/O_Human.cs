using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ZennoVia.EnumList;

/// <summary>
/// A hero. It is child N of a dragon segment or a horse, where N is its HumanType, so the type is
/// read from the sibling index. Once InitHuman starts it, it attacks the nearest live enemy of
/// O_GameFlow.enemyList on every cool time; at 0 HP it posts DIE_HERO and hides.
/// </summary>
public class O_Human : MonoBehaviour, IHuman {
	public Transform trans { get; set; }
	public HumanType type { get; set; }
	public int lv { get; set; }
	public int maxHp { get; set; }
	public int hp { get; set; }
	public Vector3 hpPos { get; set; }
	public Image heroHpBarFront { get; set; }
	public Transform heroHpBarTrans { get; set; }
	public int[] heroLevel { get; set; }
	public float coolTime { get; set; }
	public float coolTimer { get; set; }

	O_GameFlow gameFlow;

	/// <summary>
	/// The dragon segment the hero sits on, or -1 while it rides a horse.
	/// </summary>
	int dragonBodyIndex;

	bool isAttack;

	void Awake() {
		trans = transform;
		type = (HumanType)trans.GetSiblingIndex ();
		hpPos = SettingVar.heroHpBarPos;
	}

	/// <summary>
	/// HP follows the rule the store shows: heroStartHp + riseHpUpgrade * (level - 1). For example,
	/// KNIGHT_0 at level 3 has 140 + 20 * 2 = 180.
	/// </summary>
	public void InitHuman(int tmpDragonBodyIndex) {
		dragonBodyIndex = tmpDragonBodyIndex;

		heroLevel = M_DataManager.Instance.dbUser.heroLevel;
		lv = heroLevel [(int)type];
		maxHp = SettingVar.heroStartHp [(int)type] + SettingVar.riseHpUpgrade [(int)type] * (lv - 1);
		hp = maxHp;

		float[] tmpCoolTime = new float[] { 0,
			SettingVar.coolTimeKnight0, SettingVar.coolTimeKnight1, SettingVar.coolTimeKnight2,
			SettingVar.coolTimeKnight3, SettingVar.coolTimeKnight4, SettingVar.coolTimeKnight5,
			SettingVar.coolTimeHunter0, SettingVar.coolTimeHunter1, SettingVar.coolTimeHunter2,
			SettingVar.coolTimeHunter3, SettingVar.coolTimeHunter4, SettingVar.coolTimeHunter5,
			SettingVar.coolTimeMagician0, SettingVar.coolTimeMagician1, SettingVar.coolTimeMagician2,
			SettingVar.coolTimeMagician3, SettingVar.coolTimeMagician4, SettingVar.coolTimeMagician5 };
		coolTime = tmpCoolTime [(int)type];
		coolTimer = 0;

		if (heroHpBarFront != null) {
			heroHpBarFront.fillAmount = 1;
		}

		isAttack = true;
	}

	/// <summary>
	/// A new bar (isCreating) shows tmpHp as its fill, 1 for a full bar. Otherwise tmpHp is the HP
	/// the hero keeps, as when a rider moves from its horse to the dragon.
	/// </summary>
	public void SetHpBar(GameObject tmpHpBar, int tmpHp, bool isCreating) {
		if (heroHpBarTrans != null && heroHpBarTrans != tmpHpBar.transform) {
			heroHpBarTrans.gameObject.SetActive (false);
		}

		heroHpBarTrans = tmpHpBar.transform;
		heroHpBarFront = heroHpBarTrans.GetChild (0).GetComponent<Image> ();

		if (isCreating) {
			heroHpBarFront.fillAmount = tmpHp;
		} else {
			hp = tmpHp;
			heroHpBarFront.fillAmount = (float)hp / maxHp;
		}

		heroHpBarTrans.position = Camera.main.WorldToScreenPoint (trans.position + hpPos);
	}

	/// <summary>
	/// A hero that has not been started (hp 0) takes no damage. A rider that dies tells its horse.
	/// </summary>
	public void Damage(int damage) {
		if (hp <= 0) {
			return;
		}

		hp -= damage;
		heroHpBarFront.fillAmount = (float)hp / maxHp;

		if (hp <= 0) {
			if (dragonBodyIndex == -1) {
				trans.parent.GetComponent<O_Horse> ().DieHero ();
			}

			M_EventManager.Instance.PostNotification (EVENT_TYPE.DIE_HERO, this, (int)type);
			gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// The bar goes back to its pool with the hero; the next placement brings a new one.
	/// </summary>
	void OnDisable() {
		isAttack = false;

		if (heroHpBarTrans != null) {
			heroHpBarTrans.gameObject.SetActive (false);
			heroHpBarTrans = null;
		}
	}

	void Update() {
		if (heroHpBarTrans != null) {
			heroHpBarTrans.position = Camera.main.WorldToScreenPoint (trans.position + hpPos);
		}

		// With no enemy in reach the timer stays full, so the hero attacks as soon as one comes.
		if (isAttack) {
			coolTimer += Time.deltaTime;

			if (coolTimer >= coolTime && Attack ()) {
				coolTimer = 0;
			}
		}
	}

	/// <summary>
	/// Each type attacks with its own object: HUNTER_1 fire, MAGICIAN_1 a mine in the enemy's path,
	/// MAGICIAN_2 a black hole, MAGICIAN_3 thunder on several enemies, MAGICIAN_4 a meteor from
	/// above; every other type shoots (SHOT_ARROW).
	/// </summary>
	bool Attack() {
		List<IEnemy> tmpTargets = NearEnemies (type == HumanType.MAGICIAN_3 ? SettingVar.magician3AttackCount : 1);

		if (tmpTargets.Count == 0) {
			return false;
		}

		Vector3 tmpPos = tmpTargets [0].trans.position;

		switch (type) {
		case HumanType.HUNTER_1:
			M_SoundManager.Instance.arrow_fire.Play ();
			M_EventManager.Instance.PostNotification (EVENT_TYPE.SET_FIRE, this, tmpPos);
			break;
		case HumanType.MAGICIAN_1:
			M_SoundManager.Instance.magic_tak.Play ();
			M_EventManager.Instance.PostNotification (EVENT_TYPE.SET_HERO_MINE, this, tmpPos + Vector3.down * SettingVar.heroMineCreateDistance);
			break;
		case HumanType.MAGICIAN_2:
			M_EventManager.Instance.PostNotification (EVENT_TYPE.SET_BLACK_HOLE, this, tmpPos);
			break;
		case HumanType.MAGICIAN_3:
			M_SoundManager.Instance.magic_thunder.Play ();
			foreach (IEnemy tmpEnemy in tmpTargets) {
				tmpEnemy.HitEnemy (type);
			}
			break;
		case HumanType.MAGICIAN_4:
			M_EventManager.Instance.PostNotification (EVENT_TYPE.SET_METEO, this, new Vector3 (tmpPos.x, Camera.main.ViewportToWorldPoint (new Vector3 (0, 1.1f, 0)).y, 0));
			break;
		default:
			if (type == HumanType.MAGICIAN_0) {
				M_SoundManager.Instance.magic_ball.Play ();
			} else {
				M_SoundManager.Instance.arrow_shot.Play ();
			}
			M_EventManager.Instance.PostNotification (EVENT_TYPE.SHOT_ARROW, this, new ArrowShotStruct (trans.position, (tmpPos - trans.position).normalized, type));
			break;
		}

		return true;
	}

	/// <summary>
	/// Up to tmpCount live enemies, nearest first.
	/// </summary>
	List<IEnemy> NearEnemies(int tmpCount) {
		if (gameFlow == null) {
			gameFlow = FindObjectOfType<O_GameFlow> ();
		}

		List<IEnemy> tmpList = new List<IEnemy> ();
		foreach (IEnemy tmpEnemy in gameFlow.enemyList) {
			if (tmpEnemy.hp > 0 && tmpEnemy.trans.gameObject.activeInHierarchy) {
				tmpList.Add (tmpEnemy);
			}
		}

		tmpList.Sort ((a, b) => Vector3.Distance (trans.position, a.trans.position).CompareTo (Vector3.Distance (trans.position, b.trans.position)));

		if (tmpList.Count > tmpCount) {
			tmpList.RemoveRange (tmpCount, tmpList.Count - tmpCount);
		}

		return tmpList;
	}
}
