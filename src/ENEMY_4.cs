/*
 * Runs one pooled enemy whose behaviour is switched by a few shared flags. SetInfo resets hp,
 * scale, colliders, flags and the hp bar and places the enemy at initPos. Update walks it toward
 * destination, then starts a ShotBullet burst each time shotTimer passes shotSpeed, and keeps the
 * screen-space hp bar under it. Hits from heroes or items run a DOTween shake whose completion
 * calls AfterDamage, and isMovePossibleDamage freezes Update until then. Event-manager
 * notifications connect it to the rest of the game: boss-clear events shake and kill it, and Die
 * posts CLEAR_BOSS, KILL_ENEMY and SHAKE_CAMERA.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using ZennoVia;


/// <summary>
/// Enemy that walks from initPos to destination, then fires bursts downward every shotSpeed
/// seconds. Hits pause its tweens and stun it; it sinks and deactivates on death, and SetInfo
/// prepares it for the next spawn.
/// </summary>
public class ENEMY_4 : MonoBehaviour, IEnemy {

    /// <summary>
    /// Counts seconds since the last burst once the enemy has arrived; reset to zero by ShotBullet
    /// and by Die.
    /// </summary>
    float shotTimer;

    /// <summary>
    /// Set by Die and cleared only by SetInfo; while true, hits, trigger contacts, BlackHoleExit
    /// and the boss-clear shake are ignored.
    /// </summary>
    bool isDie;

    GameObject nowBullet;

    /// <summary>
    /// False while walking to destination, true once there. Shield knockback sets it true to stop
    /// the walk, and both the knockback and the black-hole exit clear it so the enemy walks back
    /// before shooting again.
    /// </summary>
    bool isArrive;



    private bool isBlackHole = false;//블랙홀 안에 있는지.
    private Vector2 blackHolePos;//들어온 블랙홀의 포지션
    /// <summary>
    /// Where the enemy stood when pulled in; BlackHoleExitCor tweens it back here.
    /// </summary>
    private Vector2 blackHoleEnterPos;

    Collider2D col;

    Animator animator;//에니메이터
    SpriteRenderer spriteRenderer;


    //아이템에 맞았을 때 이펙트.
    Animator damageEffectSword;//적이 칼 공격 맞았을 때.
    Animator damageEffectHit;//적이 활 or 마법 공격 맞았을 때.

    /// <summary>
    /// Handle to the running burst, kept so a new burst or Die can stop the old one.
    /// </summary>
    Coroutine shotBulletCor;

    /// <summary>
    /// Gates all of Update: walking, shooting, black-hole pull and hp-bar tracking. False during a
    /// hit stun and after CLEAR_BOSS; SetInfo and AfterDamage set it back to true.
    /// </summary>
    bool isMovePossibleDamage = true;

    //인터페이스

    #region IEnemy Implementation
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
    #endregion







    void Awake()
    {
        col = GetComponent<Collider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        animator = GetComponent<Animator>();
        // SetInfo replaces this array with the user's saved hero levels.
        heroLevel = new int[SettingVar.humanCount + 1];
        trans = transform;
        // Child order matters: child 0 is the ice overlay, 1 the thunder overlay, 3 the hit effect
        // and 4 the sword effect.
        ice = trans.GetChild(0).gameObject;
        thunder = trans.GetChild(1).gameObject;

        damageEffectHit = trans.GetChild(3).GetComponent<Animator>();
        damageEffectSword = trans.GetChild(4).GetComponent<Animator>();
    }

    void Start()
    {

        // Listeners are added in Start, which runs once per component, so reactivating the pooled
        // object through SetInfo does not add them again.
        InitEventListener();
    }

    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
    {


        // STAGE_CLEAR_SEND_UI gets the same shake-and-die handling as CLEAR_BOSS_AND_START.
        switch (eventType)
        {
            case EnumList.EVENT_TYPE.CLEAR_BOSS:
                OnClearBoss();
                break;
            case EnumList.EVENT_TYPE.CLEAR_BOSS_AND_START:
                OnClearBossAndStart();
                break;
            case EnumList.EVENT_TYPE.STAGE_CLEAR_SEND_UI:
                OnClearBossAndStart();
                break;

        }
    }
    void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CLEAR_BOSS, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CLEAR_BOSS_AND_START, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.STAGE_CLEAR_SEND_UI, OnEvent);
    }

    void OnClearBossAndStart()//보스 잡은 경우 마지막 잔심부름.
    {
        if (!isDie)
        {
            // Killing existing tweens first drops any pending stun shake, whose AfterDamage
            // callback then never runs, so only this shake decides when Die is called.
            trans.DOKill();
            // With no loops the step callback fires once, at the end, so the damage sound plays
            // just before Die.
            trans.DOShakePosition(0.7f, 0.23f, 16, 40f, false, true).OnStepComplete(() => { M_SoundManager.Instance.enemy_damage_slime.Play(); })
                .OnComplete(() => { Die(); });
        }
    }

    void OnClearBoss()//보스를 잡으면 발생
    {
        // Freezes Update for this enemy; the boss itself posts CLEAR_BOSS from Die, so every
        // listening enemy stops moving and shooting.
        isMovePossibleDamage = false;
    }




    public void SetInfo(EnemyType tmpEnemyType, Vector3 tmpInitPos, Vector3 tmpDestination, Vector3 tmpEggPos, float tmpMoveSpeed, float tmpShotSpeed, int tmpHp,
        int tmpPower, GameObject enemyHpBar, bool tmpIsBoss)
    {
        col.enabled = true;
        isBoss = tmpIsBoss;
        if (isBoss == true)
        {
            // Bosses are scaled up and get a bar twice the base size; normal enemies get 1.5.
            trans.localScale = Vector3.one * SettingVar.bossEnemyScale;
            enemyHpBar.transform.localScale = Vector3.one * 2;
        }
        else
        {
            trans.localScale = Vector3.one;
            enemyHpBar.transform.localScale = Vector3.one * 1.5f;
           
        }
        // Undoes the red tint and damage animation a previous life may have left when it died
        // mid-stun.
        spriteRenderer.color = Color.white;
        animator.SetBool("IsDamage", false);
        isMovePossibleDamage = true;
        isBlackHole = false;
        // Takes the saved array itself, not a copy, so damage in HitEnemy uses the user's current
        // hero levels.
        heroLevel = M_DataManager.Instance.dbUser.heroLevel;

        enemyType = tmpEnemyType;

        // Offset from the enemy's position at which Update places the hp bar, 1.4 units below.
        hpPos = new Vector3(0, -1.4f, 0);

        GetComponent<BoxCollider2D>().enabled = true;
        isDie = false;
        this.enemyHpBarTrans = enemyHpBar.transform;
        this.enemyHpBarFront = enemyHpBarTrans.GetChild(0).GetComponent<Image>();
        enemyHpBarFront.fillAmount = 1;
        this.maxHp = tmpHp;
        this.hp = tmpHp;
        // Contact and bullet damage is half the given power, truncated: a tmpPower of 15 gives 7.
        this.power = (int)(tmpPower * 0.5f); ;

        this.initPos = tmpInitPos;
        this.destination = tmpDestination;
        this.eggPos = tmpEggPos;

        this.moveSpeed = tmpMoveSpeed;
        this.shotSpeed = tmpShotSpeed;

        isArrive = false;
        ice.SetActive(false);
        thunder.SetActive(false);

        trans.position = initPos;

    }

    public void HitEnemyItem(ItemType tmpItemType)
    {//아이템

        if (isDie == false)
        {

            M_SoundManager.Instance.enemy_damage_slime.Play();

            if ((ice.activeSelf == false) && (thunder.activeSelf == false)) trans.DOPause();   // during an ice or thunder stun, its pause already holds them and its shake goes on
            isMovePossibleDamage = false;
            animator.SetBool("IsDamage", true);
            spriteRenderer.color = Color.red;// 얘가 스테이지 넘어갈 때 다시 wwhite로
            switch (tmpItemType)
            {
                case ItemType.ITEM_1_LASER:
                    // Every item case uses the standard stun shake whose completion calls
                    // AfterDamage, and only the damage differs.
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20f, false, true).OnComplete
                        (() => { AfterDamage(); });
                    if (isBoss == false)
                    {
                        // Item damage is a fraction of maxHp. Bosses take a further 10% of it for
                        // the laser, 15% for meteo and 7% for fire, so with maxHp 1000 and a
                        // fraction of 0.3 a boss loses (int)30 instead of 300.
                        hp -= (int)(maxHp * SettingVar.itemLaserDamage);
                    }
                    else
                    {
                        hp -= (int)(maxHp * SettingVar.itemLaserDamage * 0.1f);
                    }
                    break;
                case ItemType.ITEM_3_ALL:
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20f, false, true).OnComplete
                        (() => { AfterDamage(); });
                    if (isBoss == false)
                    {
                        hp -= (int)(maxHp * SettingVar.itemMeteoDamage);
                    }
                    else
                    {
                        hp -= (int)(maxHp * SettingVar.itemMeteoDamage * 0.15f);
                    }
                    break;
                case ItemType.ITEM_2_FIRE:
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20f, false, true).OnComplete
                      (() => { AfterDamage(); });
                    if (isBoss == false)
                    {
                        hp -= (int)(maxHp * SettingVar.itemFireDamage);
                    }
                    else
                    {
                        hp -= (int)(maxHp * SettingVar.itemFireDamage * 0.07f);
                    }
                    break;
            }



            // The float cast avoids integer division: hp 250 of 1000 gives 0.25, not 0.
            enemyHpBarFront.fillAmount = (float)hp / maxHp;
            if (hp <= 0)
            {

                Die();
            }
        }

    }

    /// <summary>
    /// Called at the end of every stun shake. If an ice or thunder overlay is still showing, a
    /// shorter shake has ended first, so the enemy stays frozen and red until that longer shake
    /// ends and hides its overlay.
    /// </summary>
    void AfterDamage()
    {//ㄹㅇ 데미지 특수효과

        if ((ice.activeSelf == false) && (thunder.activeSelf == false))
        {
            isMovePossibleDamage = true;
            trans.DOPlay();
            animator.SetBool("IsDamage", false);
            spriteRenderer.color = Color.white;
        }

    }

    public void HitEnemy(HumanType tmpHeroType)
    {

        if (isDie == false)
        {

            M_SoundManager.Instance.enemy_damage_slime.Play();
            if ((ice.activeSelf == false) && (thunder.activeSelf == false)) trans.DOPause();   // during an ice or thunder stun, its pause already holds them and its shake goes on
            isMovePossibleDamage = false;
            animator.SetBool("IsDamage", true);
            spriteRenderer.color = Color.red;// 얘가 스테이지 넘어갈 때 다시 wwhite로
            switch (tmpHeroType)
            {
                // Knight hits show the sword effect and use the standard stun time.
                case HumanType.KNIGHT_0:
                    damageEffectSword.SetTrigger("PlayTrigger");
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20f, false, true).OnComplete
                        (() => { AfterDamage(); });
                    break;
                case HumanType.KNIGHT_1:
                    damageEffectSword.SetTrigger("PlayTrigger");
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20f, false, true).OnComplete
                        (() => { AfterDamage(); });
                    break;
                case HumanType.KNIGHT_2:
                    damageEffectSword.SetTrigger("PlayTrigger");
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20f, false, true).OnComplete
                       (() => { AfterDamage(); });
                    break;
                case HumanType.KNIGHT_3:
                    damageEffectSword.SetTrigger("PlayTrigger");
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20f, false, true).OnComplete
                      (() => { AfterDamage(); });
                    break;
                case HumanType.KNIGHT_4:
                    damageEffectSword.SetTrigger("PlayTrigger");
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20f, false, true).OnComplete
                      (() => { AfterDamage(); });
                    break;
                case HumanType.KNIGHT_5:
                    damageEffectSword.SetTrigger("PlayTrigger");
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20f, false, true).OnComplete
                      (() => { AfterDamage(); });
                    break;
              
                // The ice hit shows its overlay and stuns for iceStunTime, or iceStunBossTime on a
                // boss. The step callback hides the overlay before OnComplete calls AfterDamage,
                // so AfterDamage sees it inactive and resumes the enemy.
                case HumanType.HUNTER_2:
                    damageEffectHit.SetTrigger("PlayTrigger");
                    ice.SetActive(true);
                    M_SoundManager.Instance.arrow_ice.Play();
                    if (isBoss == false)
                    {
                        trans.DOShakePosition(SettingVar.iceStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20f, false, true).OnStepComplete(() => { ice.SetActive(false); })
                       .OnComplete(() => { AfterDamage(); });
                    }
                    else
                    {
                        trans.DOShakePosition(SettingVar.iceStunBossTime, new Vector3(0.1f, 0.1f, 0f), 14, 20f, false, true).OnStepComplete(() => { ice.SetActive(false); })
                        .OnComplete(() => { AfterDamage(); });
                    }
                   
                    break;
               
                case HumanType.MAGICIAN_1:
                    // This hero type uses its own stun length, heroMineAttackstunTime.
                    damageEffectHit.SetTrigger("PlayTrigger");

                    trans.DOShakePosition(SettingVar.heroMineAttackstunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20f, false, true).OnComplete
                       (() => { AfterDamage(); });
                    break;
               
                case HumanType.MAGICIAN_3:
                    damageEffectHit.SetTrigger("PlayTrigger");
                    // Thunder works like ice: its overlay blocks AfterDamage from earlier shakes
                    // until this shake hides it.
                    thunder.SetActive(true);
                    trans.DOShakePosition(SettingVar.thunderStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20f, false, true).OnStepComplete(() => { thunder.SetActive(false); })
                       .OnComplete(() => { AfterDamage(); });
                    break;
                case HumanType.MAGICIAN_4:
                    damageEffectHit.SetTrigger("PlayTrigger");
                    trans.DOShakePosition(SettingVar.meteoStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20f, false, true).OnComplete
                        (() => { AfterDamage(); });
                    break;

                default:
                    // Any other hero type gets the hit effect and the standard stun.
                    damageEffectHit.SetTrigger("PlayTrigger");
                    trans.DOShakePosition(SettingVar.enemyDamageStunTime, new Vector3(0.1f, 0.1f, 0f), 14, 20f, false, true).OnComplete
                     (() => { AfterDamage(); });
                    //공격이펙트

                    break;
            }


            int tmpHumanInt = (int)tmpHeroType;

            // Hero damage applies only when the type index is within humanCount + 1.
            if (tmpHumanInt < SettingVar.humanCount + 1)
            {
                // Damage grows linearly with level: base 10, upgrade 2 and level 4 give 10 + 2 × 3
                // = 16.
                hp -= (SettingVar.heroStartDamage[tmpHumanInt] + SettingVar.riseAttackUpgrade[tmpHumanInt] * (heroLevel[tmpHumanInt] - 1));
            }


            enemyHpBarFront.fillAmount = (float)hp / maxHp;
            if (hp <= 0)
            {

                Die();
            }
        }

    }


    void Die()
    {

        // Colliders go off first so no trigger or hit arrives while the sink animation plays.
        col.enabled = false;

        if (shotBulletCor != null)
        {

            StopCoroutine(shotBulletCor);
        }
        isDie = true;


        GetComponent<BoxCollider2D>().enabled = false;

        if (isBoss == true)
        {
            // Only a boss posts CLEAR_BOSS, which freezes the enemies listening for it.
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CLEAR_BOSS, this, this);// 얘가 마지막에 포스트노티하고
        }

        // Posted on every death, boss or not.
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.KILL_ENEMY, this, this);// 얘가 마지막에 포스트노티하고

        if (nowBullet != null)
        {
            nowBullet.SetActive(false);
        }

        shotTimer = 0;

        // Stops any stun or knockback tween so the sink starts from the current position.
        trans.DOKill();
        // Sinks 1 unit over 0.5 s with a cubic ease-in. When it ends it hides the hp bar and then
        // deactivates the object, leaving it ready for the next SetInfo.
        trans.DOMoveY(new Vector3(trans.position.x, trans.position.y - 1f, 0).y, 0.5f, false).SetEase(Ease.InCubic).OnStepComplete(() =>
        {
            enemyHpBarTrans.gameObject.SetActive(false);
        }).OnComplete(() =>
        {
    
            gameObject.SetActive(false);

        });

        // Passes 0.05 as the camera-shake parameter.
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SHAKE_CAMERA, this, (0.05f));


    }

    /// <summary>
    /// Started by Update each interval. Resetting shotTimer before the first yield lets Update
    /// count the next interval during the burst. The burst posts enemy4AttackCount downward shots
    /// 0.1 s apart from wherever the enemy is, so a count of 3 fires at 0, 0.1 and 0.2 s.
    /// </summary>
    public IEnumerator ShotBullet()
    {
        shotTimer = 0;
        animator.SetTrigger("AttackTrigger");
        for (int i = 0; i < SettingVar.enemy4AttackCount; i++)
        {
            EnemyAttackShotStruct tmp = new EnemyAttackShotStruct(trans.position, Vector2.down, enemyType, power, isBoss);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SHOT_ENEMY_ATTACK, this, tmp);
            yield return new WaitForSeconds(0.1f);
        }

    }



    void Update()
    {
        if (isMovePossibleDamage == true)
        {


            if (isBlackHole == false)
            {


                if (isArrive == false)
                {

                    // MoveTowards returns the exact target once it is within one step, so the
                    // equality check below ends the walk.
                    trans.position = Vector3.MoveTowards(trans.position, destination, moveSpeed * Time.deltaTime);
                    if (trans.position == destination)
                    {
                        isArrive = true;
                    }
                }
                else
                {
                    shotTimer += Time.deltaTime;
                    // Any burst still running is stopped before a new one starts, so only one
                    // ShotBullet runs at a time.
                    if (shotTimer > shotSpeed)
                    {
                        if (shotBulletCor != null)
                        {
                            StopCoroutine(shotBulletCor);
                        }
                        shotBulletCor = StartCoroutine(ShotBullet());

                    }

                }
            }
            else
            {
                // Inside a black hole the enemy is pulled toward its centre and neither walks nor
                // shoots.
                trans.position = Vector3.MoveTowards(trans.position, blackHolePos, SettingVar.blackHoleEnterSpeed * Time.deltaTime);
            }


            // The hp bar is screen-space UI, so the world point below the enemy is converted each
            // frame; during a stun it is not updated.
            enemyHpBarTrans.position = Camera.main.WorldToScreenPoint(trans.position + hpPos);
        }

    }


    /// <summary>
    /// Records the current position and switches Update to the black-hole pull until
    /// BlackHoleExitCor finishes.
    /// </summary>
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
    public IEnumerator BlackHoleExitCor()
    {
        // Moves back with an overshooting ease over 0.6 s; the flags change only after the same
        // wait, so Update keeps the black-hole branch until the move ends.
        trans.DOMove(blackHoleEnterPos, 0.6f, false).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.6f);
        isBlackHole = false;
        isArrive = false;

    }

    void ShieldColliderEnter()
    {

        // Setting isArrive stops the walk during the push, but Update keeps counting toward the
        // next burst meanwhile.
        isArrive = true;
        Vector3 tmp = Vector3.up;

        // Pushes the enemy up by itemShieldBack units over 0.5 s; clearing isArrive afterwards
        // makes it walk back toward destination.
        trans.DOMove(trans.position + (SettingVar.itemShieldBack * tmp), 0.5f, false)
            .SetEase(Ease.OutBack).OnComplete(() =>
        {
            isArrive = false;
        });

    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (isDie == false)
        {
            // A shield contact knocks the enemy back, and a hero contact deals the enemy's halved
            // power to that hero.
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
}
