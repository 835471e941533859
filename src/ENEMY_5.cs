/*
 * Runs one reusable enemy that drifts across the screen, bounces off the viewport edges, and at
 * intervals asks the event manager to place a mine or fire a shot. Awake caches components,
 * SetInfo prepares each new life, and Update moves the enemy and keeps its screen-space hp bar
 * under it. Hero hits and item hits pause its tweens, play a stun shake and take hp away, and Die
 * runs once hp reaches zero. AfterDamage lets it move again once no ice or thunder stun is
 * showing. Black-hole and shield contacts take over the normal path for a while. Die posts kill
 * and boss-clear notifications, then sinks the enemy and deactivates it.
 */
#region

using System;
using System.Collections;
using ZennoVia.EnumList;
using DG.Tweening;
using EZObjectPools;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

#endregion

public class ENEMY_5 : MonoBehaviour, IEnemy
{
public EnemyType enemyType { get; set; }
public int maxHp { get; set; }
public int hp { get; set; }
public int power { get; set; }
public float moveSpeed { get; set; }
public float shotSpeed { get; set; }
public Vector3 hpPos { get; set; }

public Vector3 eggPos { get; set; }
/// <summary>
/// This is a direction, not a target point. Update adds destination * moveSpeed * deltaTime each
/// frame, and AdjustRotation flips the sign of its components at the screen bounds.
/// </summary>
public Vector3 destination { get; set; }
private EZObjectPool minePool;
public Vector3 initPos { get; set; }
public Image enemyHpBarFront { get; set; }
public Transform enemyHpBarTrans { get; set; }
public Transform trans { get; set; }
public GameObject ice { get; set; }
public GameObject thunder { get; set; }
/// <summary>
/// Both timers count seconds since the last shot or mine. Update compares them with shotSpeed and
/// enemyMineCoolTime, so shotSpeed acts as the interval between shots.
/// </summary>
private float shotTimer;
private float mineTimer;
/// <summary>
/// There are two separate movement gates. Boss clear and shield knockback clear isMovePossible. Any
/// hit clears isMovePossibleDamage until AfterDamage sets it again. Update does nothing at all
/// while isMovePossibleDamage is false.
/// </summary>
private bool isMovePossible = true;
private bool isMovePossibleDamage = true;
private float enemyMineCoolTime;
public int[] heroLevel { get; set; }

/// <summary>
/// Every hit, mine, shot and event handler checks isDie, so a death is handled once per life. Die
/// sets it and SetInfo clears it.
/// </summary>
private bool isDie;
private GameObject nowBullet;
private bool isArrive;
public bool isBoss { get; set; }
public int miniDragonLevel { get; set; }
/// <summary>
/// While isBlackHole is set, Update pulls the enemy toward blackHolePos. blackHoleEnterPos keeps
/// the spot where the enemy was caught, so BlackHoleExitCor can return it there.
/// </summary>
private bool isBlackHole;
private Vector2 blackHolePos;
private Vector2 blackHoleEnterPos;
private SpriteRenderer spriteRenderer;
private Animator animator;
private Collider2D col;
private Animator damageEffectSword;
private Animator damageEffectHit;

/// <summary>
/// Children are found by sibling index, so the prefab must keep ice at child 0, thunder at 1, the
/// hit effect at 3 and the sword effect at 4.
/// </summary>
private void Awake()
{
    col = GetComponent<Collider2D>();
    animator = GetComponent<Animator>();
    spriteRenderer = GetComponent<SpriteRenderer>();
    heroLevel = new int[SettingVar.humanCount + 1];
    trans = transform;
    ice = trans.GetChild(0).gameObject;
    thunder = trans.GetChild(1).gameObject;
    damageEffectHit = trans.GetChild(3).GetComponent<Animator>();
    damageEffectSword = trans.GetChild(4).GetComponent<Animator>();
}

private void Start()
{
    InitEventListener();
}

/// <summary>
/// CLEAR_BOSS_AND_START and STAGE_CLEAR_SEND_UI both lead to the shake-and-die sequence. CLEAR_BOSS
/// only stops normal movement.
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

/// <summary>
/// DOKill(false) ends running tweens without completing them, so a pending AfterDamage callback
/// never fires. With no loops, OnStepComplete fires once when the 0.7 s shake ends, which plays the
/// sound, and then Die runs.
/// </summary>
private void OnClearBossAndStart()
{
    if (isDie == false)
    {
        trans.DOKill(false);
        trans.DOShakePosition(0.7f, 0.23f, 16, 40, false, true)
            .OnStepComplete(() => { M_SoundManager.Instance.enemy_damage_general.Play(); })
            .OnComplete(() => { Die(); });
    }
}

private void OnClearBoss()
{
    isMovePossible = false;
}

/// <summary>
/// Resets every per-life field so a deactivated enemy can be used again. The boss flag selects
/// SettingVar.bossEnemyScale for the sprite and a 2x hp bar instead of 1.5x.
/// </summary>
public void SetInfo(EnemyType tmpEnemyType, Vector3 tmpInitPos, Vector3 tmpDestination, Vector3 tmpEggPos,
    float tmpMoveSpeed, float tmpShotSpeed, int tmpHp, int tmpPower, GameObject enemyHpBar, bool tmpIsBoss)
{
    col.enabled = true;
    isBoss = tmpIsBoss;
    if (isBoss)
    {
        trans.localScale = Vector3.one * SettingVar.bossEnemyScale;
        enemyHpBar.transform.localScale = Vector3.one * 2.0f;
    }
    else
    {
        trans.localScale = Vector3.one;
        enemyHpBar.transform.localScale = Vector3.one * 1.5f;
    }
    
    animator.SetBool("IsDamage", false);
    spriteRenderer.color = Color.white;
    isMovePossibleDamage = true;
    isMovePossible = true;
    shotTimer = 0;
    // mineTimer starts at 3 while shotTimer starts at 0. With a cool time of 10, the first mine
    // comes after 7 s, while the first shot waits the full shotSpeed.
    mineTimer = 3;
    isBlackHole = false;
    // This replaces the array built in Awake with the user's stored hero levels, which HitEnemy
    // indexes by hero type.
    heroLevel = M_DataManager.Instance.dbUser.heroLevel;
    enemyType = tmpEnemyType;
    // This is a world-space offset below the enemy. Update converts trans.position + hpPos to
    // screen space to place the bar.
    hpPos = new Vector3(0, -1.8f, 0);
    GetComponent<BoxCollider2D>().enabled = true;

    isDie = false;
    enemyHpBarTrans = enemyHpBar.transform;
    enemyHpBarFront = enemyHpBarTrans.GetChild(0).GetComponent<Image>();
    enemyHpBarFront.fillAmount = 1;
    maxHp = tmpHp;
    hp = tmpHp;
    enemyMineCoolTime = SettingVar.enemyMineCoolTime;
    power = tmpPower;
    initPos = tmpInitPos;
    destination = tmpDestination;
    eggPos = tmpEggPos;
    moveSpeed = tmpMoveSpeed;
    shotSpeed = tmpShotSpeed;
    isArrive = false;
    minePool = GetComponent<EZObjectPool>();
    ice.SetActive(false);
    thunder.SetActive(false);
    trans.position = initPos;
}

/// <summary>
/// Item damage is a fraction of maxHp, so it scales with how tough the enemy is. Bosses take only a
/// share of it: 10% for laser, 15% for ITEM_3_ALL and 7% for fire.
/// </summary>
public void HitEnemyItem(ItemType tmpItemType)
{
    if (isDie == false)
    {
        M_SoundManager.Instance.enemy_damage_general.Play();
        isMovePossibleDamage = false;
        animator.SetBool("IsDamage", true);
        if (!ice.activeSelf && !thunder.activeSelf) trans.DOPause();   // during an ice or thunder stun, its pause already holds them and its shake goes on
        spriteRenderer.color = Color.red;

        switch (tmpItemType)
        {
            case ItemType.ITEM_1_LASER:
            {
                trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true)
                    .OnComplete(() => { AfterDamage(); });
                if (isBoss)
                {
                    // For example, maxHp 1000 with itemLaserDamage 0.2 deals 200 to a normal enemy
                    // but (int)(1000*0.2*0.1) = 20 to a boss. The cast truncates, so a product
                    // below 1 deals 0.
                    hp -= (int) (maxHp * SettingVar.itemLaserDamage * 0.1f);
                }
                else
                {
                    hp -= (int) (maxHp * SettingVar.itemLaserDamage);
                }
            }
                break;
            case ItemType.ITEM_3_ALL:
            {
                trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true)
                    .OnComplete(() => { AfterDamage(); });
                if (isBoss)
                {
                    hp -= (int) (maxHp * SettingVar.itemMeteoDamage * 0.15f);
                }
                else
                {
                    hp -= (int) (maxHp * SettingVar.itemMeteoDamage);
                }
            }
                break;
            case ItemType.ITEM_2_FIRE:
            {
                trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true)
                    .OnComplete(() => { AfterDamage(); });
                if (isBoss)
                {
                    hp -= (int) (maxHp * SettingVar.itemFireDamage * 0.07f);
                }
                else
                {
                    hp -= (int) (maxHp * SettingVar.itemFireDamage);
                }
            }
                break;
        }

        // hp is not clamped, so it can drop below zero and this ratio with it.
        enemyHpBarFront.fillAmount = (float) hp / maxHp;

        if (hp <= 0 && isDie == false)
        {
            Die();
        }
    }
}

/// <summary>
/// Every stun shake calls this when it completes. Ice and thunder shakes hide their marker in
/// OnStepComplete before their OnComplete reaches here. A shorter ordinary shake that ends while a
/// marker is still shown leaves the enemy frozen.
/// </summary>
private void AfterDamage()
{
    if (!ice.activeSelf && !thunder.activeSelf)
    {
        isMovePossibleDamage = true;
        trans.DOPlay();
        spriteRenderer.color = Color.white;
        animator.SetBool("IsDamage", false);
    }
}

/// <summary>
/// The hero type picks the effect and the stun length. Knights play the sword effect with the
/// standard stun. HUNTER_2 freezes with ice, longer for bosses. MAGICIAN_3 shows thunder.
/// MAGICIAN_1 and MAGICIAN_4 use their own stun times, and all other types get the hit effect with
/// the standard stun.
/// </summary>
public void HitEnemy(HumanType tmpHeroType)
{
    if (isDie == false)
    {
        //색 발그레
        M_SoundManager.Instance.enemy_damage_general.Play();
        animator.SetBool("IsDamage", true);
        if (!ice.activeSelf && !thunder.activeSelf) trans.DOPause();   // during an ice or thunder stun, its pause already holds them and its shake goes on
        spriteRenderer.color = Color.red;
        isMovePossibleDamage = false;
        switch (tmpHeroType)
        {
            case HumanType.KNIGHT_0:
            {
                damageEffectSword.SetTrigger("PlayTrigger");
                trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true)
                    .OnComplete(() => { AfterDamage(); });
                break;
            }
            case HumanType.KNIGHT_1:
            {
                damageEffectSword.SetTrigger("PlayTrigger");
                trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true)
                    .OnComplete(() => { AfterDamage(); });
                break;
            }
            case HumanType.KNIGHT_2:
            {
                damageEffectSword.SetTrigger("PlayTrigger");
                trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true)
                    .OnComplete(() => { AfterDamage(); });
                break;
            }
            case HumanType.KNIGHT_3:
            {
                damageEffectSword.SetTrigger("PlayTrigger");
                trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true)
                    .OnComplete(() => { AfterDamage(); });
                break;
            }
            case HumanType.KNIGHT_4:
            {
                damageEffectSword.SetTrigger("PlayTrigger");
                trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true)
                    .OnComplete(() => { AfterDamage(); });
                break;
            }
            case HumanType.KNIGHT_5:
            {
                damageEffectSword.SetTrigger("PlayTrigger");
                trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true)
                    .OnComplete(() => { AfterDamage(); });
                break;
            }
            case HumanType.HUNTER_2:
            {
                damageEffectHit.SetTrigger("PlayTrigger");
                ice.SetActive(true);
                M_SoundManager.Instance.arrow_ice.Play();
                if (isBoss)
                {
                    // OnStepComplete runs before OnComplete, so the ice marker is already hidden
                    // when AfterDamage checks for it.
                    trans.DOShakePosition(SettingVar.iceStunBossTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true)
                        .OnStepComplete(() => { ice.SetActive(false); }).OnComplete(() => { AfterDamage(); });
                }
                else
                {
                    trans.DOShakePosition(SettingVar.iceStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true)
                        .OnStepComplete(() => { ice.SetActive(false); }).OnComplete(() => { AfterDamage(); });
                }

                break;
            }
            case HumanType.MAGICIAN_1:
            {
                damageEffectHit.SetTrigger("PlayTrigger");
                trans.DOShakePosition(SettingVar.heroMineAttackstunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true)
                    .OnComplete(() => { AfterDamage(); });
                break;
            }
            case HumanType.MAGICIAN_3:
            {
                damageEffectHit.SetTrigger("PlayTrigger");
                thunder.SetActive(true);
                trans.DOShakePosition(SettingVar.thunderStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true)
                    .OnStepComplete(() => { thunder.SetActive(false); }).OnComplete(() => { AfterDamage(); });
                break;
            }
            case HumanType.MAGICIAN_4:
            {
                damageEffectHit.SetTrigger("PlayTrigger");
                trans.DOShakePosition(SettingVar.meteoStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true)
                    .OnComplete(() => { AfterDamage(); });
                break;
            }
            default:
            {
                damageEffectHit.SetTrigger("PlayTrigger");
                trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true)
                    .OnComplete(() => { AfterDamage(); });
                break;
            }
        }


        // The damage grows linearly with hero level, and level 1 gives the base damage. For
        // example, base 10 and rise 2 at level 4 give 10 + 2*3 = 16. The bound keeps heroType
        // within the range heroLevel was sized to in Awake.
        var heroType = (int) tmpHeroType;
        if (heroType < SettingVar.humanCount + 1)
        {
            hp -= SettingVar.heroStartDamage[heroType] + SettingVar.riseAttackUpgrade[heroType] * (heroLevel[heroType] - 1);
        }

        enemyHpBarFront.fillAmount = (float) hp / maxHp;

        if (hp <= 0)
        {
            Die();
        }
    }
}

/// <summary>
/// Colliders are disabled and isDie is set first, so no later hit or trigger counts. A boss posts
/// CLEAR_BOSS, which every listening enemy of this class receives, stopping its movement.
/// </summary>
private void Die()
{
    col.enabled = false;
    isDie = true;
    GetComponent<BoxCollider2D>().enabled = false;
    if (isBoss)
    {
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CLEAR_BOSS, this, this);
    }

    M_EventManager.Instance.PostNotification(EVENT_TYPE.KILL_ENEMY, this, this);
    if (nowBullet != null)
    {
        nowBullet.SetActive(false);
    }

    shotTimer = 0;
    // Pending shakes are killed without completing, so AfterDamage cannot run after death. The
    // enemy then sinks 1 unit over 0.5 s, hides its bar at the end, and deactivates itself.
    trans.DOKill(false);
    trans.DOMoveY(new Vector3(trans.position.x, trans.position.y - 1).y, 0.5f).SetEase(Ease.InCubic)
        .OnStepComplete(() => { enemyHpBarTrans.gameObject.SetActive(false); })
        .OnComplete(() => { gameObject.SetActive(false); });

    M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA, this, 0.05f);
}

/// <summary>
/// This posts the current position to the manager, which places the mine. Resetting mineTimer
/// starts the next cool time.
/// </summary>
private void SetMine()
{
    if (isDie == false)
    {
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SET_MINE, this, trans.position);
        mineTimer = 0;
    }
}

/// <summary>
/// The shot goes straight down from the current position and carries the type, power and boss flag
/// in one struct.
/// </summary>
private void ShotBullet()
{
    if (isDie == false)
    {
        var tmpShotStruct = new EnemyAttackShotStruct(trans.position, Vector3.down, enemyType, power, isBoss);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SHOT_ENEMY_ATTACK, this, tmpShotStruct);
        shotTimer = 0;
    }
}

/// <summary>
/// During a hit stun this whole method is skipped, hp bar placement included. The tween shake moves
/// the enemy instead.
/// </summary>
private void Update()
{
    if (isMovePossibleDamage)
    {
        if (isBlackHole == false)
        {
            if (isMovePossible)
            {
                // destination is not normalized, so the actual speed is moveSpeed times the length
                // of destination.
                trans.position += destination * Time.deltaTime * moveSpeed;
                AdjustRotation(trans);

                enemyHpBarTrans.position = Camera.main.WorldToScreenPoint(trans.position + hpPos);
                mineTimer += Time.deltaTime;
                // Timers only advance on the normal path, so a caught or knocked-back enemy
                // neither lays mines nor shoots.
                if (mineTimer > enemyMineCoolTime)
                {
                    SetMine();
                }

                shotTimer += Time.deltaTime;
                if (shotTimer > shotSpeed)
                {
                    ShotBullet();
                }
            }
        }
        else
        {
            // The pull moves at constant speed and stops exactly at blackHolePos instead of
            // overshooting.
            trans.position = Vector3.MoveTowards(trans.position, blackHolePos,
                SettingVar.blackHoleEnterSpeed * Time.deltaTime);
        }

        enemyHpBarTrans.position = Camera.main.WorldToScreenPoint(trans.position + hpPos);
    }
}

public void BlackHoleEnter(Vector2 colPos)
{
    blackHoleEnterPos = trans.position;
    isBlackHole = true;
    blackHolePos = colPos;
}

public void BlackHoleExit()
{
    if (isDie == false)
    {
        StartCoroutine(BlackHoleExitCor());
    }
}

/// <summary>
/// Returns with an OutBack overshoot over 0.6 s and waits the same 0.6 s before giving control back
/// to the normal path. isBlackHole stays set until then.
/// </summary>
public IEnumerator BlackHoleExitCor()
{
    trans.DOMove(blackHoleEnterPos, 0.6f).SetEase(Ease.OutBack);
    yield return new WaitForSeconds(0.6f);
    isBlackHole = false;
    isArrive = false;
}

/// <summary>
/// The enemy is knocked up by SettingVar.itemShieldBack world units over 0.5 s, and normal movement
/// stays off until the tween completes.
/// </summary>
private void ShieldColliderEnter()
{
    isMovePossible = false;
    var dir = Vector3.up;
    trans.DOMove(trans.position + SettingVar.itemShieldBack * dir, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
    {
        isMovePossible = true;
    });
}

/// <summary>
/// The parameter col hides the cached field of the same name, so here it is the other collider. A
/// shield contact takes priority over a hero contact, which deals this enemy's power.
/// </summary>
private void OnTriggerEnter2D(Collider2D col)
{
    if (isDie == false)
    {
        if (col.tag.Equals("ShieldCollider"))
        {
            ShieldColliderEnter();
        }
        else if (col.tag.Equals("Hero"))
        {
            col.GetComponent<O_HeroDamageCollider>().Damage(power);
        }
    }
}

/// <summary>
/// Bounces the enemy by forcing the sign of each direction component. For example, past the left
/// edge (-1, -0.5) becomes (1, -0.5). Below eggPos.y it is forced upward, and above the top edge
/// downward.
/// </summary>
public void AdjustRotation(Transform obj)
{
    var viewPos = Camera.main.WorldToViewportPoint(obj.position);
    if (viewPos.x < 0.0f)
    {
        destination = new Vector3(Mathf.Abs(destination.x), destination.y);

        //방향 반대
    }

    if (viewPos.x > 1.0f)
    {
        destination = new Vector3(-Mathf.Abs(destination.x), destination.y);

        //방향 반대
    }

    if (trans.position.y < eggPos.y)
    {
        destination = new Vector3(destination.x, Mathf.Abs(destination.y));
    }

    if (viewPos.y > 1.0f)
    {
        destination = new Vector3(destination.x, -Mathf.Abs(destination.y));

        //방향 반대
    }
}
}
