/*
 * Runs one enemy from spawn to death. SetInfo resets and places it, and Update walks it toward its
 * destination, or toward a black hole point, while keeping its screen-space health bar under it.
 * The hit methods subtract health, pause its tweens for a stun shake and call Die at zero. Two
 * flags gate movement: isMovePossible, cleared by a boss clear, the shield push and egg contact,
 * and isMovePossibleDamage, cleared by each hit and restored by AfterDamage once no ice or thunder
 * overlay is showing. Reaching the egg runs BombEgg instead of Die, which damages the egg by
 * power.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using System;
using ZennoVia.EnumList;





/// <summary>
/// Each per-life value is reset in SetInfo, so SetInfo must run before each use of the object,
/// including after Die or BombEgg has deactivated it. Listeners are added once in Start, which
/// Unity runs once per object, so they stay registered across these reuses.
/// </summary>
public class ENEMY_0 : MonoBehaviour,IEnemy
{

    public EnemyType enemyType { get; set; }
    public int maxHp { get; set; }
    [SerializeField]
    public int hp { get; set; }
    public int power { get; set; }

    public float moveSpeed { get; set; }
    public float shotSpeed { get; set; }

    /// <summary>
    /// Offset from the enemy's position where the health bar is anchored; SetInfo sets it to half a
    /// unit below.
    /// </summary>
    public Vector3 hpPos { get; set; }
    /// <summary>
    /// Its x decides facing in SetInfo and BlackHoleExitCor, and its y is the height BombEgg drops
    /// the enemy to.
    /// </summary>
    public Vector3 eggPos { get; set; }
    public Vector3 destination { get; set; }
    public Vector3 initPos { get; set; }

    public Image enemyHpBarFront { get; set; }
    public Transform enemyHpBarTrans { get; set; }

    public Transform trans { get; set; }
    public GameObject ice { get; set; }
    public GameObject thunder { get; set; }
    /// <summary>
    /// Set by Die and by egg contact. While true, hits, triggers, black hole exits and the
    /// clear-and-start events do nothing.
    /// </summary>
    private bool isDie;
    private bool isBlackHole;
    /// <summary>
    /// World point Update pulls the enemy toward while isBlackHole is set.
    /// </summary>
    private Vector2 blackHolePos;
    /// <summary>
    /// Position at the moment of entry, where BlackHoleExitCor sends the enemy back.
    /// </summary>
    private Vector2 blackHoleEnterPos;


    private Animator animator;
    private Animator damageEffectSword;
    private Animator damageEffectHit;
    private SpriteRenderer spriteRenderer;
    private Collider2D col;

    /// <summary>
    /// Indexed by the integer value of a HumanType. Awake sizes it humanCount + 1, and SetInfo
    /// replaces it with the saved user levels.
    /// </summary>
    public int[] heroLevel { get; set; }
    public int miniDragonLevel { get; set; }

    public bool isBoss { get; set; }


    /// <summary>
    /// Cleared by a boss clear, the shield push and egg contact. Update moves the enemy only while
    /// both this and isMovePossibleDamage are true.
    /// </summary>
    private bool isMovePossible = true;
    /// <summary>
    /// Cleared by every hit and set back only in AfterDamage or SetInfo.
    /// </summary>
    private bool isMovePossibleDamage = true;

    void Awake()
    {
        col = GetComponent<Collider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        heroLevel = new int[SettingVar.humanCount + 1];

        // Child order is fixed: child 0 is the ice overlay, child 1 the thunder overlay, and
        // children 3 and 4 hold the hit and sword effect animators.
        trans = transform;
        ice = trans.GetChild(0).gameObject;
        thunder = trans.GetChild(1).gameObject;
        animator = GetComponent<Animator>();
        damageEffectHit = trans.GetChild(3).GetComponent<Animator>();
        damageEffectSword = trans.GetChild(4).GetComponent<Animator>();

    }

    void Start()
    {
        InitEventListener();
    }

    /// <summary>
    /// CLEAR_BOSS_AND_START and STAGE_CLEAR_SEND_UI both end every living enemy the same way, while
    /// CLEAR_BOSS only stops movement.
    /// </summary>
    public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
    {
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

    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EVENT_TYPE.CLEAR_BOSS, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.CLEAR_BOSS_AND_START, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.STAGE_CLEAR_SEND_UI, OnEvent);
    }

    private void OnClearBossAndStart()
    {
        if (!isDie)
        {



            // Killing first keeps a running stun shake or move from competing with the final
            // shake. With one loop the step callback fires once at the end, so the sound plays
            // once just before Die.
            trans.DOKill();
            trans.DOShakePosition(0.7f, 0.23f, 16, 40f).OnStepComplete(() =>
            {
               
                M_SoundManager.Instance.enemy_damage_slime.Play();
                
            }).OnComplete(() =>
            {
                Die();
            });

        }
    }

    private void OnClearBoss()
    {
        // Stops the walk without killing the enemy; SetInfo sets the flag back for its next life.
        isMovePossible = false;
    }



    public void SetInfo(EnemyType tmpEnemyType, Vector3 tmpInitPos, Vector3 tmpDestination, Vector3 tmpEggPos, float tmpMoveSpeed, float tmpShotSpeed, int tmpHp, int tmpPower, GameObject enemyHpBar, bool tmpIsBoss)
    {
        // Scale is set before facing, because the facing step only flips the sign of the x scale
        // chosen here.
        isBoss = tmpIsBoss;

        if (isBoss)
        {
            trans.localScale = Vector3.one * SettingVar.bossEnemyScale;
            enemyHpBar.transform.localScale = Vector3.one * 2;
        }
        else
        {
            trans.localScale = Vector3.one * 1.5f;
            enemyHpBar.transform.localScale = Vector3.one;
        }

        // Clears what a previous life may have left: red tint, damage animation, stop flags and
        // black hole state.
        spriteRenderer.color = Color.white;
        animator.SetBool("IsDamage", false);
        isMovePossibleDamage = true;
        isBlackHole = false;
        isMovePossible = true;
        heroLevel = M_DataManager.Instance.dbUser.heroLevel;

        enemyType = tmpEnemyType;

        hpPos = new Vector3(0, -0.5f, 0);
        col.enabled = true;
        isDie = false;
        power = tmpPower;

        enemyHpBarTrans = enemyHpBar.transform;
        enemyHpBarFront = enemyHpBarTrans.GetChild(0).GetComponent<Image>();
        enemyHpBarFront.fillAmount = 1;

        maxHp = tmpHp;
        hp = tmpHp;

        initPos = tmpInitPos;
        destination = tmpDestination;
        eggPos = tmpEggPos;
        moveSpeed = tmpMoveSpeed;
        shotSpeed = tmpShotSpeed;

        ice.SetActive(false);
        thunder.SetActive(false);

        // A zero-duration DOScaleX applies the facing at once. For example, a normal enemy at
        // scale 1.5 spawned right of the egg keeps 1.5, and one spawned left of it gets -1.5.
        if (initPos.x > eggPos.x)
        {
            trans.DOScaleX(Mathf.Abs(trans.localScale.x), 0);
        }
        else
        {
            trans.DOScaleX(-Mathf.Abs(trans.localScale.x), 0);
        }

        trans.position = initPos;

    }

    /// <summary>
    /// Item damage is a share of maxHp rather than a fixed amount, and bosses take a further
    /// reduced share.
    /// </summary>
    public void HitEnemyItem(ItemType tmpItemType)
    {
        if (!isDie)
        {
            M_SoundManager.Instance.enemy_damage_slime.Play();
            if (!ice.activeSelf && !thunder.activeSelf) trans.DOPause();   // during an ice or thunder stun, its pause already holds them and its shake goes on
            // Stops Update's walk until AfterDamage runs at the end of the shake started below.
            isMovePossibleDamage = false;





            animator.SetBool("IsDamage", true);
            spriteRenderer.color = Color.red;






            switch (tmpItemType)
            {
                case ItemType.ITEM_1_LASER:
                    {
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
                        {
                            AfterDamage();
                        });
                        if (isBoss)
                        {
                            // For example, with maxHp 1000 and a share of 0.3, a boss loses
                            // (int)(1000 * 0.3 * 0.1) = 30 and a normal enemy 300. The int cast
                            // drops any fraction.
                            hp -= (int)((float)maxHp * SettingVar.itemLaserDamage * 0.1f);
                        }
                        else
                        {
                            hp -= (int)((float)maxHp * SettingVar.itemLaserDamage);
                        }
                        break;
                    }
                case ItemType.ITEM_3_ALL:
                    {
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
                        {
                            AfterDamage();
                        });
                        // Bosses take 15 percent of the normal meteor share here, and 20 percent
                        // of the fire share below.
                        if (isBoss)
                        {
                            hp -= (int)((float)maxHp * SettingVar.itemMeteoDamage * 0.15f);
                        }
                        else
                        {
                            hp -= (int)((float)maxHp * SettingVar.itemMeteoDamage);
                        }
                        break;
                    }
                case ItemType.ITEM_2_FIRE:
                    {
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
                        {
                            AfterDamage();
                        });
                        if (isBoss)
                        {
                            hp -= (int)((float)maxHp * SettingVar.itemFireDamage * 0.2f);
                        }
                        else
                        {
                            hp -= (int)((float)maxHp * SettingVar.itemFireDamage);
                        }
                        break;
                    }








            }


            // hp can fall below zero, so this ratio can be negative before Die runs; the UI Image
            // clamps its fill to zero.
            enemyHpBarFront.fillAmount = (float)hp / maxHp;



            if (hp <= 0)
            {
                Die();
            }
        }
    }


    /// <summary>
    /// Called when a hit's shake completes. If an ice or thunder overlay is still showing, another
    /// stun is in progress, so the enemy stays stopped and red. That stun's own shake clears its
    /// overlay in OnStepComplete, which DOTween runs before OnComplete, so its AfterDamage call
    /// finds both overlays off and resumes.
    /// </summary>
    private void AfterDamage()
    {
        if (!ice.activeSelf && !thunder.activeSelf)
        {
            isMovePossibleDamage = true;
            // Resumes the tweens the hit methods paused.
            trans.DOPlay();
            animator.SetBool("IsDamage", false);
            spriteRenderer.color = Color.white;
        }
    }

    /// <summary>
    /// The hero type chooses only the effect and stun length; damage comes from the level formula
    /// after the switch.
    /// </summary>
    public void HitEnemy(HumanType tmpHeroType)
    {
        if (!isDie)
        {
            M_SoundManager.Instance.enemy_damage_slime.Play();
            if (!ice.activeSelf && !thunder.activeSelf) trans.DOPause();   // during an ice or thunder stun, its pause already holds them and its shake goes on
            isMovePossibleDamage = false;





            animator.SetBool("IsDamage", true);
            spriteRenderer.color = Color.red;

            switch (tmpHeroType)
            {
                // Every knight type plays the sword effect with the standard stun.
                case HumanType.KNIGHT_0:
                    {
                        damageEffectSword.SetTrigger("PlayTrigger");
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
                        {
                            AfterDamage();
                        });
                        break;
                    }
                case HumanType.KNIGHT_1:
                    {
                        damageEffectSword.SetTrigger("PlayTrigger");
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
                        {
                            AfterDamage();
                        });
                        break;
                    }
                case HumanType.KNIGHT_2:
                    {
                        damageEffectSword.SetTrigger("PlayTrigger");
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
                        {
                            AfterDamage();
                        });
                        break;
                    }
                case HumanType.KNIGHT_3:
                    {
                        damageEffectSword.SetTrigger("PlayTrigger");
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
                        {
                            AfterDamage();
                        });
                        break;
                    }
                case HumanType.KNIGHT_4:
                    {
                        damageEffectSword.SetTrigger("PlayTrigger");
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
                        {
                            AfterDamage();
                        });
                        break;
                    }
                case HumanType.KNIGHT_5:
                    {
                        damageEffectSword.SetTrigger("PlayTrigger");
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
                        {
                            AfterDamage();
                        });
                        break;
                    }
                // The ice overlay shows for the whole stun, which lasts longer for a boss. While
                // it is on, AfterDamage calls from other hits leave the enemy stopped until this
                // shake ends.
                case HumanType.HUNTER_2:
                    {
                        damageEffectHit.SetTrigger("PlayTrigger");
                        ice.SetActive(true);
                       
                        M_SoundManager.Instance.arrow_ice.Play();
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

                        break;
                    }
                case HumanType.MAGICIAN_1:
                    {
                        damageEffectHit.SetTrigger("PlayTrigger");
                        trans.DOShakePosition(SettingVar.heroMineAttackstunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
                        {
                            AfterDamage();
                        });
                        break;
                    }
                // Thunder follows the ice pattern with one stun time for all enemies.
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
                        break;
                    }
                case HumanType.MAGICIAN_4:
                    {
                        damageEffectHit.SetTrigger("PlayTrigger");
                        trans.DOShakePosition(SettingVar.meteoStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
                        {
                            AfterDamage();
                        });
                        break;
                    }

                default:
                    {
                        damageEffectHit.SetTrigger("PlayTrigger");
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20).OnComplete(() =>
                        {
                            AfterDamage();
                        });
                        break;
                    }
            }




            // For example, with start damage 10, rise 2 and hero level 3, hp drops by 10 + 2 * (3
            // - 1) = 14. A type whose value is above humanCount still stuns but deals no damage.
            var heroType = (int)tmpHeroType;
            if (heroType < SettingVar.humanCount + 1)
            {
                hp -= SettingVar.heroStartDamage[heroType] + SettingVar.riseAttackUpgrade[heroType] * (heroLevel[heroType] - 1);
            }

            enemyHpBarFront.fillAmount = (float)hp / maxHp;



            if (hp <= 0)
            {
                Die();
            }
        }
    }

    /// <summary>
    /// isDie and the disabled collider come first so later hits and triggers skip this enemy, and
    /// DOKill stops any stun shake before the fall.
    /// </summary>
    private void Die()
    {
        isDie = true;
        col.enabled = false;
        if (isBoss)
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CLEAR_BOSS, this, this);
        }
        M_EventManager.Instance.PostNotification(EVENT_TYPE.KILL_ENEMY, this, this);
        trans.DOKill();
        // A single 0.2 s hop that ends one unit lower. Its one step hides the health bar, and its
        // completion deactivates the object.
        trans.DOJump(new Vector3(trans.position.x, trans.position.y - 1f, 0), 0.5f, 1, 0.2f).OnStepComplete(() =>
        {
            enemyHpBarTrans.gameObject.SetActive(false);
        }).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA, this, 0.05f);
    }

    /// <summary>
    /// MoveTowards stops exactly at the target rather than overshooting it. The health bar follows
    /// every frame, whether or not the enemy moves, converted to screen space with the main camera.
    /// </summary>
    void Update()
    {

        if (isMovePossible && isMovePossibleDamage)
        {
            if (isBlackHole)
            {

                trans.position = Vector3.MoveTowards(trans.position, blackHolePos, SettingVar.blackHoleEnterSpeed * Time.deltaTime);
            }
            else
            {
                trans.position = Vector3.MoveTowards(trans.position, destination, moveSpeed * Time.deltaTime);
            }

        }






        enemyHpBarTrans.position = Camera.main.WorldToScreenPoint(trans.position + hpPos);
    }

    //블랙홀
    public void BlackHoleEnter(Vector2 colPos)
    {
        // Remembers where the pull began so BlackHoleExitCor can return the enemy there.
        blackHoleEnterPos = trans.position;
        isBlackHole = true;
        blackHolePos = colPos;

    }

    public void BlackHoleExit()
    {
        // Skipped for a dead enemy so no tween or coroutine starts on it.
        if (!isDie)
        {
            StartCoroutine(BlackHoleExitCor());
        }
    }

    public IEnumerator BlackHoleExitCor()
    {
        trans.DOMove(blackHoleEnterPos, 0.6f).SetEase(Ease.OutBack);
        // The wait matches the tween's 0.6 s, so isBlackHole stays set until the return move ends.
        // Facing is then recomputed from the current x against the egg, as in SetInfo.
        yield return new WaitForSeconds(0.6f);
        isBlackHole = false;

        if (trans.position.x > eggPos.x)
        {
            trans.DOScaleX(Mathf.Abs(trans.localScale.x), 0);
        }
        else
        {
            trans.DOScaleX(-Mathf.Abs(trans.localScale.x), 0);
        }
    }

    /// <summary>
    /// Runs instead of Die when the enemy reaches the egg. It polls once per frame until no black
    /// hole holds the enemy, then disables the collider, shakes, drops to the egg's height and
    /// posts KILL_ENEMY and HIT_EGG with its power. It never calls Die, so a boss ending this way
    /// does not post CLEAR_BOSS.
    /// </summary>
    public IEnumerator BombEgg()
    {
        while (true)
        {
            if (!isBlackHole)
            {
                col.enabled = false;
                trans.DOKill();
                trans.DOShakePosition(0.2f, new Vector3(0.2f, 0.2f, 0), 20, 20f);
                // Each wait covers the tween just started, so the shake, the drop and the
                // notifications run one after another.
                yield return new WaitForSeconds(0.3f);
                trans.DOMoveY(eggPos.y, 0.3f);
                yield return new WaitForSeconds(0.3f);
                M_EventManager.Instance.PostNotification(EVENT_TYPE.KILL_ENEMY, this, this);
                M_EventManager.Instance.PostNotification(EVENT_TYPE.HIT_EGG, this, power);
                M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA, this, 0.05f);
                enemyHpBarTrans.gameObject.SetActive(false);
                gameObject.SetActive(false);
                yield break;
            }
            yield return null;


        }




    }
    private void ShieldColliderEnter()
    {
        isMovePossible = false;
        // This pushes the enemy up by the shield distance, and movement resumes when the push
        // ends.
        trans.DOMove(trans.position + SettingVar.itemShieldBack * Vector3.up, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            isMovePossible = true;
        });
    }
    /// <summary>
    /// The parameter hides the col field, so the tags checked here belong to the other collider.
    /// Egg contact during a black hole pull is ignored, and the hero branch deals power on every
    /// trigger entry.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (!isDie)
        {
            if (col.tag.Equals("Egg") && !isBlackHole)
            {
                isMovePossible = false;
                // Set at once so hits and clear events skip the enemy during BombEgg's sequence.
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
}
