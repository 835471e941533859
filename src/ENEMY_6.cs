/*
 * Drives one pooled enemy that drifts along a direction vector, turning back at the screen's sides
 * and top and at the egg line, and switches between a moving phase, in which it fires, and a
 * stopped phase. SetInfo must reset each reused instance before Update runs, because Update reads
 * the hp bar and direction that only SetInfo assigns. Hero and item hits cut hp, pause its other
 * tweens and shake it in place; AfterDamage resumes them unless an ice or thunder stun is still
 * showing. Black holes pull it in and shields knock it back. Die posts kill events, sinks the
 * sprite and deactivates it for reuse.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ZennoVia.EnumList;
using DG.Tweening;

public class ENEMY_6 : MonoBehaviour, IEnemy {

    #region Members

    private EZObjectPools.EZObjectPool minePool;

    /// <summary>
    /// Seconds spent in the current moving or stopped phase; SpeedMove zeroes it on every frame of
    /// a speed ramp, so a phase is timed from the end of its ramp.
    /// </summary>
    private float speedMoveTimer;
    /// <summary>
    /// Seconds since the last shot; it rises only while normal movement runs.
    /// </summary>
    private float shotTimer;

    private float speedMoveActiveTime;
    private float speedMoveCoolTime;
    private float enemyMineCoolTime;

    private bool isDie;
    /// <summary>
    /// Cleared by a boss clear or a shield knockback; it gates only normal movement, not the black
    /// hole pull.
    /// </summary>
    private bool isMovePossible = true;
    /// <summary>
    /// Cleared while a hit stun plays; when false, Update does no movement at all, the hp bar
    /// included.
    /// </summary>
    private bool isMovePossibleDamage = true;
    /// <summary>
    /// True in the moving phase, which is also the only phase in which the enemy fires.
    /// </summary>
    private bool isNowSpeedMove = true;

    private GameObject nowBullet;

    private bool isArrive;
    private bool isBlackHole;
    private Vector2 blackHolePos;
    private Vector2 blackHoleEnterPos;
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
    /// The speed actually applied; SpeedMove ramps it between 0 and moveSpeed.
    /// </summary>
    private float realMoveSpeed;

    private Animator animator;
    private SpriteRenderer spriteRenderer;
    private Collider2D col;

    private Animator damageEffectSword;
    private Animator damageEffectHit;
    #endregion



    /// <summary>
    /// Child order is fixed: 0 is the ice overlay, 1 the thunder overlay, 3 the hit effect and 4
    /// the sword effect.
    /// </summary>
    void Awake()
    {
        col = GetComponent<Collider2D>();
        animator = GetComponent<Animator>();
        // SetInfo later replaces this array with the user data's heroLevel array.
        heroLevel = new int[SettingVar.humanCount + 1];
        trans = transform;
        ice = transform.GetChild(0).gameObject;
        thunder = transform.GetChild(1).gameObject;
        spriteRenderer = GetComponent<SpriteRenderer>();
        thunder.SetActive(false);

        damageEffectHit = trans.GetChild(3).GetComponent<Animator>();
        damageEffectSword = trans.GetChild(4).GetComponent<Animator>();
    }

    void Start()
    {
        // Runs once per object, so a pooled instance that is reused keeps the listeners it
        // registered the first time.
        InitEventListener();
    }

    #region OnEvent
    /// <summary>
    /// A boss clear only stops normal movement; a boss clear with restart or a stage clear kills
    /// every enemy still alive.
    /// </summary>
    public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EVENT_TYPE.CLEAR_BOSS:
                {
                    OnClearBoss();
                    break;
                }

            case EVENT_TYPE.CLEAR_BOSS_AND_START:
            case EVENT_TYPE.STAGE_CLEAR_SEND_UI:
                {
                    OnClearBossAndStart();
                    break;
                }
        }
    }
    #endregion

    #region Event Listener Method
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
            // Ends any running stun shake or knockback so the death shake starts from a clean
            // state.
            trans.DOKill();
            // The shake has one cycle, so the sound and then Die run once, when the 0.7 second
            // shake ends.
            trans.DOShakePosition(0.7f, 0.23f, 16, 40, false, true).OnStepComplete(() =>
            {
                M_SoundManager.Instance.enemy_damage_general.Play();
            }).OnComplete(() => Die());
        }

    }

    private void OnClearBoss()
    {
        isMovePossible = false;
    }


    #endregion

    #region Init Setting
    /// <summary>
    /// Resets every per-life field of a pooled instance and places it at tmpInitPos; tmpDestination
    /// is a direction whose length also scales the speed, since Update adds destination times
    /// realMoveSpeed each second.
    /// </summary>
    public void SetInfo(EnemyType tmpEnemyType, Vector3 tmpInitPos, Vector3 tmpDestination, Vector3 tmpEggPos, float tmpMoveSpeed, float tmpShotSpeed, int tmpHp, int tmpPower, GameObject enemyHpBar, bool tmpIsBoss)
    {
        col.enabled = true;
        isBoss = tmpIsBoss;
        // Bosses are drawn at SettingVar.bossEnemyScale with a 2x hp bar; normal enemies keep
        // scale 1 with a 1.5x bar.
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

        animator.SetBool("IsDamage", false);
        spriteRenderer.color = Color.white;

        speedMoveActiveTime = SettingVar.enemy6SpeedMoveActiveTime;
        speedMoveCoolTime = SettingVar.enemy6SpeedMoveCoolTime;
        // Each life starts in the moving phase at full speed, with both timers at zero.
        isNowSpeedMove = true;
        isMovePossibleDamage = true;
        isMovePossible = true;
        speedMoveTimer = 0;
        shotTimer = 0;
        isBlackHole = false;
        heroLevel = M_DataManager.Instance.dbUser.heroLevel;

        enemyType = tmpEnemyType;
        hpPos = new Vector3(0, -1.7f, 0);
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
        realMoveSpeed = moveSpeed;
        shotSpeed = tmpShotSpeed;
        isArrive = false;

        minePool = GetComponent<EZObjectPools.EZObjectPool>();
        ice.SetActive(false);
        thunder.SetActive(false);

        trans.position = initPos;
    }
    #endregion

    #region Hit Event
    /// <summary>
    /// Item damage is a share of maxHp, which bosses take at a fixed fraction. With maxHp 1000 and
    /// a laser share of 0.5, a normal enemy loses 500 and a boss 50. The int cast cuts off any
    /// fraction.
    /// </summary>
    public void HitEnemyItem(ItemType tmpItemType)
    {
        if (!isDie)
        {
            M_SoundManager.Instance.enemy_damage_general.Play();

            animator.SetBool("IsDamage", true);
            // As in HitEnemy, Update stops moving the enemy while the item stun shake plays.
            isMovePossibleDamage = false;
            if (!ice.activeSelf && !thunder.activeSelf) trans.DOPause();   // during an ice or thunder stun, its pause already holds them and its shake goes on
            spriteRenderer.color = Color.red;
            switch (tmpItemType)
            {
                case ItemType.ITEM_1_LASER:
                    {
                        // AfterDamage runs when the stun shake ends and restores movement, color
                        // and paused tweens.
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true).OnComplete(() => AfterDamage());
                        if (isBoss)
                        {
                            hp -= (int)(maxHp * SettingVar.itemLaserDamage * 0.1f);
                        }
                        else
                        {
                            hp -= (int)(maxHp * SettingVar.itemLaserDamage);
                        }
                        break;
                    }

                case ItemType.ITEM_3_ALL:
                    {
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true).OnComplete(() => AfterDamage());
                        if (isBoss)
                        {
                            hp -= (int)(maxHp * SettingVar.itemMeteoDamage * 0.15f);
                        }
                        else
                        {
                            hp -= (int)(maxHp * SettingVar.itemMeteoDamage);
                        }
                        break;
                    }

                case ItemType.ITEM_2_FIRE:
                    {
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true).OnComplete(() => AfterDamage());
                        if (isBoss)
                        {
                            hp -= (int)(maxHp * SettingVar.itemFireDamage * 0.03f);
                        }
                        else
                        {
                            hp -= (int)(maxHp * SettingVar.itemFireDamage);
                        }
                        break;
                    }
            }

            // The bar fill is hp over maxHp, for example 250 / 1000 gives 0.25.
            enemyHpBarFront.fillAmount = (float)hp / maxHp;

            if (hp <= 0)
            {
                if(!isDie)
                {
                    Die();
                }
            }
        }

    }

    /// <summary>
    /// Stuns can overlap. A plain hit that ends during an ice or thunder stun does nothing, and the
    /// stun's own shake ends the wait. DOPlay resumes every tween on this transform that a hit
    /// paused, such as a knockback or black hole move.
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

    /// <summary>
    /// Every hit pauses the enemy and plays a stun shake whose length depends on the hero type;
    /// HUNTER_2 adds the ice overlay and MAGICIAN_3 the thunder overlay.
    /// </summary>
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
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true).OnComplete(() => AfterDamage());
                        break;
                    }

                case HumanType.KNIGHT_1:
                    {
                        damageEffectSword.SetTrigger("PlayTrigger");
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true).OnComplete(() => AfterDamage());
                        break;
                    }

                case HumanType.KNIGHT_2:
                    {
                        damageEffectSword.SetTrigger("PlayTrigger");
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true).OnComplete(() => AfterDamage());
                        break;
                    }

                case HumanType.KNIGHT_3:
                    {
                        damageEffectSword.SetTrigger("PlayTrigger");
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true).OnComplete(() => AfterDamage());
                        break;
                    }
                case HumanType.KNIGHT_4:
                    {
                        damageEffectSword.SetTrigger("PlayTrigger");
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true).OnComplete(() => AfterDamage());
                        break;
                    }
                case HumanType.KNIGHT_5:
                    {
                        damageEffectSword.SetTrigger("PlayTrigger");
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true).OnComplete(() => AfterDamage());
                        break;
                    }
                case HumanType.HUNTER_2:
                    {
                        damageEffectHit.SetTrigger("PlayTrigger");
                        ice.SetActive(true);
                        M_SoundManager.Instance.arrow_ice.Play();

                        if (isBoss)
                        {
                            // DOTween runs OnStepComplete before OnComplete when the single cycle
                            // ends, so the ice overlay is already hidden when AfterDamage checks
                            // it and the enemy can recover.
                            trans.DOShakePosition(SettingVar.iceStunBossTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true).OnStepComplete(() => { ice.SetActive(false); }).OnComplete(() => AfterDamage());
                        }
                        else
                        {
                            trans.DOShakePosition(SettingVar.iceStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true).OnStepComplete(() => { ice.SetActive(false); }).OnComplete(() => AfterDamage());
                        }
                        break;
                    }

                case HumanType.MAGICIAN_1:
                    {
                        damageEffectHit.SetTrigger("PlayTrigger");
                        trans.DOShakePosition(SettingVar.heroMineAttackstunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true).OnComplete(() => AfterDamage());
                        break;
                    }

                case HumanType.MAGICIAN_3:
                    {
                        damageEffectHit.SetTrigger("PlayTrigger");
                        thunder.SetActive(true);
                        // Same order as the ice case: the thunder overlay hides first, so
                        // AfterDamage then releases the enemy.
                        trans.DOShakePosition(SettingVar.thunderStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true).OnStepComplete(() => { thunder.SetActive(false); }).OnComplete(() => AfterDamage());
                        break;
                    }

                case HumanType.MAGICIAN_4:
                    {
                        damageEffectHit.SetTrigger("PlayTrigger");
                        trans.DOShakePosition(SettingVar.meteoStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true).OnComplete(() => AfterDamage());
                        break;
                    }
                default:
                    {
                        damageEffectHit.SetTrigger("PlayTrigger");
                        trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0), 14, 20, false, true).OnComplete(() => AfterDamage());
                        break;
                    }
            }

            // Damage is the hero's start damage plus its per-level rise for each level above 1:
            // start 10, rise 2 and level 3 give 10 + 2 * 2 = 14. Types at index humanCount + 1 or
            // higher stun without taking hp.
            int index = (int)tmpHeroType;
            if (index < SettingVar.humanCount + 1)
            {
                hp -= (SettingVar.heroStartDamage[index] + (SettingVar.riseAttackUpgrade[index] * (heroLevel[index] - 1)));
            }

            enemyHpBarFront.fillAmount = (float)hp / maxHp;

            if (hp <= 0)
            {
                Die();
            }

        }

    }

    /// <summary>
    /// The colliders go off first, so no trigger or further hit lands during the fall.
    /// </summary>
    private void Die()
    {
        col.enabled = false;
        isDie = true;
        GetComponent<BoxCollider2D>().enabled = false;

        if (isBoss)
        {
            // Bosses also post CLEAR_BOSS, which reaches every enemy listening, this one included.
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CLEAR_BOSS, this, this);
        }

        M_EventManager.Instance.PostNotification(EVENT_TYPE.KILL_ENEMY, this, this);

        if (nowBullet != null)
        {
            nowBullet.SetActive(false);
        }

        shotTimer = 0;
        speedMoveTimer = 0;

        // Kills any shake or move still running, then sinks the sprite one unit over 0.5 seconds;
        // the hp bar hides as the fall ends and the object is deactivated for pool reuse.
        trans.DOKill();
        trans.DOMoveY(new Vector3(trans.position.x, trans.position.y - 1f, 0).y, 0.5f).SetEase(Ease.InCubic)
        .OnStepComplete(() => enemyHpBarTrans.gameObject.SetActive(false)).OnComplete(() => gameObject.SetActive(false));
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA, this, 0.05f);


    }
    #endregion

    private void ShotBullet()
    {
        if (!isDie)
        {
            // Only announces the shot, a downward attack with this enemy's power; the
            // SHOT_ENEMY_ATTACK listener creates the bullet.
            EnemyAttackShotStruct tmpEnemyAttackShotStruct = new EnemyAttackShotStruct(trans.position, Vector3.down, enemyType, power, isBoss);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.SHOT_ENEMY_ATTACK, this, tmpEnemyAttackShotStruct);
            shotTimer = 0;
        }
    }

    #region OnTrigger Event
    /// <summary>
    /// This parameter hides the col field; the tag picks either a shield knockback or contact
    /// damage equal to power to the hero.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (!isDie)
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
    #endregion

    #region Values

    /// <summary>
    /// Movement order each frame: the black hole pull takes priority over normal drift, and both
    /// stop while a hit stun holds isMovePossibleDamage false.
    /// </summary>
    void Update()
    {
        if (isMovePossibleDamage)
        {
            // 블랙홀에 들어갈때
            if (isBlackHole)
            {
                trans.position = Vector3.MoveTowards(trans.position, blackHolePos, SettingVar.blackHoleEnterSpeed * Time.deltaTime);
            }
            // 일반상황
            else
            {
                if (isMovePossible)
                {
                    // Moves along destination, then AdjustRotation turns it back at the edges for
                    // the next frame.
                    trans.position += destination * Time.deltaTime * realMoveSpeed;
                    AdjustRotation(trans);

                    // hpBar
                    enemyHpBarTrans.position = Camera.main.WorldToScreenPoint(trans.position + hpPos);
                    shotTimer += Time.deltaTime;

                    // Fires once shotTimer passes shotSpeed seconds, and only in the moving phase;
                    // a stopped enemy builds up time and fires as soon as it moves again.
                    if (shotTimer > shotSpeed && isNowSpeedMove)
                    {
                        ShotBullet();
                    }

                    speedMoveTimer += Time.deltaTime;
                    //속도 원래대로
                    if (speedMoveTimer > speedMoveCoolTime && !isNowSpeedMove)
                    {
                        StartCoroutine(SpeedMove(true));
                    }

                    // Once the moving phase passes speedMoveActiveTime seconds, the enemy slows to
                    // a stop.
                    if (speedMoveTimer > speedMoveActiveTime && isNowSpeedMove)
                    {
                        StartCoroutine(SpeedMove(false));
                    }
                }

            }

            enemyHpBarTrans.position = Camera.main.WorldToScreenPoint(trans.position + hpPos);
        }
    }
    #endregion

    #region SpeedMove
    /// <summary>
    /// Ramps realMoveSpeed by 10 units per second; with moveSpeed 2 a ramp takes 0.2 seconds. The
    /// phase flag flips at the start, so Update's checks go false at once and do not start the
    /// coroutine again on later frames.
    /// </summary>
    public IEnumerator SpeedMove(bool isActive)
    {
        if (isActive)
        {
            isNowSpeedMove = true;
            while (realMoveSpeed < moveSpeed)
            {
                realMoveSpeed += Time.deltaTime * 10f;
                speedMoveTimer = 0;
                yield return null;
            }
            // Snaps to the exact end value, since the last frame's step overshoots it.
            realMoveSpeed = moveSpeed;
        }
        else
        {
            isNowSpeedMove = false;
            while (realMoveSpeed > 0)
            {
                realMoveSpeed -= Time.deltaTime * 10f;
                speedMoveTimer = 0;
                yield return null;
            }
            realMoveSpeed = 0;
        }
    }
    #endregion

    #region BlackHole Behaviour
    public void BlackHoleEnter(Vector2 colPos)
    {
        // The spot where the pull began, which BlackHoleExitCor returns the enemy to.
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

    /// <summary>
    /// Moves back over 0.6 seconds with an overshoot ease; isBlackHole stays true until the wait
    /// ends, so normal drift, shooting and phase timers stay off until then.
    /// </summary>
    public IEnumerator BlackHoleExitCor()
    {
        trans.DOMove(blackHoleEnterPos, 0.6f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.6f);
        isBlackHole = false;
        isArrive = false;
    }
    #endregion

    #region ShieldCollider Behaviour
    /// <summary>
    /// Halts normal drift and pushes the enemy up by SettingVar.itemShieldBack over 0.5 seconds;
    /// drift resumes when the push ends.
    /// </summary>
    void ShieldColliderEnter()
    {
        isMovePossible = false;
        Vector3 dir = Vector3.up;

        trans.DOMove((trans.position + (SettingVar.itemShieldBack * dir)), 0.5f).SetEase(Ease.OutBack).OnComplete(() => { isMovePossible = true; });
    }
    #endregion

    #region Change Destination
    /// <summary>
    /// Each axis points back toward the play area. Past the left or right edge of the viewport, x
    /// turns positive or negative; above the top, y turns negative; below eggPos.y, y turns
    /// positive. Only the sign changes, so the speed stays the same. For example (-1, -0.5) past
    /// the left edge becomes (1, -0.5).
    /// </summary>
    public void AdjustRotation(Transform obj)
    {
        Vector3 viewPos = Camera.main.WorldToViewportPoint(obj.position);

        if (viewPos.x < 0)
            destination = new Vector3(Mathf.Abs(destination.x), destination.y, 0);

        if (viewPos.x > 1)
            destination = new Vector3(-Mathf.Abs(destination.x), destination.y, 0);

        // The lower bound is this enemy's own world y against the egg's world y, not a viewport
        // value.
        if (trans.position.y < eggPos.y)
            destination = new Vector3(destination.x, Mathf.Abs(destination.y), 0);

        if (viewPos.y > 1)
            destination = new Vector3(destination.x, -Mathf.Abs(destination.y), 0);
    }
    #endregion
}
