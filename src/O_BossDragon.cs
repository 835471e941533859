/*
 * Runs a three-part boss, with the head on this object and two arm siblings, through an entrance,
 * a timed loop of attack patterns, damage handling and a death sequence. SetInfo loads the stats
 * and per-type roll thresholds and freezes the pattern timer. The Enable coroutine, started from
 * OnEnable, moves the parts into place, turns on the colliders and releases the timer. Update adds
 * time only while nothing runs, then rolls 1 to 10 to start PatternBody, PatternLaser or
 * PatternFire, each of which rebuilds the idle bob and clears isNowDo when it ends. The hit
 * methods lower hp and flash the sprites red, and reaching zero runs DieCor, which stops the
 * current pattern, hides the rig and posts kill and clear events.
 */
using System.Collections;
using System.Collections.Generic;
using ZennoVia.EnumList;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class O_BossDragon : MonoBehaviour, IEnemy
{
    /// <summary>
    /// Fire pattern objects. PatternFire turns on one of indices 0 to 2 and DieCor turns off all
    /// three, so the array needs at least three entries.
    /// </summary>
    public GameObject[] patternPool;
    /// <summary>
    /// Rest point for the head: its y plus offsets is the target of the vertical moves, and its x
    /// is where patterns send the head back.
    /// </summary>
    public Transform headPos;
    /// <summary>
    /// Only its y is read, as the arms' rest height.
    /// </summary>
    public Transform armPosY;

    Animator damageEffectHit;
    Animator damageEffectSword;

    /// <summary>
    /// Handle to the running pattern coroutine, kept so DieCor can stop it.
    /// </summary>
    Coroutine doCor;

    /// <summary>
    /// Thresholds for Update's 1 to 10 roll: rolls up to do0BodyProb pick the body attack, rolls up
    /// to do1LaserProb pick the laser, and higher rolls pick fire.
    /// </summary>
    int do0BodyProb;
    int do1LaserProb;

    /// <summary>
    /// Same scheme inside PatternFire: up to fire0Prob picks pattern 0, up to fire1Prob pattern 1,
    /// and the rest pattern 2.
    /// </summary>
    int fire0Prob;
    int fire1Prob;

    /// <summary>
    /// doTimer counts seconds toward doCoolTime and only grows while isNowDo is false.
    /// </summary>
    float doCoolTime;
    float doTimer;

    /// <summary>
    /// True during the entrance and during a pattern, which pauses the timer in Update.
    /// </summary>
    bool isNowDo;

    Transform head;
    Transform armRight;
    Transform armLeft;

    /// <summary>
    /// World x limits (x is the low end, y the high end) for where body and laser attacks move the
    /// boss.
    /// </summary>
    Vector2 bodyRange;

    Vector3 telTopLeft;
    Vector3 telBottomRight;

    bool isDie;

    SpriteRenderer headSpriteRenderer;
    SpriteRenderer armRightSpriteRenderer;
    SpriteRenderer armLeftSpriteRenderer;

    BoxCollider2D colBox;
    CircleCollider2D colCircle;

    /// <summary>
    /// Head-to-right-arm distance from Awake; arms are placed at head x minus and plus this gap so
    /// the rig stays symmetric.
    /// </summary>
    float tmpHeadArmGap;

    /// <summary>
    /// Cleared for the whole of PatternBody, so hits during it do nothing.
    /// </summary>
    bool isDamagePossible;

    LineRenderer laserLine;
    Collider2D laserCollider;

    public GameObject laserObject;
    public Transform laserSphere;

    public Animator laserAnimator;

    //적 인터페이스 구현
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
    /// Every activation replays the entrance.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(Enable());
    }

    public IEnumerator PatternFire()
    {
        // Killing the looping idle bob first keeps it from fighting the pattern's moves; every
        // pattern does this and rebuilds the bob at its end.
        head.DOKill();
        armLeft.DOKill();
        armRight.DOKill();
        yield return new WaitForSeconds(0.5f);
        head.DOLocalMoveY(headPos.position.y + 10, 2.0f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.3f);
        armLeft.DOLocalMoveY(armPosY.position.y + 10, 2.0f).SetEase(Ease.InBack);
        armRight.DOLocalMoveY(armPosY.position.y + 10, 2.0f).SetEase(Ease.InBack);
        yield return new WaitForSeconds(0.7f);
        GameObject pattern = null;

        // Integer Random.Range excludes the upper bound, so tmp is 1 to 10. With BOSS_00's 4 and
        // 8, rolls 1 to 4 pick pattern 0, 5 to 8 pattern 1, and 9 to 10 pattern 2.
        int tmp = UnityEngine.Random.Range(1, 11);

        if (tmp <= fire0Prob)
        {
            pattern = patternPool[0];
        }
        else if (tmp <= fire1Prob)
        {
            pattern = patternPool[1];
        }
        else
        {
            pattern = patternPool[2];
        }
        pattern.SetActive(true);

        // The fire object stays on for 5.8 s while the boss is raised out of the way, then the
        // parts drop back in 0.3 s and the object is hidden once they land.
        yield return new WaitForSeconds(5.8f);
        head.DOLocalMoveY(headPos.position.y, 0.3f);
        armLeft.DOLocalMoveY(armPosY.position.y, 0.3f);
        armRight.DOLocalMoveY(armPosY.position.y, 0.3f);
        yield return new WaitForSeconds(0.3f);
        pattern.SetActive(false);

        // Rebuilds the idle bob from the current positions: every 1.2 s the head swings 0.4 down
        // and back and the arms 0.1 up and back, without end. Clearing isNowDo afterwards lets
        // Update count toward the next pattern.
        head.DOLocalMoveY(head.localPosition.y - 0.4f, 1.2f).SetEase(Ease.OutBack).SetLoops(-1, LoopType.Yoyo);
        armLeft.DOLocalMoveY(armLeft.localPosition.y + 0.1f, 1.2f).SetEase(Ease.OutBack).SetLoops(-1, LoopType.Yoyo);
        armRight.DOLocalMoveY(armRight.localPosition.y + 0.1f, 1.2f).SetEase(Ease.OutBack).SetLoops(-1, LoopType.Yoyo);
        isNowDo = false;
    }

    public IEnumerator PatternLaser()
    {

        head.DOKill();
        armLeft.DOKill();
        armRight.DOKill();
        yield return new WaitForSeconds(0.5f);
        head.DOLocalMoveY(headPos.position.y + 2, 2.0f);
        yield return new WaitForSeconds(1.0f);
        armLeft.DOLocalMoveY(armPosY.position.y + 2, 2.0f);
        armRight.DOLocalMoveY(armPosY.position.y + 2, 2.0f);
        yield return new WaitForSeconds(1.5f);

        head.DOShakePosition(0.5f, new Vector3(0.5f, 0.5f), 20, 20);
        yield return new WaitForSeconds(0.5f);

        //레이저 발사 시작
        M_SoundManager.Instance.item_laser.Play();
        // Width goes back to 0 so the growth loop below starts from nothing, and the sphere is
        // switched off and on before it scales up to 3.
        laserLine.SetWidth(0, 0);
        laserSphere.gameObject.SetActive(false);
        laserSphere.gameObject.SetActive(true);
        laserSphere.DOScale(3, 0.2f);
        laserAnimator.SetTrigger("ReadyPlay");

        // The collider stays off through the aim slide and the growth, so the beam only hits at
        // full width.
        laserCollider.enabled = false;

        // Picks a random x between 20% and 80% of the screen width; head and arms slide there
        // together in 0.5 s and keep the arm gap.
        float tmpMoveX = UnityEngine.Random.Range(bodyRange.x, bodyRange.y);
        head.DOMoveX(tmpMoveX, 0.5f);
        armLeft.DOMoveX(tmpMoveX - tmpHeadArmGap, 0.5f);
        armRight.DOMoveX(tmpMoveX + tmpHeadArmGap, 0.5f);

        yield return new WaitForSeconds(1f);

        float tmp = laserLine.startWidth;
        // Width grows 10 units per second until it reaches 5.64. At 60 frames per second each step
        // adds about 0.17, so this takes about 34 frames, or 0.56 s.
        while (laserLine.startWidth < 5.64f)
        {
            tmp += Time.deltaTime * 10;
            laserLine.SetWidth(tmp, tmp);
            yield return null;
        }
        // The beam hits only for SettingVar.laserActiveTime seconds, and its collider goes off
        // before the width shrinks back at the same 10 units per second.
        laserCollider.enabled = true;
        yield return new WaitForSeconds(SettingVar.laserActiveTime);
        laserCollider.enabled = false;
        float tmp2 = laserLine.startWidth;
        while (laserLine.startWidth > 0)
        {
            tmp2 -= Time.deltaTime * 10;
            laserLine.SetWidth(tmp2, tmp2);
            yield return null;
        }
        // The sphere is hidden only after its scale-down has finished.
        laserSphere.DOScale(0, 0.1f).OnComplete(() => { laserSphere.gameObject.SetActive(false); });
        //레이저 발사 끝

        yield return new WaitForSeconds(0.1f);
        head.DOLocalMoveY(headPos.position.y, 0.3f);
        armLeft.DOLocalMoveY(armPosY.position.y, 0.3f);
        armRight.DOLocalMoveY(armPosY.position.y, 0.3f);

        yield return new WaitForSeconds(0.3f);

        // After returning to rest height, the parts go back to headPos x with the arms at the same
        // gap, and the idle bob restarts from there.
        head.DOLocalMoveX(headPos.position.x, 0.5f);
        armLeft.DOLocalMoveX(headPos.position.x - tmpHeadArmGap, 0.5f);
        armRight.DOLocalMoveX(headPos.position.x + tmpHeadArmGap, 0.5f);

        yield return new WaitForSeconds(0.5f);
        head.DOLocalMoveY(head.localPosition.y - 0.4f, 1.2f).SetEase(Ease.OutBack).SetLoops(-1, LoopType.Yoyo);
        armLeft.DOLocalMoveY(armLeft.localPosition.y + 0.1f, 1.2f).SetEase(Ease.OutBack).SetLoops(-1, LoopType.Yoyo);
        armRight.DOLocalMoveY(armRight.localPosition.y + 0.1f, 1.2f).SetEase(Ease.OutBack).SetLoops(-1, LoopType.Yoyo);
        isNowDo = false;
    }


    public IEnumerator PatternBody()
    {
        // Damage stays blocked from the raise through the return and is allowed again only on the
        // last line.
        isDamagePossible = false;
        head.DOKill();
        armLeft.DOKill();
        armRight.DOKill();
        yield return new WaitForSeconds(0.5f);
        head.DOLocalMoveY(headPos.position.y + 2, 2.0f);
        yield return new WaitForSeconds(1.0f);
        armLeft.DOLocalMoveY(armPosY.position.y + 2, 2.0f);
        armRight.DOLocalMoveY(armPosY.position.y + 2, 2.0f);
        yield return new WaitForSeconds(2f);

        // Same random x as the laser. After the 0.5 s slide the head drops to 14 below rest in 0.3
        // s while the arms rise 4, and everything returns after 1 s.
        float tmpMoveX = UnityEngine.Random.Range(bodyRange.x, bodyRange.y);
        head.DOMoveX(tmpMoveX, 0.5f);
        armLeft.DOMoveX(tmpMoveX - tmpHeadArmGap, 0.5f);
        armRight.DOMoveX(tmpMoveX + tmpHeadArmGap, 0.5f);
        yield return new WaitForSeconds(0.5f);
        M_SoundManager.Instance.bossAttack.Play();
        armLeft.DOLocalMoveY(armPosY.position.y + 4, 0.3f);
        armRight.DOLocalMoveY(armPosY.position.y + 4, 0.3f);
        head.DOLocalMoveY(headPos.position.y - 14, 0.3f);
        yield return new WaitForSeconds(1f);
        head.DOLocalMoveY(headPos.position.y, 0.3f);
        armLeft.DOLocalMoveY(armPosY.position.y, 0.3f);
        armRight.DOLocalMoveY(armPosY.position.y, 0.3f);

        yield return new WaitForSeconds(0.5f);

        head.DOLocalMoveX(headPos.position.x, 0.5f);
        armLeft.DOLocalMoveX(headPos.position.x - tmpHeadArmGap, 0.5f);
        armRight.DOLocalMoveX(headPos.position.x + tmpHeadArmGap, 0.5f);

        yield return new WaitForSeconds(0.5f);
        head.DOLocalMoveY(head.localPosition.y - 0.4f, 1.2f).SetEase(Ease.OutBack).SetLoops(-1, LoopType.Yoyo);
        armLeft.DOLocalMoveY(armLeft.localPosition.y + 0.1f, 1.2f).SetEase(Ease.OutBack).SetLoops(-1, LoopType.Yoyo);
        armRight.DOLocalMoveY(armRight.localPosition.y + 0.1f, 1.2f).SetEase(Ease.OutBack).SetLoops(-1, LoopType.Yoyo);
        isNowDo = false;
        isDamagePossible = true;
    }

    public IEnumerator Enable()
    {
        M_SoundManager.Instance.bossAppear.Play();
        yield return new WaitForSeconds(0.5f);
        // The head moves to the full headPos position, and the arms follow 0.5 s later in y only.
        head.DOLocalMove(headPos.position, 1.0f);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA_BOSS, this, 0.2f);
        yield return new WaitForSeconds(0.5f);
        armLeft.DOLocalMoveY(armPosY.position.y, 1.0f);
        armRight.DOLocalMoveY(armPosY.position.y, 1.0f);
        yield return new WaitForSeconds(1f);
        head.DOLocalMoveY(head.localPosition.y - 0.4f, 1.2f).SetEase(Ease.OutBack).SetLoops(-1, LoopType.Yoyo);
        armLeft.DOLocalMoveY(armLeft.localPosition.y + 0.1f, 1.2f).SetEase(Ease.OutBack).SetLoops(-1, LoopType.Yoyo);
        armRight.DOLocalMoveY(armRight.localPosition.y + 0.1f, 1.2f).SetEase(Ease.OutBack).SetLoops(-1, LoopType.Yoyo);
        // Only here is the timer released and are the colliders turned on, so before this the boss
        // can't be hit, can't touch heroes and can't start a pattern.
        isNowDo = false;
        colBox.enabled = true;
        colCircle.enabled = true;
    }

    void Awake()
    {
        laserLine = laserObject.GetComponent<LineRenderer>();
        laserCollider = laserObject.GetComponent<Collider2D>();

        // World x of the main camera's view at 20% and 80% of its width.
        bodyRange = new Vector2(Camera.main.ViewportToWorldPoint(new Vector3(0.2f, 0, 0)).x,
                                Camera.main.ViewportToWorldPoint(new Vector3(0.8f, 0, 0)).x);
        head = transform;
        // Arms are the parent's children 1 and 2, siblings of this head, so the rig must keep that
        // child order.
        armLeft = transform.parent.GetChild(1);
        armRight = transform.parent.GetChild(2);
        // Sized humanCount + 1 so hero indexes 0 through humanCount fit. SetInfo replaces it with
        // the user's levels.
        heroLevel = new int[SettingVar.humanCount + 1];
        trans = transform;
        // Each part's sprite sits on its first child.
        headSpriteRenderer = head.GetChild(0).GetComponent<SpriteRenderer>();
        armLeftSpriteRenderer = armLeft.GetChild(0).GetComponent<SpriteRenderer>();
        armRightSpriteRenderer = armRight.GetChild(0).GetComponent<SpriteRenderer>();
        colCircle = trans.GetComponent<CircleCollider2D>();
        colBox = trans.GetComponent<BoxCollider2D>();

        tmpHeadArmGap = armRight.position.x - head.position.x;

        // The sword and hit effects are the head's children 3 and 2.
        damageEffectHit = trans.GetChild(2).GetComponent<Animator>();
        damageEffectSword = trans.GetChild(3).GetComponent<Animator>();
    }

    public void SetInfo(EnemyType tmpEnemyType,
                        Vector3 tmpInitPos, Vector3 tmpDestination,
                        Vector3 tmpEggPos,
                        float tmpMoveSpeed, float tmpShotSpeed,
                        int tmpHp,
                        int tmpPower,
                        GameObject enemyHpBar, bool tmpIsBoss)
    {

        // isNowDo starts true so the timer stays frozen until Enable clears it, and the sprites
        // are reset to white in case they were left tinted.
        isDamagePossible = true;
        isNowDo = true;
        doTimer = 0;
        isBoss = tmpIsBoss;
        headSpriteRenderer.color = Color.white;
        armRightSpriteRenderer.color = Color.white;
        armLeftSpriteRenderer.color = Color.white;
        // The user's level array replaces the one from Awake, and HitEnemy indexes it by hero
        // type.
        heroLevel = M_DataManager.Instance.dbUser.heroLevel;
        enemyType = tmpEnemyType;
        // The health bar sits 12 units below the head, and Update converts that to screen space
        // each frame.
        hpPos = new Vector3(0, -12, 0);
        // Colliders stay off until Enable finishes the entrance.
        colBox.enabled = false;
        colCircle.enabled = false;
        isDie = false;
        enemyHpBarTrans = enemyHpBar.transform;
        enemyHpBarFront = enemyHpBarTrans.GetChild(0).GetComponent<Image>();
        enemyHpBarFront.fillAmount = 1;

        maxHp = tmpHp;
        hp = tmpHp;
        power = tmpPower;
        initPos = tmpInitPos;
        destination = tmpDestination;
        eggPos = tmpEggPos;
        moveSpeed = tmpMoveSpeed;
        shotSpeed = tmpShotSpeed;

        // Later bosses lower the thresholds and shift rolls from the body attack toward fire:
        // BOSS_03 picks body on 1 to 2, laser on 3 to 4 and fire on 5 to 10. Any other type leaves
        // these fields as they were.
        switch (tmpEnemyType)
        {
            case EnemyType.BOSS_00:
                doCoolTime = SettingVar.boss0DoCoolTime;
                do0BodyProb = 4;
                do1LaserProb = 7;

                fire0Prob = 4;
                fire1Prob = 8;
                break;

            case EnemyType.BOSS_01:
                doCoolTime = SettingVar.boss1DoCoolTime;
                do0BodyProb = 3;
                do1LaserProb = 6;

                fire0Prob = 3;
                fire1Prob = 7;
                break;

            case EnemyType.BOSS_02:
                doCoolTime = SettingVar.boss2DoCoolTime;
                do0BodyProb = 2;
                do1LaserProb = 5;

                fire0Prob = 3;
                fire1Prob = 6;
                break;

            case EnemyType.BOSS_03:
                doCoolTime = SettingVar.boss3DoCoolTime;
                do0BodyProb = 2;
                do1LaserProb = 4;

                fire0Prob = 2;
                fire1Prob = 5;
                break;
        }
    }

    /// <summary>
    /// Runs when the head's 0.2 s red hold ends: it resumes tweens paused on trans, stops the
    /// colour tweens on all three sprites and sets them back to white.
    /// </summary>
    void AfterDamage()
    {
        trans.DOPlay();
        headSpriteRenderer.DOKill();
        armRightSpriteRenderer.DOKill();
        armLeftSpriteRenderer.DOKill();
        headSpriteRenderer.color = Color.white;
        armRightSpriteRenderer.color = Color.white;
        armLeftSpriteRenderer.color = Color.white;
    }

    public void HitEnemyItem(ItemType tmpItemType)
    {
        if (!isDie && isDamagePossible)
        {
            M_SoundManager.Instance.enemy_damage_general.Play();
            headSpriteRenderer.DOKill();
            headSpriteRenderer.color = Color.red;
            armRightSpriteRenderer.color = Color.red;
            armLeftSpriteRenderer.color = Color.red;
            // Tweening to the colour the sprite already has works as a 0.2 s timer whose
            // OnComplete calls AfterDamage. Unlike HitEnemy, this path does not pause the tweens
            // first.
            headSpriteRenderer.DOColor(Color.red, 0.2f).OnComplete(() => { AfterDamage(); });
            armRightSpriteRenderer.DOColor(Color.red, 0.2f);
            armLeftSpriteRenderer.DOColor(Color.red, 0.2f);

            // Item damage is a share of maxHp, truncated to an int. For the laser with maxHp 1000
            // and a factor of 2, that is 1000 × 2 × 0.03 = 60. Other item types deal nothing but
            // still flash.
            switch (tmpItemType)
            {
                case ItemType.ITEM_1_LASER:
                    hp -= (int)(maxHp * SettingVar.itemLaserDamage * 0.03f);
                    break;

                case ItemType.ITEM_3_ALL:
                    hp -= (int)(maxHp * SettingVar.itemMeteoDamage * 0.05f);
                    break;

                case ItemType.ITEM_2_FIRE:
                    hp -= (int)(maxHp * SettingVar.itemFireDamage * 0.02f);
                    break;
            }

            // The float cast avoids integer division, so hp 450 of 1000 fills 0.45.
            enemyHpBarFront.fillAmount = (float)hp / maxHp;

            if (hp <= 0)
            {
                Die();
            }
        }

    }

    public void HitEnemy(HumanType tmpHeroType)
    {
        if (!isDie && isDamagePossible)
        {
            // Knight types 0 to 5 play the sword effect, and every other hero type plays the hit
            // effect.
            switch (tmpHeroType)
            {
                case HumanType.KNIGHT_0:
                    damageEffectSword.SetTrigger("PlayTrigger");
                    break;
                case HumanType.KNIGHT_1:
                    damageEffectSword.SetTrigger("PlayTrigger");
                    break;
                case HumanType.KNIGHT_2:
                    damageEffectSword.SetTrigger("PlayTrigger");
                    break;
                case HumanType.KNIGHT_3:
                    damageEffectSword.SetTrigger("PlayTrigger");
                    break;
                case HumanType.KNIGHT_4:
                    damageEffectSword.SetTrigger("PlayTrigger");
                    break;
                case HumanType.KNIGHT_5:
                    damageEffectSword.SetTrigger("PlayTrigger");
                    break;
                default:
                    damageEffectHit.SetTrigger("PlayTrigger");
                    break;
            }

            M_SoundManager.Instance.enemy_damage_general.Play();
            // Pausing the tweens on trans freezes the head's bob or pattern move during the flash,
            // and AfterDamage resumes them 0.2 s later.
            trans.DOPause();
            headSpriteRenderer.color = Color.red;
            armRightSpriteRenderer.color = Color.red;
            armLeftSpriteRenderer.color = Color.red;
            headSpriteRenderer.DOColor(Color.red, 0.2f).OnComplete(() => { AfterDamage(); });
            armRightSpriteRenderer.DOColor(Color.red, 0.2f);
            armLeftSpriteRenderer.DOColor(Color.red, 0.2f);

            // The hero enum value indexes heroLevel and the damage tables. Values above humanCount
            // skip damage but still flash. Level 3 with start damage 10 and step 4 deals 10 + 4 ×
            // 2 = 18.
            int tmpI = (int)tmpHeroType;
            if (tmpI < SettingVar.humanCount + 1)
            {
                hp -= SettingVar.heroStartDamage[tmpI] + SettingVar.riseAttackUpgrade[tmpI] * (heroLevel[tmpI] - 1);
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
        StartCoroutine(DieCor());
    }

    public IEnumerator DieCor()
    {
        M_EventManager.Instance.PostNotification(EVENT_TYPE.KILL_ENEMY, this, this);

        // Stops the running pattern so it cannot restart the idle bob or clear isNowDo. The fire
        // objects and the laser are put away here because the pattern will no longer do it itself.
        if (doCor != null)
        {
            StopCoroutine(doCor);
        }
        patternPool[0].SetActive(false);
        patternPool[1].SetActive(false);
        patternPool[2].SetActive(false);
        laserCollider.enabled = false;
        laserLine.SetWidth(0, 0);
        laserSphere.gameObject.SetActive(false);
        head.DOKill();
        armLeft.DOKill();
        armRight.DOKill();
        // isDie is set before the first yield, so it is already true when Die returns, and later
        // hits and pattern rolls do nothing.
        isDie = true;
        colBox.enabled = false;
        colCircle.enabled = false;
        // The parts shake for 0.8 s and then rise 10 above rest over 1 s.
        head.DOShakePosition(0.8f, new Vector3(0.3f, 0.3f), 30, 40);
        armLeft.DOShakePosition(0.8f, new Vector3(0.3f, 0.3f), 30, 40);
        armRight.DOShakePosition(0.8f, new Vector3(0.3f, 0.3f), 30, 40);
        yield return new WaitForSeconds(0.8f);
        head.DOLocalMoveY(headPos.position.y + 10, 1f).SetEase(Ease.OutQuart);
        armLeft.DOLocalMoveY(armPosY.position.y + 10, 1f).SetEase(Ease.OutQuart);
        armRight.DOLocalMoveY(armPosY.position.y + 10, 1f).SetEase(Ease.OutQuart);

        yield return new WaitForSeconds(1f);
        // After the rise, the health bar and the whole parent rig, arms included, are hidden, and
        // only then is the clear event posted.
        enemyHpBarTrans.gameObject.SetActive(false);
        gameObject.transform.parent.gameObject.SetActive(false);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CLEAR_BOSS, this, this);
    }

    void Update()
    {

        if (!isNowDo)
        {
            doTimer += Time.deltaTime;
        }

        // The timer resets and isNowDo is set before the roll, so each pattern follows a full
        // cooldown. Once isDie is true no pattern starts, and because isNowDo stays true the timer
        // stops for good.
        if (doTimer > doCoolTime)
        {
            doTimer = 0;
            isNowDo = true;
            // With BOSS_00, rolls 1 to 4 give the body attack, 5 to 7 the laser and 8 to 10 fire.
            int tmpProb = UnityEngine.Random.Range(1, 11);
            if (tmpProb <= do0BodyProb && !isDie)
            {
                doCor = StartCoroutine(PatternBody());
            }
            else if (tmpProb <= do1LaserProb && !isDie)
            {
                doCor = StartCoroutine(PatternLaser());
            }
            else if (!isDie)
            {
                doCor = StartCoroutine(PatternFire());
            }
        }
        //hp바 위치
        enemyHpBarTrans.position = Camera.main.WorldToScreenPoint(trans.position + hpPos);
    }

    //인터페이스 메소드 구현
    public void BlackHoleEnter(Vector2 colPos) { }
    /// <summary>
    /// Both black hole hooks are empty, so the boss ignores black holes.
    /// </summary>
    public void BlackHoleExit() { }

    /// <summary>
    /// Contact with anything tagged Hero deals this boss's power through that object's
    /// O_HeroDamageCollider, which must be present.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
        if (!isDie && col.tag.Equals("Hero"))
        {
            col.GetComponent<O_HeroDamageCollider>().Damage(power);
        }
    }
}
