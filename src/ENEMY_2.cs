/*
 * An enemy controller for a 2D Unity scene that is reused across spawns: Awake caches components
 * and children once, SetInfo resets every per-spawn value and places the enemy, and Update then
 * walks it to its destination and, once there, every shotSpeed seconds either fires or dashes
 * across. HitEnemy and HitEnemyItem subtract hp, freeze movement with a shake tween whose
 * completion calls AfterDamage, and call Die at zero hp. Die and the shooting and egg hits talk to
 * the rest of the game only through M_EventManager notifications. The flags isMovePossibleDamage,
 * isBlackHole, isArrive and isDie together choose what Update does each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using ZennoVia;
using ZennoVia.EnumList;
using ZennoVia.UserInterface;
using ZennoVia.Options;

public class ENEMY_2 : MonoBehaviour, IEnemy
{
	public EnemyType enemyType { get; set; }

	public int maxHp { get; set; }
	public int hp { get; set; }
	public int power { get; set; }
	public float moveSpeed { get; set; }
	public float shotSpeed { get; set; }

	public Vector3 hpPos { get; set; }
	public Vector3 eggPos { get; set; }
	public Vector3 destination { get; set; }
	public Vector3 initPos { get; set; }

	public Image enemyHpBarFront { get; set; }
	public Transform enemyHpBarTrans { get; set; }

	public Transform trans { get; set; }
	public GameObject ice { get; set; }
	public GameObject thunder { get; set; }

	public int[] heroLevel { get; set; }
	public int miniDragonLevel { get; set; }
	public bool isBoss { get; set; }

	/// <summary>
	/// Speed Update actually moves with; SetInfo sets it to moveSpeed and MoveAttack raises it.
	/// </summary>
	float realMoveSpeed;

	/// <summary>
	/// Seconds spent idle since the last shot or dash; both ShotBullet and MoveAttack reset it to
	/// 0.
	/// </summary>
	float shotTimer;
	bool isDie;
	bool isArrive;

	bool isBlackHole;
	Vector2 blackHolePos;
	Vector2 blackHoleEnterPos;

	/// <summary>
	/// Bounds of the absolute x a dash may land on, 40% to 80% of the spawn distance from x = 0;
	/// for initPos.x = -5 they are 2 and 4, so dashes land in [2, 4] or [-4, -2].
	/// </summary>
	float rightMin, rightMax;
	/// <summary>
	/// Side flag that MoveAttack flips on every dash; it is not re-read from the actual position.
	/// </summary>
	bool isNowLeft;
	/// <summary>
	/// When false, Update does nothing at all, including moving the hp bar; damage clears it until
	/// AfterDamage, and CLEAR_BOSS clears it until the next SetInfo.
	/// </summary>
	bool isMovePossibleDamage = true;

	Animator animator;
	Transform firePos;
	SpriteRenderer spriteRenderer;
	Collider2D col;
	Animator damageEffectSword, damageEffectHit;

	static TweenCallback gt;

	/// <summary>
	/// The prefab's child order is relied on here: 0 ice effect, 1 thunder effect, 2 fire point, 4
	/// hit effect, 5 sword effect. The heroLevel array made here is replaced by the user's levels
	/// in SetInfo.
	/// </summary>
	void Awake()
	{
		col = GetComponent<Collider2D>();
		spriteRenderer = GetComponent<SpriteRenderer>();
		heroLevel = new int[SettingVar.humanCount + 1];

		trans = transform;
		ice = trans.GetChild(0).gameObject;
		thunder = trans.GetChild(1).gameObject;
		animator = GetComponent<Animator>();
		firePos = trans.GetChild(2);

		damageEffectHit = trans.GetChild(4).GetComponent<Animator>();
		damageEffectSword = trans.GetChild(5).GetComponent<Animator>();
	}

	void Start()
	{
		InitEventListener();
	}

	/// <summary>
	/// Handle event callbacks
	/// </summary>
	/// <param name="eventType">The enum event ID.</param>
	/// <param name="sender">The object that post the event.</param>
    public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
	{
        // CLEAR_BOSS_AND_START and STAGE_CLEAR_SEND_UI both make each living enemy shake and die,
        // while CLEAR_BOSS only freezes it in place.
        switch (eventType)
		{
            case EVENT_TYPE.CLEAR_BOSS:
				OnClearBoss();
				break;
            case EVENT_TYPE.CLEAR_BOSS_AND_START:
				OnClearBossAndStart();
				break;
            case EVENT_TYPE.STAGE_CLEAR_SEND_UI:
				OnClearBossAndStart();
				break;
		}
	}

	/// <summary>
	/// Initializes the event listener.
	/// </summary>
	void InitEventListener()
	{
        M_EventManager.Instance.AddListener(EVENT_TYPE.CLEAR_BOSS, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.CLEAR_BOSS_AND_START, OnEvent);
		M_EventManager.Instance.AddListener(EVENT_TYPE.STAGE_CLEAR_SEND_UI, OnEvent);
	}

	/// <summary>
	/// 일반적인 적 클리어
	/// </summary>
	void OnClearBossAndStart()
	{
		if (!isDie)
		{
			// Killing running tweens first keeps a paused damage shake or a move from overlapping
			// the death shake; the step callback fires once at the end of the single loop, just
			// before Die.
			trans.DOKill();

			trans.DOShakePosition(0.7f, 0.23f, 16, 40, false, true).OnStepComplete(()=> {
				M_SoundManager.Instance.enemy_damage_general.Play();
			}).OnComplete(()=> {
				Die();
			});
		}
	}

	void OnClearBoss()
	{
		// Because Die posts CLEAR_BOSS when a boss falls, every listening enemy stops moving and
		// shooting at that moment.
		isMovePossibleDamage = false;
	}

	public void SetInfo(EnemyType tmpEnemyType, Vector3 tmpInitPos, Vector3 tmpDestination, 
						 Vector3 tmpEggPos, float tmpMoveSpeed, float tmpShotSpeed, int tmpHp, int tmpPower, GameObject enemyHpBar, bool tmpIsBoss)
	{
		isBoss = tmpIsBoss;

		if (isBoss)
		{
			trans.localScale = Vector3.one * SettingVar.bossEnemyScale;
			enemyHpBar.transform.localScale = Vector3.one * 1.5f;
		}
		else
		{
			trans.localScale = Vector3.one;
			enemyHpBar.transform.localScale = Vector3.one;
		}
		spriteRenderer.color = Color.white;
		animator.SetBool("IsIdle", false);
		animator.SetBool("IsDamage", false);

		isMovePossibleDamage = true;
		isBlackHole = false;

		heroLevel = M_DataManager.Instance.dbUser.heroLevel;

		enemyType = tmpEnemyType;
		hpPos = new Vector3(0, -1f, 0f);

		col.enabled = true;
		isDie = false;

		enemyHpBarTrans = enemyHpBar.transform;
		enemyHpBarFront = enemyHpBarTrans.GetChild(0).GetComponent<Image>();
		enemyHpBarFront.fillAmount = 1;

		maxHp = tmpHp;
		hp = tmpHp;

		// A zero-duration fade sets alpha to full at once, restoring an instance that was faded
		// before.
		GetComponent<Image>().DOFade(1f, 0f);

		power = tmpPower;

		initPos = tmpInitPos;
		destination = tmpDestination;
		eggPos = tmpEggPos;

		moveSpeed = tmpMoveSpeed;
		realMoveSpeed = moveSpeed;

		shotSpeed = tmpShotSpeed;

		isArrive = false;

		ice.SetActive(false);
		thunder.SetActive(false);

		rightMin = (Mathf.Abs(initPos.x) * .4f);
		rightMax = (Mathf.Abs(initPos.x) * .8f);

		// Facing is set through the x scale sign with a zero-length tween: positive when spawning
		// right of the egg, mirrored otherwise, including when the x values are equal.
		if (initPos.x > eggPos.x)
		{
			trans.DOScaleX(Mathf.Abs(trans.localScale.x), 0);
		}
		else
		{
			trans.DOScaleX(-Mathf.Abs(trans.localScale.x), 0);
		}

		// At equal x the flag is false, so the first dash then goes to the negative side.
		if (initPos.x < eggPos.x)
		{
			isNowLeft = true;
		}
		else
		{
			isNowLeft = false;
		}

		trans.position = initPos;
	}

	public void HitEnemyItem(ItemType tmpItemType)
	{
		if (!isDie)
		{
			M_SoundManager.Instance.enemy_damage_general.Play();

			if (!ice.activeSelf && !thunder.activeSelf) trans.DOPause();   // during an ice or thunder stun, its pause already holds them and its shake goes on
			animator.SetBool("IsDamage", true);
			spriteRenderer.color = Color.red;
			// Update stops moving the enemy until the shake completes and AfterDamage runs.
			isMovePossibleDamage = false;

			switch (tmpItemType)
			{
				case ItemType.ITEM_1_LASER:
					{
						trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
						{
							AfterDamage();
						});

						// A boss takes only a fraction of the item's share of max hp; with maxHp
						// 1000 and a laser share of 0.5, a boss loses 50 and a normal enemy 500,
						// each truncated by the int cast.
						if (isBoss)
						{
							hp -= (int)(maxHp * SettingVar.itemLaserDamage * 0.1f);
						}
						else
						{
							hp -= (int)(maxHp * SettingVar.itemLaserDamage);
						}
					}
					break;
				case ItemType.ITEM_3_ALL:
					{
						trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
						{
							AfterDamage();
						});

						if (isBoss)
						{
							hp -= (int)(maxHp * SettingVar.itemMeteoDamage * 0.15f);
						}
						else
						{
							hp -= (int)(maxHp * SettingVar.itemMeteoDamage);
						}
					}
					break;
				case ItemType.ITEM_2_FIRE:
					{
						trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
						{
							AfterDamage();
						});

						if (isBoss)
						{
							hp -= (int)(maxHp * SettingVar.itemFireDamage * 0.07f);

						}
						else
						{
							hp -= (int)(maxHp * SettingVar.itemFireDamage);
						}
					}
					break;
			}

            // Update HpBar Ratio
			enemyHpBarFront.fillAmount = (float) hp / maxHp;

			if (hp <= 0)
			{
				Die();
			}
		}
	}

	/// <summary>
	/// Several hits can stack shakes; each completion lands here, and movement, animation and
	/// colour come back only once neither the ice nor the thunder effect is still shown.
	/// </summary>
	void AfterDamage()
	{
		if (!ice.activeSelf && !thunder.activeSelf)
		{
			isMovePossibleDamage = true;
			trans.DOPlay();
			animator.SetBool("IsDamage", false);
			spriteRenderer.color = Color.white;
		}
	}

	public void HitEnemy(HumanType tmpHeroType)
	{
		if (!isDie)
		{
			M_SoundManager.Instance.enemy_damage_general.Play();

			if (!ice.activeSelf && !thunder.activeSelf) trans.DOPause();   // during an ice or thunder stun, its pause already holds them and its shake goes on
			isMovePossibleDamage = false;
			animator.SetBool("IsDamage", true);
			spriteRenderer.color = Color.red;
			switch (tmpHeroType)
			{
				case HumanType.KNIGHT_0:
					{
						damageEffectSword.SetTrigger("PlayTrigger");
						trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
						{
							AfterDamage();
						});
					}
					break;
				case HumanType.KNIGHT_1:
					{
						damageEffectSword.SetTrigger("PlayTrigger");
						trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
						{
							AfterDamage();
						});
					}
					break;
				case HumanType.KNIGHT_2:
					{
						damageEffectSword.SetTrigger("PlayTrigger");
						trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
						{
							AfterDamage();
						});
					}
					break;
				case HumanType.KNIGHT_3:
					{
						damageEffectSword.SetTrigger("PlayTrigger");
						trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
						{
							AfterDamage();
						});
					}
					break;
				case HumanType.KNIGHT_4:
					{
						damageEffectSword.SetTrigger("PlayTrigger");
						trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
						{
							AfterDamage();
						});
					}
					break;
				case HumanType.KNIGHT_5:
					{
						damageEffectSword.SetTrigger("PlayTrigger");
						trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
						{
							AfterDamage();
						});
					}
					break;
				case HumanType.HUNTER_2:
					{
						damageEffectHit.SetTrigger("PlayTrigger");
						ice.SetActive(true);
						M_SoundManager.Instance.arrow_ice.Play();

						// Bosses use their own ice stun length. In both branches the step callback
						// hides the ice before OnComplete runs, so AfterDamage on this tween sees
						// it inactive.
						if (isBoss)
						{
							trans.DOShakePosition(SettingVar.iceStunBossTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnStepComplete(() =>
							{
								ice.SetActive(false);
							}).OnComplete(() =>
							{
								AfterDamage();
							});
						}
						else
						{
							trans.DOShakePosition(SettingVar.iceStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnStepComplete(() =>
							{
								ice.SetActive(false);
							}).OnComplete(() =>
							{
								AfterDamage();
							});
						}
					}
					break;
				case HumanType.MAGICIAN_1:
					{
						damageEffectHit.SetTrigger("PlayTrigger");
						trans.DOShakePosition(SettingVar.heroMineAttackstunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
						{
							AfterDamage();
						});
					}
					break;
				case HumanType.MAGICIAN_3:
					{
						damageEffectHit.SetTrigger("PlayTrigger");
						thunder.SetActive(true);

						trans.DOShakePosition(SettingVar.thunderStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnStepComplete(() =>
						{
							thunder.SetActive(false);
						}).OnComplete(() =>
						{
							AfterDamage();
						});
					}
					break;
				case HumanType.MAGICIAN_4:
					{
						damageEffectHit.SetTrigger("PlayTrigger");
						trans.DOShakePosition(SettingVar.meteoStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
						{
							AfterDamage();
						});
					}
					break;
				default:
					{
						damageEffectHit.SetTrigger("PlayTrigger");
						trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
						{
							AfterDamage();
						});
					}
					break;
			}

			// Damage grows linearly with hero level: with start damage 10, upgrade step 2 and
			// level 3 it is 10 + 2 * 2 = 14. Types numbered humanCount + 1 or above still shake
			// and stun but deal no damage.
			int heroTypeNumber = (int)tmpHeroType;
			if (heroTypeNumber < (SettingVar.humanCount + 1)) 
			{
				hp -= SettingVar.heroStartDamage[heroTypeNumber] + (SettingVar.riseAttackUpgrade[heroTypeNumber] * (heroLevel[heroTypeNumber] - 1));
			}

			// Update HpBar Ratio
			enemyHpBarFront.fillAmount = (float)hp / maxHp;

			if (hp <= 0)
			{
				Die();
			}
		}
	}

	/// <summary>
	/// isArrive is set so Update leaves the walking branch; in the idle branch the isDie checks
	/// stop any further shot or dash.
	/// </summary>
	public void Die()
	{
		trans.DOKill();
		isArrive = true;
		isDie = true;
		col.enabled = false;
		animator.SetBool("IsIdle", true);
		animator.SetTrigger("DeadTrigger");
		enemyHpBarTrans.gameObject.SetActive(false);

		if (isBoss)
		{
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CLEAR_BOSS, this, this);
		}
		M_EventManager.Instance.PostNotification(EVENT_TYPE.KILL_ENEMY, this, this);
		M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA, this, 0.05f);
	}

	/// <summary>
	/// The object is deactivated rather than destroyed, so it can be reused through SetInfo.
	/// </summary>
	public void AfterDie()
	{
		this.gameObject.SetActive(false);
	}

	void ShotBullet()
	{
		if (!isDie)
		{
			animator.SetTrigger("AttackTrigger");
			// Each shot starts at the fire point and heads straight down; the event carries the
			// enemy type, power and boss flag.
			EnemyAttackShotStruct tmpShot = new EnemyAttackShotStruct(firePos.position, Vector3.down, enemyType, power, isBoss);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.SHOT_ENEMY_ATTACK, this, tmpShot);
			shotTimer = 0;
		}
	}

	void MoveAttack()
	{
		// A dash moves at 1.8 times the base speed. realMoveSpeed is set back to moveSpeed only
		// when SetInfo runs again.
		realMoveSpeed = moveSpeed * 1.8f;
		animator.SetBool("IsIdle", false);

		// The dash keeps the current y and z, so it is purely horizontal.
		if (isNowLeft)
		{
			destination = new Vector3((Random.Range(rightMin, rightMax)), trans.position.y, trans.position.z);
			isNowLeft = false;
			isArrive = false;
		}
		else
		{
			destination = new Vector3((Random.Range(-rightMax, -rightMin)), trans.position.y, trans.position.z);
			isNowLeft = true;
			isArrive = false;
		}

		shotTimer = 0;
	}

	void Update()
	{
		if (isMovePossibleDamage)
		{
			if (isBlackHole)
			{
				trans.position = Vector3.MoveTowards(trans.position, blackHolePos, SettingVar.blackHoleEnterSpeed * Time.deltaTime);
			}
			else if (!isArrive && !isDie)
			{
				// 뛸때 설정
				if (animator.GetBool("IsIdle"))
				{
					animator.SetBool("IsIdle", false);
				}

				trans.position = Vector3.MoveTowards(trans.position, destination, realMoveSpeed * Time.deltaTime);
				// Exact comparison works because MoveTowards returns the target itself once it is
				// within one step.
				if (trans.position == destination)
				{
					isArrive = true;

					// On arrival the enemy is turned to face the egg with the same sign rule as in
					// SetInfo.
					if (trans.position.x > eggPos.x)
					{
						trans.DOScaleX(Mathf.Abs(trans.localScale.x), 0);
					}
					else
					{
						trans.DOScaleX(-Mathf.Abs(trans.localScale.x), 0);
					}
				}
			}
			else
			{
				// 쏠때 설정
				if (!animator.GetBool("IsIdle"))
				{
					animator.SetBool("IsIdle", true);
				}

				shotTimer += Time.deltaTime;

				// Random.Range with int bounds excludes the upper one, so each time the timer
				// passes shotSpeed there is a 1 in 5 chance to dash and otherwise a shot.
				if (shotTimer > shotSpeed)
				{
					if (!isDie)
					{
						if (Random.Range(0, 5) == 0)
						{
							MoveAttack();
						}
						else
						{
							ShotBullet();
						}
					}
				}
			}

			// The hp bar is a screen-space UI element kept one world unit below the enemy through
			// hpPos.
			enemyHpBarTrans.position = Camera.main.WorldToScreenPoint(trans.position + hpPos);
		}
	}

	public void BlackHoleEnter(Vector2 colPos) 
	{
		// The entry position is stored so BlackHoleExitCor can tween back to it.
		blackHoleEnterPos = trans.position;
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
		// The pull flag is cleared halfway through the 0.6 s return tween, so normal movement
		// resumes while the tween still runs.
		trans.DOMove(blackHoleEnterPos, 0.6f).SetEase(Ease.OutBack);
		yield return new WaitForSeconds(0.3f);
		isBlackHole = false;
	}

	void ShieldColliderEnter()
	{
		// Marking arrival stops the walk, so the idle branch can shoot during the 0.5 s push of 4
		// units upward; clearing it afterwards sends the enemy back toward its destination.
		isArrive = true;
		Vector3 tmpDir = Vector3.up;

		trans.DOMove(trans.position + 4f * tmpDir, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
		{
			isArrive = false;
		});
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if (!isDie)
		{
			// Each egg contact posts the enemy's power as the damage, but not while a black hole
			// is pulling the enemy.
			if (col.tag.Equals("Egg") && !isBlackHole)
			{
                M_EventManager.Instance.PostNotification(EVENT_TYPE.HIT_EGG, this, power);
                M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA, this, 0.05f);
			}
			else if (col.tag.Equals("ShieldCollider"))
			{
				ShieldColliderEnter();
			}
			else if (col.tag.Equals("Hero"))
			{
				// Objects tagged Hero must carry an O_HeroDamageCollider, which receives the
				// enemy's power.
				col.GetComponent<O_HeroDamageCollider>().Damage(power);
			}
		}
	}
}
