/*
 * A slime enemy that moves toward a destination, takes hits from heroes and items, and leaves
 * either by dying or by reaching the egg, and is reset for reuse by SetInfo. SetInfo clears
 * per-spawn state and restarts the DOTweenPath; after that, Update moves the parent transform, or
 * the enemy itself inside a black hole, but only while both move flags are true. Each hit pauses
 * the transform's tweens, tints the sprite red and starts a timed tween whose completion calls
 * AfterDamage to resume. Die, BombEgg and the boss-clear events report through M_EventManager and
 * end by deactivating the parent object rather than destroying it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ZennoVia.EnumList;

public class ENEMY_3 : MonoBehaviour, IEnemy
{
	// Enemy_3 슬라임

	private bool isDie;
	/// <summary>
	/// Captured in SetInfo; Update walks this parent toward destination, and death or egg contact
	/// hides it, so the enemy's own transform carries only local motion such as the path, shakes
	/// and black-hole pull.
	/// </summary>
	private Transform parentTrans;
	/// <summary>
	/// Local x recorded by SetInfo; BombEgg snaps back to it so a reused enemy starts without a
	/// leftover sideways offset.
	/// </summary>
	private float firstLocalPos;

	/// <summary>
	/// While true, Update pulls the enemy toward blackHolePos instead of advancing the parent, egg
	/// contact is ignored, and BombEgg waits.
	/// </summary>
	private bool isBlackHole;
	private Vector2 blackHolePos;

	private DOTweenPath path;
	private Tween clearShake;   // killed at death, so no later DOPlay can finish it on a dead or reused enemy
	/// <summary>
	/// World position at BlackHoleEnter, tweened back to by BlackHoleExitCor.
	/// </summary>
	private Vector2 blackHoleEnterPos;

	Animator animator;
	SpriteRenderer spriteRenderer;
	Collider2D col;

	Animator damageEffectSword;
	Animator damageEffectHit;

	/// <summary>
	/// isMovePossible turns false on boss clear or egg contact and is restored only in SetInfo;
	/// isMovePossibleDamage is false during a hit stun.
	/// </summary>
	bool isMovePossible = true;
	bool isMovePossibleDamage = true;
	static TweenCallback hq;

	#region Properties
	public EnemyType enemyType { get; set; }
	public int maxHp { get; set; }										//최대 체력

	public int hp { get; set; }											//체력

	public int power { get; set; }										//공격력

	public float moveSpeed { get; set; }								//이동속도

	public float shotSpeed { get; set; }								//공격속도

	public Vector3 hpPos { get; set; }									//hp바 offset

	public Vector3 eggPos { get; set; }									//egg 위치

	public Vector3 destination { get; set; }							//목적지

	public Vector3 initPos { get; set; }								//탄생위치

	public Image enemyHpBarFront { get; set; }							//enemyHpBar Sprite

	public Transform enemyHpBarTrans { get; set; }						//enemyHpBar Transform

	public Transform trans { get; set; }

	public GameObject ice { get; set; }

	public GameObject thunder { get; set; }

	public int[] heroLevel { get; set; }

	public int miniDragonLevel { get; set; }

	public bool isBoss { get; set; }									//보스여부
	#endregion

	void Awake()
	{
		col = GetComponent<Collider2D>();

		// Sized humanCount + 1 so it can be indexed by hero type; SetInfo replaces it with the
		// user's saved levels.
		heroLevel = new int[SettingVar.humanCount + 1];

		trans = transform;

		// Child order is relied on: 0 is ice, 1 is thunder, 3 the hit effect and 4 the sword
		// effect.
		ice = trans.GetChild(0).gameObject;

		thunder = trans.GetChild(1).gameObject;

		path = GetComponent<DOTweenPath>();

		animator = GetComponent<Animator>();

		spriteRenderer = trans.GetComponent<SpriteRenderer>();

		damageEffectHit = trans.GetChild(3).GetComponent<Animator>();

		damageEffectSword = trans.GetChild(4).GetComponent<Animator>();
	}

	// Use this for initialization
    void Start()
	{
		// Registered once per object in Start, not in SetInfo, so reusing the enemy does not add
		// duplicate listeners.
		InitEventListener();
	}

	public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch (eventType)
		{
			case EVENT_TYPE.CLEAR_BOSS:
				OnClearBoss();
				break;
			case EVENT_TYPE.CLEAR_BOSS_AND_START:
			case EVENT_TYPE.STAGE_CLEAR_SEND_UI:
				OnClearBossAndStart();
				break;
		}
	}

    // 보스 클리어 신호
	void InitEventListener()
	{
		M_EventManager.Instance.AddListener(EVENT_TYPE.CLEAR_BOSS, OnEvent);
		M_EventManager.Instance.AddListener(EVENT_TYPE.CLEAR_BOSS_AND_START, OnEvent);
		M_EventManager.Instance.AddListener(EVENT_TYPE.STAGE_CLEAR_SEND_UI, OnEvent);
	}

	void OnClearBossAndStart()
	{
		// A living enemy freezes its tweens and shakes for 0.7 s, then dies; the tween is kept so
		// Die and BombEgg can kill it. OnStepComplete on this single-loop tween fires once, at its
		// end.
		if (!isDie)
		{
			trans.DOPause();
			clearShake = trans.DOShakePosition(0.7f, 0.23f, 16, 40).OnStepComplete(() => {
				M_SoundManager.Instance.enemy_damage_slime.Play();
			}).OnComplete(() => {
				Die();
			});
		}
	}

	void OnClearBoss()
	{
		// Halts movement for every enemy listening, including the boss that posted it from Die.
		isMovePossible = false;
	}

	public void SetInfo(EnemyType tmpEnemyType, Vector3 tmpInitPos, Vector3 tmpDestination, Vector3 tmpEggPos, float tmpMoveSpeed,
						float tmpShotSpeed, int tmpHp, int tmpPower,GameObject enemyHpBar, bool tmpIsBoss)
	{
		isBoss = tmpIsBoss;

		if (isBoss)
		{
			trans.localScale = Vector3.one * SettingVar.bossEnemyScale;
			enemyHpBar.transform.localScale = Vector3.one * 2f;
		}
		else
		{
			trans.localScale = Vector3.one;
			enemyHpBar.transform.localScale = Vector3.one * 1.5f;
		}

		// Clears the red tint, stun and movement flags a previous life may have left.
		spriteRenderer.color = Color.white;
		isMovePossible = true;
		animator.SetBool("IsDamage", false);
		isMovePossibleDamage = true;

		isBlackHole = false;
		heroLevel = M_DataManager.Instance.dbUser.heroLevel;
		firstLocalPos = trans.localPosition.x;
		enemyType = tmpEnemyType;
		hpPos = new Vector3(0f, -1.3f, 0f);
		parentTrans = trans.parent;
		GetComponent<BoxCollider2D>().enabled = true;

		isDie = false;
		power = tmpPower;

		enemyHpBarTrans = enemyHpBar.transform;
		enemyHpBarFront = enemyHpBarTrans.GetChild(0).GetComponent<Image>();
		enemyHpBarFront.fillAmount = 1f;

		//hp
		maxHp = tmpHp;
		col.enabled = true;
		hp = tmpHp;

		//pos Info
		initPos = tmpInitPos;
		// Keeps the enemy's current world x and takes only y from the target, so the parent
		// travels straight vertically.
		destination = new Vector3(trans.position.x, tmpDestination.y ,0f);
		eggPos = tmpEggPos;

		//spped
		moveSpeed = tmpMoveSpeed;
		shotSpeed = tmpShotSpeed;

		gameObject.SetActive(true);

		ice.SetActive(false);
		thunder.SetActive(false);

		// The path restarts from its beginning, and DOPlay resumes any tweens on the transform
		// paused by a previous death or hit.
		path.DORestart();
		trans.DOPlay();
	}

	/// <summary>
	/// Called when a hit's timer tween completes; while ice or thunder is still shown it does
	/// nothing, so a short sword stun ending inside a longer ice stun does not resume movement
	/// early.
	/// </summary>
	void AfterDamage()
	{
		if (!ice.activeSelf && !thunder.activeSelf)
		{
			animator.SetBool("IsDamage", false);
			isMovePossibleDamage = true;
			trans.DOPlay();
			spriteRenderer.color = Color.white;
		}
	}

	public void HitEnemyItem(ItemType tmpItemType)
	{
		if (!isDie)
		{
			M_SoundManager.Instance.enemy_damage_slime.Play();

			if (!ice.activeSelf && !thunder.activeSelf) trans.DOPause();   // during an ice or thunder stun, its pause already holds them and its shake goes on

			spriteRenderer.color = Color.red;

			isMovePossibleDamage = false;
			animator.SetBool("IsDamage", true);

			switch (tmpItemType)
			{
				case ItemType.ITEM_1_LASER:
					trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(()=> {
						AfterDamage();
					});

					// Bosses take a tenth of the item share: with maxHp 200 and a factor of 0.5, a
					// normal slime loses 100 and a boss 10. The cast truncates toward zero.
					if (isBoss)
					{
						hp -= (int)(maxHp * SettingVar.itemLaserDamage * 0.1f);
					}
					else
					{
						hp -= (int)(maxHp * SettingVar.itemLaserDamage);
					}
					break;
				case ItemType.ITEM_3_ALL:
					trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(()=> {
						AfterDamage();
					});
					// Bosses take 0.15 of the meteor share.
					if (isBoss)
					{
						hp -= (int)(maxHp * SettingVar.itemMeteoDamage * 0.15f);
					}
					else
					{
						hp -= (int)(maxHp * SettingVar.itemMeteoDamage);
					}
					break;
				case ItemType.ITEM_2_FIRE:
					trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(()=> {
						AfterDamage();
					});
					// Bosses take 0.2 of the fire share.
					if (isBoss)
					{
						hp -= (int)(maxHp * SettingVar.itemFireDamage * 0.2f);
					}
					else
					{
						hp -= (int)(maxHp * SettingVar.itemFireDamage);
					}
					break;
			}

			enemyHpBarFront.fillAmount = (float)hp / maxHp;

			// Die runs while the stun tween is still going, so AfterDamage may still fire
			// afterwards.
			if (hp <= 0)
			{
				Die();
			}
		}
	}

	public void HitEnemy(HumanType tmpHeroType)
	{
		if (!isDie)
		{
			M_SoundManager.Instance.enemy_damage_slime.Play();

			if (!ice.activeSelf && !thunder.activeSelf) trans.DOPause();   // during an ice or thunder stun, its pause already holds them and its shake goes on

			animator.SetBool("IsDamage", true);

			isMovePossibleDamage = false;

			spriteRenderer.color = Color.red;

			switch (tmpHeroType)
			{
				case HumanType.KNIGHT_0:
					damageEffectSword.SetTrigger("PlayTrigger");
					// Scaling to the current x scale leaves a uniform scale unchanged, so this
					// tween works only as a timer whose completion ends the stun.
					trans.DOScale(trans.localScale.x, SettingVar.enemyDamageStunTime).OnComplete(()=> {
						AfterDamage();
					});
					break;
				case HumanType.KNIGHT_1:
					damageEffectSword.SetTrigger("PlayTrigger");
					trans.DOScale(trans.localScale.x, SettingVar.enemyDamageStunTime).OnComplete(()=> {
						AfterDamage();
					});
					break;
				case HumanType.KNIGHT_2:
					damageEffectSword.SetTrigger("PlayTrigger");
					trans.DOScale(trans.localScale.x, SettingVar.enemyDamageStunTime).OnComplete(()=> {
						AfterDamage();
					});
					break;
				case HumanType.KNIGHT_3:
					damageEffectSword.SetTrigger("PlayTrigger");
					trans.DOScale(trans.localScale.x, SettingVar.enemyDamageStunTime).OnComplete(()=> {
						AfterDamage();
					});
					break;
				case HumanType.KNIGHT_4:
					damageEffectSword.SetTrigger("PlayTrigger");
					trans.DOScale(trans.localScale.x, SettingVar.enemyDamageStunTime).OnComplete(()=> {
						AfterDamage();
					});
					break;
				case HumanType.KNIGHT_5:
					damageEffectSword.SetTrigger("PlayTrigger");
					trans.DOScale(trans.localScale.x, SettingVar.enemyDamageStunTime).OnComplete(()=> {
						AfterDamage();
					});
					break;
				case HumanType.HUNTER_2:
					damageEffectHit.SetTrigger("PlayTrigger");
					M_SoundManager.Instance.arrow_ice.Play();
					ice.SetActive(true);
					// Bosses shake for iceStunBossTime, while others wait iceStunTime.
					// OnStepComplete hides the ice before OnComplete, so AfterDamage's check then
					// passes.
					if (isBoss)
					{
						trans.DOShakePosition(SettingVar.iceStunBossTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnStepComplete(()=> {
							ice.SetActive(false);
						}).OnComplete(()=> {
							AfterDamage();
						});
					}
					else
					{
						trans.DOScale(trans.localScale.x, SettingVar.iceStunTime).OnStepComplete(()=> {
							ice.SetActive(false);
						}).OnComplete(()=> {
							AfterDamage();
						});
					}
					break;
				case HumanType.MAGICIAN_1:
					damageEffectHit.SetTrigger("PlayTrigger");
					trans.DOScale(trans.localScale.x, SettingVar.heroMineAttackstunTime).OnComplete(()=> {
						AfterDamage();
					});
					break;
				case HumanType.MAGICIAN_3:
					damageEffectHit.SetTrigger("PlayTrigger");
					thunder.SetActive(true);
					// Thunder hides itself before AfterDamage runs, the same way as ice.
					trans.DOScale(trans.localScale.x, SettingVar.thunderStunTime).OnStepComplete(()=> {
						thunder.SetActive(false);
					}).OnComplete(()=> {
						AfterDamage();
					});
					break;
				case HumanType.MAGICIAN_4:
					damageEffectHit.SetTrigger("PlayTrigger");
					trans.DOScale(trans.localScale.x, SettingVar.meteoStunTime).OnComplete(()=> {
						AfterDamage();
					});
					break;
				default:
					damageEffectHit.SetTrigger("PlayTrigger");
					trans.DOScale(trans.localScale.x, 0.3f).OnComplete(()=> {
						AfterDamage();
					});
					break;
			}

			int heroIndex = (int)tmpHeroType;

			// Types beyond the level array deal no damage but still stun.
			if(heroIndex < SettingVar.humanCount + 1)
			{
				// Damage grows linearly with level: start 10, rise 2, level 3 gives 10 + 2 × 2 =
				// 14; level 1 gives the start value.
				hp -= SettingVar.heroStartDamage[heroIndex] + SettingVar.riseAttackUpgrade[heroIndex] * (heroLevel[heroIndex] - 1);
			}

			enemyHpBarFront.fillAmount = (float)hp / maxHp;

			if (hp <= 0)
			{
				Die();
			}
		}
	}

	/// <summary>
	/// Disables the colliders and sets isDie so no further hit or trigger is handled. A boss first
	/// posts CLEAR_BOSS, then every death posts KILL_ENEMY.
	/// </summary>
	void Die()
	{
		col.enabled = false;
		isDie = true;

		GetComponent<BoxCollider2D>().enabled = false;

		if (isBoss)
		{
			M_EventManager.Instance.PostNotification(EVENT_TYPE.CLEAR_BOSS, this, this);
		}

		M_EventManager.Instance.PostNotification(EVENT_TYPE.KILL_ENEMY, this, this);

		if (clearShake != null) clearShake.Kill();
		trans.DOPause();
		// Drops one unit below the current y over 0.5 s, easing in, before the parent is hidden.
		trans.DOMoveY(new Vector3(trans.position.x, trans.position.y - 1f, 0f).y, 0.5f).SetEase(Ease.InCubic).
		OnStepComplete(()=> {
			// Fires once at the end of this single-loop tween, just before OnComplete hides the
			// parent.
			enemyHpBarTrans.gameObject.SetActive(false);

		}).OnComplete(()=> {
			parentTrans.gameObject.SetActive(false);
		});

		M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA, this, 0.05f);
	}

	void Update()
	{
		if (isMovePossible && isMovePossibleDamage)
		{
			if (isBlackHole)
			{
				// Moves the enemy's own transform rather than the parent, so BlackHoleExitCor can
				// tween it back to blackHoleEnterPos.
				trans.position = Vector3.MoveTowards(trans.position, blackHolePos, SettingVar.blackHoleEnterSpeed * Time.deltaTime);
			}
			else
			{
				parentTrans.position = Vector3.MoveTowards(parentTrans.position, destination, moveSpeed * Time.deltaTime);
			}
		}

		// Runs even while movement is halted, so the screen-space bar keeps tracking a point hpPos
		// below the enemy.
		enemyHpBarTrans.position = Camera.main.WorldToScreenPoint(trans.position + hpPos);
	}

	public void BlackHoleEnter(Vector2 colPos)
	{
		blackHoleEnterPos = trans.position;
		// Pauses only the path; other tweens keep running.
		path.DOPause();
		isBlackHole = true;
		blackHolePos = colPos;
	}

	public void BlackHoleExit()
	{
		if (!isDie)
		{
			StartCoroutine(BlackHoleExitCor());
		}
	}

	public IEnumerator BlackHoleExitCor()
	{
		trans.DOMove(blackHoleEnterPos, 0.6f).SetEase(Ease.OutBack);
		// Waits for the return tween's full 0.6 s before resuming the path and clearing the flag.
		yield return new WaitForSeconds(0.6f);
		path.DOPlay();
		isBlackHole = false;
	}

	public IEnumerator BombEgg()
	{
		while (true)
		{
			// The bomb sequence waits frame by frame until the enemy is out of a black hole.
			if (!isBlackHole)
			{
				col.enabled = false;
				if (clearShake != null) clearShake.Kill();
				trans.DOPause();
				// Shake for 0.2 s, then after 0.3 s drop to the egg's height over 0.3 s, then
				// report.
				trans.DOShakePosition(0.2f, new Vector3(0.2f, 0.2f, 0f), 20, 20);
				yield return new WaitForSeconds(0.3f);
				trans.DOMoveY(eggPos.y, 0.3f);
				yield return new WaitForSeconds(0.3f);
				M_EventManager.Instance.PostNotification(EVENT_TYPE.KILL_ENEMY, this, this);
				// The egg receives this enemy's power as its damage parameter.
				M_EventManager.Instance.PostNotification(EVENT_TYPE.HIT_EGG, this, power);
				M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA, this, 0.05f);
				// Zero duration snaps straight to firstLocalPos.
				trans.DOLocalMoveX(firstLocalPos, 0f);
				enemyHpBarTrans.gameObject.SetActive(false);
				parentTrans.gameObject.SetActive(false);
				break;
			}

			yield return null;
		}
	}

	/// <summary>
	/// The parameter hides the field of the same name, so col here is the other collider.
	/// </summary>
	public void OnTriggerEnter2D(Collider2D col)
	{
		if (!isDie)
		{
			if (col.tag.Equals("Egg") && !isBlackHole)
			{
				isMovePossible = false;
				// Marking dead at once makes every later hit and trigger ignored during the bomb
				// sequence.
				isDie = true;
				StartCoroutine(BombEgg());
			}
			else if (col.tag.Equals("ShieldCollider"))
			{
				ShieldColliderEnter();
			}
			else if (col.tag.Equals("Hero"))
			{
				col.GetComponent<O_HeroDamageCollider>().Damage(power);
			}
		}
	}

	void ShieldColliderEnter()
	{
		trans.DOPause();

		// Pushes the parent up by itemShieldBack over 0.5 s with overshoot, then resumes the
		// tweens paused just before.
		trans.parent.DOMove(trans.parent.position + SettingVar.itemShieldBack * Vector3.up, 0.5f).SetEase(Ease.OutBack).OnComplete(()=> {
			trans.DOPlay();
		});
	}
}
