/*
 * Runs one enemy that walks from its spawn point to a destination, then on a timer either shoots
 * toward the bottom of the screen or teleports to a random spot. Hits from heroes and items lower
 * its HP and stun it with a DOTween shake: the hit pauses running tweens and clears
 * isMovePossibleDamage, which halts Update, and the shake's OnComplete calls AfterDamage to resume
 * unless an ice or thunder stun is still showing. SetInfo must run before the object is active,
 * because Update reads the HP bar and targets it sets. Die broadcasts through the event manager,
 * and this class also listens for boss-clear events, which freeze or kill every live enemy.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ZennoVia.EventManager;
using ZennoVia.EnumList;
using UnityEngine;
using UnityEngine.UI;

public class ENEMY_1 : MonoBehaviour, IEnemy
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
    /// Corners of the teleport area in world space, filled once by InitTelPos on the first arrival
    /// and sampled by TeleMove.
    /// </summary>
    Vector3 telTopLeft;
    Vector3 telBottomRight;

    void InitTelPos()
    {
        // Viewport x runs from 0.1 to 0.9 and y from 0.3 to 0.7 at a depth of 5, so teleports land
        // within the middle 80% of the width and middle 40% of the height.
        telTopLeft = Camera.main.ViewportToWorldPoint(new Vector3(0.1f, 0.7f, 5f));
        telBottomRight = Camera.main.ViewportToWorldPoint(new Vector3(0.9f, 0.3f, 5f));
    }

    /// <summary>
    /// Seconds since the last shot or teleport, compared against shotSpeed, so shotSpeed is an
    /// interval in seconds.
    /// </summary>
    float shotTimer;
    bool isDie;
    GameObject nowBullet;
    bool isArrive;
    bool isBlackHole;
    Vector2 blackHolePos;
    Vector2 blackHoleEnterPos;
    Animator animator;
    SpriteRenderer spriteRenderer;
    float rightMin;
    float rightMax;
    Collider2D col;
    bool isNowTelMove;
    /// <summary>
    /// Set only once and not reset by SetInfo, so the teleport area is computed once per instance
    /// from the camera at that moment.
    /// </summary>
    bool isCompleteInitTelPos;
    /// <summary>
    /// Gates all of Update, including movement, shooting and keeping the HP bar in place. Hits and
    /// boss-clear events clear it, and AfterDamage sets it again.
    /// </summary>
    bool isMovePossibleDamage = true;
    Animator damageEffectSword;
    Animator damageEffectHit;

    void Awake()
    {
        col = GetComponent<Collider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Placeholder sized for every hero index; SetInfo replaces it with the user's saved
        // levels.
        heroLevel = new int[SettingVar.humanCount + 1];
        trans = transform;
        // Depends on child order: 0 is ice, 1 is thunder, 3 is the hit effect and 4 is the sword
        // effect.
        ice = trans.GetChild(0).gameObject;
        thunder = trans.GetChild(1).gameObject;
        animator = GetComponent<Animator>();
        damageEffectHit = trans.GetChild(3).GetComponent<Animator>();
        damageEffectSword = trans.GetChild(4).GetComponent<Animator>();
    }

    void Start()
    {
        // Listeners are added once per instance here, not per spawn, so they persist across
        // SetInfo calls.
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
                OnClearBossAndStart();
                break;

            // Stage clear is handled the same way as a boss clear with restart: live enemies shake
            // and die.
            case EVENT_TYPE.STAGE_CLEAR_SEND_UI:
                OnClearBossAndStart();
                break;
        }
    }

    void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EVENT_TYPE.CLEAR_BOSS, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.CLEAR_BOSS_AND_START, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.STAGE_CLEAR_SEND_UI, OnEvent);
    }

    void OnClearBossAndStart()
    {
        if (!isDie)
        {
            // Killing the running tweens first stops a stun's OnComplete from calling AfterDamage
            // while this shake plays, and Update neither moves nor shoots. Die then runs when the
            // shake ends.
            isMovePossibleDamage = false;
            trans.DOKill();
            trans.DOShakePosition(0.7f, 0.23f, 16, 40, false, true).OnStepComplete(() => { M_SoundManager.Instance.enemy_damage_slime.Play(); }).OnComplete(() => { Die(); });
        }
    }
    /// <summary>
    /// Freezes movement and shooting only; running tweens are left alone.
    /// </summary>
    void OnClearBoss()
    {
        isMovePossibleDamage = false;
    }
    

    /// <summary>
    /// Resets the flags, visuals and stats that a previous life may have changed, so an inactive
    /// enemy can be reused by calling this again.
    /// </summary>
    public void SetInfo(EnemyType tmpEnemyType, Vector3 tmpInitPos, Vector3 tmpDestination, Vector3 tmpEggPos, float tmpMoveSpeed, float tmpShotSpeed, int tmpHp, int tmpPower, GameObject enemyHpBar, bool tmpIsBoss)
    {
        isBoss = tmpIsBoss;

        if (isBoss)
        {
            trans.localScale = Vector3.one * SettingVar.bossEnemyScale;
            // The boss HP bar is drawn at scale 2 and a normal one at 1.5.
            enemyHpBar.transform.localScale = Vector3.one * 2.0f;
        }
        else
        {
            trans.localScale = Vector3.one * 1.0f;            
            enemyHpBar.transform.localScale = Vector3.one * 1.5f;
        }

        spriteRenderer.color = Color.white;
        isNowTelMove = false;
        animator.SetBool("IsDamage", false);
        isMovePossibleDamage = true;
        isBlackHole = false;
        heroLevel = M_DataManager.Instance.dbUser.heroLevel;
        enemyType = tmpEnemyType;
        // The HP bar is drawn 0.5 units below the enemy's pivot, converted to screen space in
        // Update.
        hpPos = new Vector3(0f, -0.5f, 0f);
        col.enabled = true;
        isDie = false;
        enemyHpBarTrans = enemyHpBar.transform;
        enemyHpBarFront = enemyHpBarTrans.GetChild(0).GetComponent<Image>();
        enemyHpBarFront.fillAmount = 1.0f;
        maxHp = tmpHp;
        hp = tmpHp;
        power = tmpPower;
        initPos = tmpInitPos;
        destination = tmpDestination;
        eggPos = tmpEggPos;
        moveSpeed = tmpMoveSpeed;
        shotSpeed = tmpShotSpeed;
        isArrive = false;
        ice.SetActive(false);
        thunder.SetActive(false);

        // A zero-length scale tween flips the sprite: positive x scale when spawning right of the
        // egg and mirrored when left of it, keeping the size set above.
        if (initPos.x > eggPos.x)
            trans.DOScaleX(Mathf.Abs(trans.localScale.x), 0);
        else
            trans.DOScaleX(-Mathf.Abs(trans.localScale.x), 0);

        trans.position = initPos;
        // For example, an initPos.x of -5 gives 2 and 4.
        rightMin = Mathf.Abs(initPos.x) * 0.4f;
        rightMax = Mathf.Abs(initPos.x) * 0.8f;
    }

    /// <summary>
    /// Item damage is a fraction of maxHp, and bosses take a further reduced share.
    /// </summary>
    public void HitEnemyItem(ItemType tmpItemType)
    {
        if (!isDie)
        {
            M_SoundManager.Instance.enemy_damage_slime.Play();

            if (!ice.activeSelf && !thunder.activeSelf) trans.DOPause();   // during an ice or thunder stun, its pause already holds them and its shake goes on
            animator.SetBool("IsDamage", true);
            isMovePossibleDamage = false;
            spriteRenderer.color = Color.red;

            switch (tmpItemType)
            {
                case ItemType.ITEM_1_LASER:
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20, false, true).OnComplete(() => { AfterDamage(); });

                    // With a hypothetical itemLaserDamage of 0.5 and maxHp of 1000, a normal enemy
                    // loses 500 and a boss loses 50. The cast truncates toward zero.
                    if (isBoss)
                        hp -= (int)((float)maxHp * SettingVar.itemLaserDamage * 0.1f);
                    else
                        hp -= (int)((float)maxHp * SettingVar.itemLaserDamage);
                    break;

                case ItemType.ITEM_3_ALL:
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20, false, true).OnComplete(() => { AfterDamage(); });

                    if (isBoss)
                        hp -= (int)((float)maxHp * SettingVar.itemMeteoDamage * 0.15f);
                    else
                        hp -= (int)((float)maxHp * SettingVar.itemMeteoDamage);
                    break;

                case ItemType.ITEM_2_FIRE:
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20, false, true).OnComplete(() => { AfterDamage(); });

                    if (isBoss)
                        hp -= (int)((float)maxHp * SettingVar.itemFireDamage * 0.07f);
                    else
                        hp -= (int)((float)maxHp * SettingVar.itemFireDamage);
                    break;
            }

            // HP can go below zero, so the fill ratio can be negative here.
            enemyHpBarFront.fillAmount = (float)hp / maxHp;

            // Die kills all tweens, so the stun shake started above never reaches AfterDamage.
            if (hp <= 0)
                Die();
        }
    }

    /// <summary>
    /// Lifts a stun only when neither effect is visible. Ice and thunder hide themselves in
    /// OnStepComplete, which fires just before their own OnComplete, so their own shake passes this
    /// check. A shorter hit that ends during an ice stun leaves the enemy frozen until the ice
    /// shake finishes.
    /// </summary>
    void AfterDamage()
    {
        if (!ice.activeSelf && !thunder.activeSelf)
        {
            animator.SetBool("IsDamage", false);
            isMovePossibleDamage = true;
            // Resumes tweens the hit paused, such as a shield push-back or a black-hole return
            // move.
            trans.DOPlay();
            spriteRenderer.color = Color.white;
        }
    }

    /// <summary>
    /// Plays a hit effect and stun chosen by hero type, then subtracts damage based on that hero's
    /// level.
    /// </summary>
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
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20, false, true).OnComplete(() => { AfterDamage(); }); 
                    break;

                case HumanType.KNIGHT_1:
                    damageEffectSword.SetTrigger("PlayTrigger");
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20, false, true).OnComplete(() => { AfterDamage(); }); 
                    break;

                case HumanType.KNIGHT_2:
                    damageEffectSword.SetTrigger("PlayTrigger");
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20, false, true).OnComplete(() => { AfterDamage(); }); 
                    break;

                case HumanType.KNIGHT_3:
                    damageEffectSword.SetTrigger("PlayTrigger");
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20, false, true).OnComplete(() => { AfterDamage(); }); 
                    break;

                case HumanType.KNIGHT_4:
                    damageEffectSword.SetTrigger("PlayTrigger");
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20, false, true).OnComplete(() => { AfterDamage(); }); 
                    break;

                case HumanType.KNIGHT_5:
                    damageEffectSword.SetTrigger("PlayTrigger");
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20, false, true).OnComplete(() => { AfterDamage(); }); 
                    break;

                case HumanType.HUNTER_2:
                    damageEffectHit.SetTrigger("PlayTrigger");
                    M_SoundManager.Instance.arrow_ice.Play();
                    ice.SetActive(true);

                    // Bosses use their own ice stun length. The ice overlay turns off when the
                    // shake's step completes.
                    if (isBoss)
                        trans.DOShakePosition(SettingVar.iceStunBossTime, new Vector3(0.1f, 0.1f, 0f), 14, 20, false, true).OnStepComplete(() => { ice.SetActive(false); }).OnComplete(() => { AfterDamage(); }); 
                    else
                        trans.DOShakePosition(SettingVar.iceStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20, false, true).OnStepComplete(() => { ice.SetActive(false); }).OnComplete(() => { AfterDamage(); }); 
                    break;

                case HumanType.MAGICIAN_1:
                    damageEffectHit.SetTrigger("PlayTrigger");
                    trans.DOShakePosition(SettingVar.heroMineAttackstunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20, false, true).OnComplete(() => { AfterDamage(); }); 
                    break;

                case HumanType.MAGICIAN_3:
                    damageEffectHit.SetTrigger("PlayTrigger");
                    thunder.SetActive(true);
                    trans.DOShakePosition(SettingVar.thunderStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20, false, true).OnStepComplete(() => { thunder.SetActive(false); }).OnComplete(() => { AfterDamage(); }); 
                    break;

                case HumanType.MAGICIAN_4:
                    damageEffectHit.SetTrigger("PlayTrigger");
                    trans.DOShakePosition(SettingVar.meteoStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20, false, true).OnComplete(() => { AfterDamage(); }); 
                    break;

                default:
                    damageEffectHit.SetTrigger("PlayTrigger");
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20, false, true).OnComplete(() => { AfterDamage(); }); 
                    break;
            }

            // Damage is the start damage plus the upgrade step times (level - 1). For example, a
            // start of 10, a step of 3 and level 4 give 10 + 9 = 19. Hero types at or beyond
            // humanCount + 1 still stun but deal no HP damage.
            int heroType = (int)tmpHeroType;
            if (heroType < SettingVar.humanCount + 1)
                hp -= SettingVar.heroStartDamage[heroType] + (SettingVar.riseAttackUpgrade[heroType] * (heroLevel[heroType] - 1));

            enemyHpBarFront.fillAmount = (float)hp / maxHp;

            if (hp <= 0)
                Die();
        }
    }

    void Die()
    {
        // Setting isDie first makes later hits, events and black-hole exits return early.
        isDie = true;
        col.enabled = false;

        if (isBoss)
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CLEAR_BOSS, this, this);


        M_EventManager.Instance.PostNotification(EVENT_TYPE.KILL_ENEMY, this, this);
        // Removes any stun shake so AfterDamage cannot resume movement during the death jump.
        trans.DOKill();

        // Hops 1 unit down over 0.2 seconds, hides the HP bar at the end of the step, then
        // deactivates the object until SetInfo runs again.
        trans.DOJump(new Vector3(trans.position.x, trans.position.y - 1f, 0f), 0.5f, 1, 0.2f, false).OnStepComplete(() => { enemyHpBarTrans.gameObject.SetActive(false); }).OnComplete(() => { gameObject.SetActive(false); });

        M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA, this, 0.05f);
    }

    /// <summary>
    /// Turns the sprite based on its side of the egg, posts a downward shot with this enemy's type,
    /// power and boss flag, and restarts the interval.
    /// </summary>
    void ShotBullet()
    {
        if (trans.position.x > eggPos.x)
            trans.DOScaleX(Mathf.Abs(trans.localScale.x), 0);
        else
            trans.DOScaleX(-Mathf.Abs(trans.localScale.x), 0);

        EnemyAttackShotStruct tmpEnemyAttackShotStruct = new EnemyAttackShotStruct(trans.position, Vector3.down, enemyType, power, isBoss);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SHOT_ENEMY_ATTACK, this, tmpEnemyAttackShotStruct);
        shotTimer = 0;
    }

    /// <summary>
    /// Places the enemy at a random point in the teleport area. It depends on InitTelPos having
    /// run, which happens on first arrival, before Update can start a teleport. Setting destination
    /// to the new point keeps the arrived state consistent.
    /// </summary>
    public void TeleMove()
    {
        Vector3 tmp = new Vector3(Random.Range(telTopLeft.x, telBottomRight.x), Random.Range(telBottomRight.y, telTopLeft.y), 0f);
        trans.position = tmp;
        destination = tmp;

        if (trans.position.x > eggPos.x)
            trans.DOScaleX(Mathf.Abs(trans.localScale.x), 0);
        else
            trans.DOScaleX(-Mathf.Abs(trans.localScale.x), 0);

        isNowTelMove = false;
        shotTimer = 0;
        // Moves the HP bar in the same call so it follows the jump at once.
        enemyHpBarTrans.position = Camera.main.WorldToScreenPoint(trans.position + hpPos);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.TEL_REMOVE_IN_ENEMY_LIST, this, this);
        // Restores the collider that Update disabled when the teleport started.
        col.enabled = true;
    }

    void Update()
    {
        if (isMovePossibleDamage)
        {
            if (isBlackHole)
                trans.position = Vector3.MoveTowards(trans.position, blackHolePos, SettingVar.blackHoleEnterSpeed * Time.deltaTime);
            else
            {
                if (!isArrive)
                {
                    trans.position = Vector3.MoveTowards(trans.position, destination, moveSpeed * Time.deltaTime);
                    // MoveTowards returns the target exactly once it is within one step, so this
                    // equality check does succeed.
                    if (trans.position == destination)
                        isArrive = true;
                }
                else
                {
                    if (!isCompleteInitTelPos)
                    {
                        InitTelPos();
                        isCompleteInitTelPos = true;
                    }

                    if (!isNowTelMove)
                        shotTimer += Time.deltaTime;

                    // Random.Range(0, 4) yields 0 to 3, so each expired interval has a 1-in-4
                    // chance to teleport and is otherwise a shot.
                    if (shotTimer > shotSpeed)
                    {
                        if (Random.Range(0, 4) == 0)
                        {
                            shotTimer = 0;
                            // While this is set, shotTimer stops counting until TeleMove clears
                            // it.
                            isNowTelMove = true;
                            col.enabled = false;
                            animator.SetBool("IsMove", false);
                            animator.SetTrigger("TelMoveTrigger");
                        }
                        else
                        {
                            animator.SetTrigger("AttackTrigger");
                            ShotBullet();
                        }
                    }
                }
            }

            enemyHpBarTrans.position = Camera.main.WorldToScreenPoint(trans.position + hpPos);
        }
    }

    /// <summary>
    /// Stores the position to return to. While isBlackHole is set, Update pulls the enemy toward
    /// colPos.
    /// </summary>
    public void BlackHoleEnter(Vector2 colPos)
    {
        blackHoleEnterPos = trans.position;
        isBlackHole = true;
        blackHolePos = colPos;
    }

    public void BlackHoleExit()
    {
        if (!isDie)
            StartCoroutine(BlackHoleExitCor());
    }

    /// <summary>
    /// The move and the wait both last 0.6 seconds, so the flag clears and the facing updates once
    /// the return finishes.
    /// </summary>
    public IEnumerator BlackHoleExitCor()
    {
        trans.DOMove(blackHoleEnterPos, 0.6f, false).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.6f);
        isBlackHole = false;

        if (trans.position.x > eggPos.x)
            trans.DOScaleX(Mathf.Abs(trans.localScale.x), 0);
        else
            trans.DOScaleX(-Mathf.Abs(trans.localScale.x), 0);
    }

    /// <summary>
    /// Setting isArrive halts the walk in Update while the enemy is pushed up by itemShieldBack
    /// over 0.5 seconds. Clearing it at the end resumes the walk toward destination.
    /// </summary>
    void ShieldColliderEnter()
    {
        isArrive = true;
        Vector3 direction = Vector3.up;
        trans.DOMoveY(trans.position.y + (SettingVar.itemShieldBack * direction.y), 0.5f, false).SetEase(Ease.OutBack).OnComplete(() => { isArrive = false; }); ;
    }

    /// <summary>
    /// The parameter hides the col field. A Hero-tagged collider must carry O_HeroDamageCollider,
    /// which receives this enemy's power as contact damage.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
        if (!isDie)
        {
            if (col.tag.Equals("ShieldCollider"))
                ShieldColliderEnter();
            else if (col.tag.Equals("Hero"))
                col.GetComponent<O_HeroDamageCollider>().Damage(power);
        }
    }
}
