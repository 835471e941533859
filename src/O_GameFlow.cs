/*
 * Runs one play session of a wave-defense game, turning events from M_EventManager for stage
 * start, kills, items, bosses and horses into spawns from object pools. CreateEnemy is an endless
 * coroutine that, after a start delay, rolls an enemy type from the stage's weight row. It then
 * takes the enemy and an HP bar from pools and sets its path and stats from CalculateHp and
 * CalculateAttack, while CreateItem runs beside it placing pickups. Kills come back through
 * OnEvent and drop coins whose value grows with the stage. The fields stage and isHard are shared
 * by all of this: stage changes in Start, ClearBossAndStart and StageClearBeforeCor, and isHard is
 * recomputed at each CreateEnemy start and then scales every stat. Spawn bounds are read from the
 * camera once, on the first CreateEnemy, so horse and boss spawns depend on one having passed its
 * delay.
 */
using System.Collections;
using System.Collections.Generic;
using ZennoVia;
using DG.Tweening;
using EZObjectPools;
using SpriteGlow;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Needs its inspector references (pools, corner markers, boss objects, bossHpBar) set before
/// Start, which reads the position of bossHpBar.
/// </summary>
public class O_GameFlow : MonoBehaviour
{
    /// <summary>
    /// Live enemies: each spawn in CreateEnemy or OnAppearBoss adds the IEnemy, and OnKillEnemy
    /// removes it.
    /// </summary>
    public List<IEnemy> enemyList = new List<IEnemy>();
    public Transform shieldObject;
    /// <summary>
    /// With coinCreateRightDownPos, marks the corners of the rectangle where items spawn; their x
    /// values also bound where coins are placed.
    /// </summary>
    public Transform coinCreateLeftUpPos;
    public Transform coinCreateRightDownPos;
    private GameObject nowCreateCoin;


    /// <summary>
    /// Items spawned by CreateItem, used for its spacing test; entries whose objects have gone
    /// inactive are pruned before each test.
    /// </summary>
    private List<Transform> rockAndItemList = new List<Transform>();
    public Transform floorTrans;
    public Transform castleTrans;
    public Transform enemyInitPosY;
    public EZObjectPool horsePool;
    /// <summary>
    /// Indexed by the item number, the same index used for isActiveNowItem and ItemType; CreateItem
    /// picks among 0–7 but never 4 or 5.
    /// </summary>
    public EZObjectPool[] itemPool;
    public EZObjectPool coinPool;

    public EZObjectPool enemyPool0;
    public EZObjectPool enemyPool1;
    public EZObjectPool enemyPool2;
    public EZObjectPool enemyPool3;
    public EZObjectPool enemyPool4;
    public EZObjectPool enemyPool5;
    public EZObjectPool enemyPool6;

    public EZObjectPool enemyHpBarPool;
    public EZObjectPool bossEnemyHpBarPool;
    public EZObjectPool heroHpBarPool;

    /// <summary>
    /// nowHpBar, nowCreateEnemy and nowCreateRockOrItem are shared out-targets for pool calls; each
    /// is read right after it is filled, before any yield.
    /// </summary>
    private GameObject nowHpBar;
    private GameObject nowCreateEnemy;
    private GameObject nowCreateRockOrItem;
    /// <summary>
    /// World-space spawn bounds cached by InitViewPos: x from 10% to 90% of screen width, top a
    /// little above the screen for enemies, bottom a little below it for horses.
    /// </summary>
    private float enemyInitPosLeft,
        enemyInitPosRight,
        enemyInitPosTop;

    private Vector3 enemyInitPosBottom;

    /// <summary>
    /// Full-screen corners at the same depth, filled together with the spawn bounds.
    /// </summary>
    private Vector3 screenToWorldLeftTop;
    private Vector3 screenToWorldRightDown;

    public Camera mainCamera;
    private Vector3 baseInitPos;

    /// <summary>
    /// Current stage number; starts at 1 in normal mode or 21 otherwise, and any stage above 20
    /// counts as hard when CreateEnemy starts.
    /// </summary>
    private int stage = 1;
    /// <summary>
    /// Start sets it to the starting stage and each kill lowers it by one.
    /// </summary>
    private int enemyCount;
    /// <summary>
    /// Guards InitViewPos so the camera bounds are computed only on the first CreateEnemy.
    /// </summary>
    private bool isInitViewPos;
    /// <summary>
    /// Set by OnStageStart; CreateItem keeps looping while it is true.
    /// </summary>
    private bool isPlaying;
    /// <summary>
    /// Items spawned and not yet picked up; CreateItem stops adding at itemCreateCount, OnGetItem
    /// lowers it and OnStageStart resets it to 0.
    /// </summary>
    private int nowItemCount;
    /// <summary>
    /// One flag per item index, so at most one item of each kind is on the field; set on spawn,
    /// cleared on pickup and at stage start.
    /// </summary>
    private bool[] isActiveNowItem = new bool[8];
    private int[] heroLevel;

    /// <summary>
    /// Handles kept so a later call can stop the running coroutine: OnClearBoss stops
    /// enemyCreateCor and OnGetItem restarts shieldCor.
    /// </summary>
    private Coroutine enemyCreateCor, shieldCor, createItemCor;
    /// <summary>
    /// Each started AllCor coroutine is added here.
    /// </summary>
    private List<Coroutine> allCor = new List<Coroutine>();

    /// <summary>
    /// Scene-placed boss roots for BOSS_00 to BOSS_03 by index; the IEnemy sits on each root's
    /// first child.
    /// </summary>
    public GameObject[] bossObject;
    public GameObject bossHpBar;
    /// <summary>
    /// Position of bossHpBar captured in Start, restored by OnClearBoss.
    /// </summary>
    private Vector3 firstBossHpBarPos;
    /// <summary>
    /// Its y is handed to every horse in CreateHorse.
    /// </summary>
    public Transform attackStartPivot;
    // Start is called before the first frame update
    void Start()
    {
        heroLevel = M_DataManager.Instance.dbUser.heroLevel;
        // Pooled objects are first placed off-screen here. SetInfo then gives them their real
        // start position.
        baseInitPos = new Vector3(-10f, -10f, 0f);

        InitEventListener();
        // Normal mode starts at stage 1; otherwise the run starts at 21, which CreateEnemy treats
        // as hard since it is above 20.
        if (M_GameManager.Instance.isNormal)
        {
            stage = 1;
        }
        else
        {
            stage = 21;
        }

        enemyCount = stage;

        for (int i = 0; i < isActiveNowItem.Length; i++)
        {
            isActiveNowItem[i] = false;
        }

        // Captured here so OnClearBoss can put the boss HP bar back at this spot.
        firstBossHpBarPos = bossHpBar.transform.position;
    }

    /// <summary>
    /// Converts viewport points at distance 5 from the camera into world positions. Y values of
    /// 1.05 and -0.05 lie just outside the top and bottom edges so spawns enter from off-screen,
    /// and x values of 0.1 and 0.9 keep spawns out of the outer tenth on each side.
    /// </summary>
    private void InitViewPos()
    {
        enemyInitPosTop =
            Camera.main.ViewportToWorldPoint(new Vector3(0f, 1.05f, 5)).y;
        enemyInitPosLeft =
            Camera.main.ViewportToWorldPoint(new Vector3(.1f, 0f, 5)).x;
        enemyInitPosRight =
            Camera.main.ViewportToWorldPoint(new Vector3(.9f, 0f, 5)).x;
        enemyInitPosBottom = new Vector3(0f,
            Camera.main.ViewportToWorldPoint(new Vector3(0f, -.05f, 5)).y, 0f);

        screenToWorldLeftTop = Camera.main.ViewportToWorldPoint(new Vector3(0f, 1f, 5));
        screenToWorldRightDown = Camera.main.ViewportToWorldPoint(new Vector3(1f, 0f, 5));
    }

    /// <summary>
    /// Routes all seven event types to the single OnEvent handler, which switches on the type.
    /// </summary>
    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.KILL_ENEMY, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.STAGE_START, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.GET_ITEM, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.APPEAR_BOSS, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CLEAR_BOSS, OnEvent);
        M_EventManager.Instance.AddListener
            (EnumList.EVENT_TYPE.CLEAR_BOSS_AND_START, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CREATE_HORSE, OnEvent);
    }

    /// <summary>
    /// Unboxes param to the type each event carries: an IEnemy for kills, an int stage or hero
    /// index, an ItemType or an EnemyType. A param of another type, or null where an int is
    /// expected, makes the cast throw; event types not listed fall through and are ignored.
    /// </summary>
    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender,
        object param = null)
    {
        switch (eventType)
        {
            case EnumList.EVENT_TYPE.KILL_ENEMY:
                OnKillEnemy((IEnemy) param);
                break;
            case EnumList.EVENT_TYPE.STAGE_START:
                OnStageStart((int) param);
                break;
            case EnumList.EVENT_TYPE.GET_ITEM:
                OnGetItem((ItemType) param);
                break;
            case EnumList.EVENT_TYPE.APPEAR_BOSS:
                OnAppearBoss((EnemyType) param);
                break;

            case EnumList.EVENT_TYPE.CLEAR_BOSS:
                OnClearBoss();
                break;

            case EnumList.EVENT_TYPE.CLEAR_BOSS_AND_START:
                OnClearBossAndStart((int) param);
                break;

            case EnumList.EVENT_TYPE.CREATE_HORSE:
                OnCreateHorse((int) param);
                break;
        }
    }

    /// <summary>
    /// Takes a coin from the pool at the enemy's position, then clamps only its x into the range
    /// between the two corner markers; the y is kept as it was.
    /// </summary>
    private void OnCreateCoin(Vector3 param, EnemyType tmpType, bool isBoss)
    {
        coinPool.TryGetNextObject(param, Quaternion.identity,
            out nowCreateCoin);
        Vector3 tmpCoinPos = nowCreateCoin.transform.position;
        if (tmpCoinPos.x < coinCreateLeftUpPos.position.x)
        {
            tmpCoinPos = new Vector3(coinCreateLeftUpPos.position.x, tmpCoinPos.y,
                tmpCoinPos.z);
        }
        else if (tmpCoinPos.x > coinCreateRightDownPos.position.x)
        {
            tmpCoinPos = new Vector3(coinCreateRightDownPos.position.x, tmpCoinPos.y,
                tmpCoinPos.z);
        }

        // Value is the table entry for the enemy type plus 5 per stage, times 5 for a boss, or
        // halved and truncated on the crowd stages 6, 11, 16, 26, 31 and 36 for non-bosses.
        // Example: at stage 6 with a table entry of 10, 10 + 30 = 40, halved to 20; a boss at that
        // stage gets 200.
        int tmpSubCoin = stage * 5;
        int tmpPlusCoin = SettingVar.gainEnemyCoin[(int) tmpType] +
                          tmpSubCoin;
        if (isBoss)
        {
            tmpPlusCoin *= 5;
        }
        else if (stage == 6 || stage == 11 || stage == 16 || stage == 26 ||
                 stage == 31 ||
                 stage == 36)
        {
            tmpPlusCoin = (int) (tmpPlusCoin * .5f);
        }

        nowCreateCoin.GetComponent<O_Coin>().InitCoin
            (tmpPlusCoin, tmpCoinPos, true);
    }

    /// <summary>
    /// Set by CreateEnemy when stage is above 20; while true, CalculateHp doubles and
    /// CalculateAttack scales by 0.8 rather than 0.5.
    /// </summary>
    private  bool isHard;
    private void OnClearBossAndStart(int tmpStage)
    {
         
        StartCoroutine(ClearBossAndStart(tmpStage));

    }

    /// <summary>
    /// Sets stage before the wait, so the new CreateEnemy, which reads the field and not its
    /// argument for the weight row and hardness, uses the new stage.
    /// </summary>
    public IEnumerator ClearBossAndStart(int tmpStage)
    {
        stage = tmpStage;
        yield return new WaitForSeconds(SettingVar.clearBossAndStartGapTime);
        // Stored so the next CLEAR_BOSS can stop this loop as well.
        enemyCreateCor = StartCoroutine(CreateEnemy(tmpStage));
    }

    /// <summary>
    /// Stops the running enemy spawn loop; a CLEAR_BOSS_AND_START event later starts a new one
    /// after a gap.
    /// </summary>
    private void OnClearBoss()
    {
        bossHpBar.transform.position = firstBossHpBarPos;
        if (enemyCreateCor != null)
        {
            StopCoroutine(enemyCreateCor);
        }
    }

    /// <summary>
    /// Resets item bookkeeping, then starts the enemy and item coroutines. It does not change
    /// stage, so CreateEnemy spawns for the stage already held; tmpStage only feeds its respawn-gap
    /// check.
    /// </summary>
    private void OnStageStart(int tmpStage)
    {
        for (int i = 0; i < isActiveNowItem.Length; i++)
        {
            isActiveNowItem[i] = false;
        }

        System.GC.Collect();
        nowItemCount = 0;
        isPlaying = true;
        enemyCreateCor = StartCoroutine(CreateEnemy(tmpStage));
        createItemCor = StartCoroutine(CreateItem());
    }

    /// <summary>
    /// Frees the picked kind's slot so CreateItem can spawn that kind again. Item 0 (the shield)
    /// and ITEM_3_ALL start effects; other kinds only update the count and flag here.
    /// </summary>
    private void OnGetItem(ItemType param)
    {
        nowItemCount--;
        isActiveNowItem[(int) param] = false;
        if ((int) param == 0)
        {
            shieldObject.gameObject.SetActive(true);
            // DOKill drops any running shrink tween without completing it, so its OnComplete
            // cannot hide the shield just shown; restarting shieldCor then grants the full active
            // time again.
            shieldObject.DOKill();
            shieldObject.DOScale(SettingVar.shieldActiveScale, .5f).SetEase(Ease
                .OutBack);
            if (shieldCor != null)
                StopCoroutine(shieldCor);
            shieldCor = StartCoroutine(ShieldCor());
            return;
        }

        if (param == ItemType.ITEM_3_ALL)
        {
            allCor.Add(StartCoroutine(AllCor()));
            return;
        }
    }

    /// <summary>
    /// Posts SET_ALL_METEO allItemMeteoCount times, 1.5 s apart, each with a world point just above
    /// the screen at a random 10–90% across; listeners of that event act on it. With a count of 4
    /// the posts come at 0, 1.5, 3 and 4.5 s after pickup.
    /// </summary>
    public IEnumerator AllCor()
    {
        int i = 0;
        while (i < SettingVar.allItemMeteoCount)
        {
            Vector3 tmp = Camera.main.ViewportToWorldPoint
                (new Vector3(Random.Range(.1f, .9f), 1.1f, 5));
            M_EventManager.Instance.PostNotification
                (EnumList.EVENT_TYPE.SET_ALL_METEO, this, tmp);
            yield return new WaitForSeconds(1.5f);
            i++;
        }
    }

    /// <summary>
    /// Plays the pickup sound, keeps the shield up for itemShieldActiveTime, then shrinks it over
    /// 0.1 s and deactivates it when the tween ends.
    /// </summary>
    public IEnumerator ShieldCor()
    {
        M_SoundManager.Instance.item_shield.Play();
        yield return new WaitForSeconds(SettingVar.itemShieldActiveTime);
        shieldObject.DOScale(0f, .1f).SetEase(Ease.InBack).OnComplete(() =>
        {
            shieldObject.gameObject.SetActive(false);
            return;
        });
    }

    /// <summary>
    /// Polls once per frame while the field holds itemCreateCount items or more; once below that,
    /// waits itemCreateTime, finds a spaced-out spot and a free kind, and spawns it.
    /// </summary>
    public IEnumerator CreateItem()
    {
        while (isPlaying)
        {
            if (nowItemCount < SettingVar.itemCreateCount
                && isPlaying)
            {
                yield return new WaitForSeconds(SettingVar.itemCreateTime);

                Vector3 tmpCreatePos = Vector3.one;
                // Rejection sampling: random points in the corner-marker rectangle are retried
                // until none lies within itemCreateDist of a rock or item still on the field.
                // Items taken or cleared since leave the list first, so it cannot fill up.
                rockAndItemList.RemoveAll(tmp => !tmp.gameObject.activeSelf);
                while (true)
                {
                    tmpCreatePos = new Vector3(Random.Range(coinCreateLeftUpPos.position.x,
                            coinCreateRightDownPos.position.x),
                        Random.Range(coinCreateRightDownPos.position.y,
                            coinCreateLeftUpPos.position.y), 0);
                    bool isGood = true;
                    foreach (Transform tmpRockOrItem in rockAndItemList)
                    {
                        float tmpDist = Vector3.Distance(tmpRockOrItem.position,
                            tmpCreatePos);
                        if (tmpDist < SettingVar.itemCreateDist)
                        {
                            isGood = false;
                            break;
                        }
                    }

                    if (isGood)
                    {
                        break;
                    }
                }


                // Draws kinds 0–7 until one has a false flag, skipping 4 and 5; the loop ends only
                // once one of 0–3, 6 or 7 is free.
                int tmpItemIndex = 0;
                while (true)
                {
                    tmpItemIndex = Random.Range(0, 8);
                    if (!isActiveNowItem[tmpItemIndex] &&
                        tmpItemIndex != 4 && tmpItemIndex != 5)
                    {
                        break;
                    }
                }

                // Marked before spawning so later picks skip this kind while it is on the field.
                isActiveNowItem[tmpItemIndex] = true;

                itemPool[tmpItemIndex].TryGetNextObject(tmpCreatePos,
                    Quaternion.identity
                    ,
                    out nowCreateRockOrItem);
                // Added so later spawns keep their distance from it; it leaves the list once its
                // object goes inactive.
                rockAndItemList.Add(nowCreateRockOrItem.transform);
                nowItemCount++;
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Drops the enemy from enemyList and pays a coin at its current position, at boss rates when
    /// isBoss is set.
    /// </summary>
    private void OnKillEnemy(IEnemy param)
    {
        enemyCount--;
        enemyList.Remove(param);

        OnCreateCoin(param.trans.position, param.enemyType, param.isBoss);
    }


    /// <summary>
    /// Waits one frame, then advances stage. A CreateEnemy already running uses the new value for
    /// stats and its crowd-stage check, but keeps the weight row and hardness it read at its start.
    /// </summary>
    public IEnumerator StageClearBeforeCor()
    {
        yield return null;
        stage++;
    }

    /// <summary>
    /// Spawns one strong unit of the given type at a random x along the top edge. Regular kinds
    /// reuse their enemy pools with a boss-style HP bar, ten times the HP, double attack and isBoss
    /// true, while BOSS_00 to BOSS_03 wake a scene object that shares bossHpBar. Types with no case
    /// here, such as ENEMY_00 and ENEMY_03, spawn nothing.
    /// </summary>
    private void OnAppearBoss(EnemyType tmpEnemyType)
    {
        Vector3 tmpInitPos = new Vector3(
            Random.Range(enemyInitPosLeft, enemyInitPosRight),
            enemyInitPosTop,
            0);

        switch (tmpEnemyType)
        {
            case EnemyType.ENEMY_01_MIDDLE_LONG:
                bossEnemyHpBarPool.TryGetNextObject(baseInitPos, Quaternion.identity,
                    out nowHpBar);
                enemyPool1.TryGetNextObject(baseInitPos, Quaternion.identity,
                    out nowCreateEnemy);
                // Stops straight below the spawn after 40–80% of the distance to the castle; with
                // 10 units to the castle it drops 4 to 8.
                float tmpDistance2 = Vector3.Distance(tmpInitPos,
                    castleTrans.position);
                nowCreateEnemy.GetComponent<IEnemy>().SetInfo(
                    EnemyType.ENEMY_01_MIDDLE_LONG,
                    tmpInitPos,
                    tmpInitPos + Vector3.down *
                    Random.Range(tmpDistance2 * .4f,
                        tmpDistance2 * .8f)
                    , castleTrans.position
                   , 1f, 1f,
                    CalculateHp(2) * 10, CalculateAttack(1) * 2, nowHpBar, true);
                enemyList.Add(nowCreateEnemy.transform.GetComponent<IEnemy>());
                break;

            case EnemyType.ENEMY_02_MIDDLE_RARE:
                bossEnemyHpBarPool.TryGetNextObject(baseInitPos, Quaternion.identity,
                    out nowHpBar);
                enemyPool2.TryGetNextObject(baseInitPos, Quaternion.identity,
                    out nowCreateEnemy);
                float tmpDistance3 = Vector3.Distance(tmpInitPos,
                    castleTrans.position);
                nowCreateEnemy.GetComponent<IEnemy>().SetInfo(
                    EnemyType.ENEMY_02_MIDDLE_RARE,
                    tmpInitPos,
                    tmpInitPos + Vector3.down * Random.Range(tmpDistance3 * .4f,
                        tmpDistance3 * .8f), castleTrans.position,
                    4f, 1.25f,
                    CalculateHp(3) * 10, CalculateAttack(3) * 2, nowHpBar, true);
                enemyList.Add(nowCreateEnemy.transform.GetComponent<IEnemy>());
                break;
 

            case EnemyType.ENEMY_04_TOP_LONG:
                bossEnemyHpBarPool.TryGetNextObject(baseInitPos, Quaternion.identity,
                    out nowHpBar);
                enemyPool4.TryGetNextObject(baseInitPos, Quaternion.identity,
                    out nowCreateEnemy);
                float tmpDistance4 = Vector3.Distance(tmpInitPos,
                    castleTrans.position);
                nowCreateEnemy.GetComponent<IEnemy>().SetInfo(
                    EnemyType.ENEMY_04_TOP_LONG,
                    tmpInitPos,
                    tmpInitPos + Vector3.down * Random.Range(tmpDistance4 * .4f,
                        tmpDistance4 * .8f), castleTrans.position, 1f, 2.5f,
                    CalculateHp(1) * 10, CalculateAttack(1) * 2, nowHpBar, true);
                enemyList.Add(nowCreateEnemy.transform.GetComponent<IEnemy>());
                break;
            
            
            case EnemyType.ENEMY_05_TOP_RARE:
                bossEnemyHpBarPool.TryGetNextObject(baseInitPos, Quaternion.identity,
                    out nowHpBar);
                enemyPool5.TryGetNextObject(baseInitPos, Quaternion.identity,
                    out nowCreateEnemy);
                // Picked by coin flip: x of -1 or 1, y between -1.2 and -0.8, given to SetInfo as
                // the destination with floorTrans as target.
                Vector3 tmpDestination2;
                if (Random.Range(0, 2) == 0)
                {
                    tmpDestination2 = new Vector3(-1, Random.Range(-.8f, -1.2f), 0);
                }
                else
                {
                    tmpDestination2 = new Vector3(1, Random.Range(-.8f, -1.2f), 0);
                }

                nowCreateEnemy.GetComponent<IEnemy>().SetInfo(
                    EnemyType.ENEMY_05_TOP_RARE,
                    tmpInitPos,
                    tmpDestination2, floorTrans.position, 1f, 0.75f,
                    CalculateHp(3) * 10, CalculateAttack(2) * 2, nowHpBar, true);
                enemyList.Add(nowCreateEnemy.transform.GetComponent<IEnemy>());
                break;
            case EnemyType.ENEMY_06_BOTTOM_SHORT:
                bossEnemyHpBarPool.TryGetNextObject(baseInitPos, Quaternion.identity,
                    out nowHpBar);
                enemyPool6.TryGetNextObject(baseInitPos, Quaternion.identity,
                    out nowCreateEnemy);
                // Coin flip sets y to 1 or -1; x is between 0.8 and 1.2.
                Vector3 tmpDestination3;
                if (Random.Range(0, 2) == 0)
                {
                    tmpDestination3 = new Vector3(Random.Range(.8f, 1.2f), 1, 0);
                }
                else
                {
                    tmpDestination3 = new Vector3(Random.Range(.8f, 1.2f), -1, 0);
                }

                nowCreateEnemy.transform.GetComponent<IEnemy>().SetInfo(
                    EnemyType.ENEMY_06_BOTTOM_SHORT,
                    tmpInitPos,
                    tmpDestination3, floorTrans.position,
                    13f, 0.9f,
                    CalculateHp(2) * 10, CalculateAttack(1) * 2, nowHpBar, true);
                enemyList.Add(nowCreateEnemy.transform.GetComponent<IEnemy>());
                break;

            // The boss is a scene object, not pooled: its root is switched on and the IEnemy on
            // its first child gets the spawn point as both start and destination, twenty times
            // grade-3 HP, four times grade-2 attack, and the single bossHpBar.
            case EnemyType.BOSS_00:
            {
                bossHpBar.SetActive(true);
                bossObject[0].SetActive(true);
                bossObject[0].transform.GetChild(0).GetComponent<IEnemy>().SetInfo(
                    EnemyType.BOSS_00,
                    tmpInitPos,
                    tmpInitPos, floorTrans.position,
                    13f, 1f,
                    CalculateHp(3) * 20, CalculateAttack(2) * 4, bossHpBar, true);
                enemyList.Add(bossObject[0].transform.GetChild(0).GetComponent<IEnemy>());
                break;
            } 
            
            case EnemyType.BOSS_01:
            {
                bossHpBar.SetActive(true);
                bossObject[1].SetActive(true);
                bossObject[1].transform.GetChild(0).GetComponent<IEnemy>().SetInfo(
                    EnemyType.BOSS_01,
                    tmpInitPos,
                    tmpInitPos, floorTrans.position,
                    13f, 1f,
                    CalculateHp(3) * 20, CalculateAttack(2) * 4, bossHpBar, true);
                enemyList.Add(bossObject[1].transform.GetChild(0).GetComponent<IEnemy>());
                break;
            }
            
            case EnemyType.BOSS_02:
            {
                bossHpBar.SetActive(true);
                bossObject[2].SetActive(true);
                bossObject[2].transform.GetChild(0).GetComponent<IEnemy>().SetInfo(
                    EnemyType.BOSS_02,
                    tmpInitPos,
                    tmpInitPos, floorTrans.position,
                    13f, 1f,
                    CalculateHp(3) * 20, CalculateAttack(2) * 4, bossHpBar, true);
                enemyList.Add(bossObject[2].transform.GetChild(0).GetComponent<IEnemy>());
                break;
            }
            
            case EnemyType.BOSS_03:
            {
                bossHpBar.SetActive(true);
                bossObject[3].SetActive(true);
                bossObject[3].transform.GetChild(0).GetComponent<IEnemy>().SetInfo(
                    EnemyType.BOSS_03,
                    tmpInitPos,
                    tmpInitPos, floorTrans.position,
                    13f, 1f,
                    CalculateHp(3) * 20, CalculateAttack(2) * 4, bossHpBar, true);
                enemyList.Add(bossObject[3].transform.GetChild(0).GetComponent<IEnemy>());
                break;
            }
        }
    }

    private void OnCreateHorse(int param)
    {
        CreateHorse(param);
    }

    /// <summary>
    /// Spawns a horse for the hero index at a random x just below the bottom edge, with an HP bar
    /// from heroHpBarPool. The bounds come from InitViewPos; until the first CreateEnemy has passed
    /// its start delay they are still 0, so the horse spawns at the origin.
    /// </summary>
    public void CreateHorse(int tmpHeroIndex)
    {
        Vector3 tmpInitPos = new Vector3(
            Random.Range(enemyInitPosLeft, enemyInitPosRight),
            enemyInitPosBottom.y,
            0);
        // nowCreateEnemy is reused to hold the horse; it is read on the next lines before anything
        // else fills it.
        horsePool.TryGetNextObject(tmpInitPos, Quaternion.identity, out nowCreateEnemy);
        heroHpBarPool.TryGetNextObject(tmpInitPos, Quaternion.identity,
            out nowHpBar);
        nowCreateEnemy.GetComponent<O_Horse>().Init((HumanType) tmpHeroIndex, attackStartPivot.position.y,nowHpBar);
    }

    /// <summary>
    /// Endless spawn loop for one stage, ended only by StopCoroutine in OnClearBoss. It reads the
    /// field stage, not tmpStage, for hardness, the weight row, crowd stages and stats; tmpStage is
    /// compared with bestWave only to shorten the respawn gap.
    /// </summary>
    public IEnumerator CreateEnemy(int tmpStage)
    {
        if (stage > 20)
        {
            isHard = true;
        }
        else
        {
            isHard = false;
        }

        yield return new WaitForSeconds(SettingVar.gameStartShowTime);
        // The camera bounds are cached once, on the first run, after the start delay.
        if (!isInitViewPos)
        {
            InitViewPos();
            isInitViewPos = true;
        }

        // One weight row per stage; each entry is the chance in percent of the EnemyType with that
        // index.
        int[] tmpLeveling = SettingVar.waveLeveling[stage];

        bool isMany = false;
        while (true)
        {
            // Weighted pick: roll 1–100 and subtract each weight until the roll fits. With weights
            // {50, 30, 20} and a roll of 65: 65 is above 50 and leaves 15, and 15 is within 30, so
            // index 1. A roll past the row's total leaves index 0.
            int tmpRandom = Random.Range(1, 101);
            int tmpIndex = 0;
            for (int i = 0; i < tmpLeveling.Length; i++)
            {
                if (tmpRandom <= tmpLeveling[i])
                {
                    tmpIndex = i;
                    break;
                }
                else
                {
                    tmpRandom -= tmpLeveling[i];
                    continue;
                }
            }

            // Starts at 2 s. When bestWave is at least 2 past tmpStage, each wave beyond those 2
            // takes 0.5 s off, down to 0.5 s: bestWave 7 and tmpStage 3 give a gap of 4, so 2 − 1
            // = 1 s.
            float respawnTime = 2f;

            int tmpGap = M_DataManager.Instance.dbUser.bestWave - tmpStage;
            if (tmpGap >= 2)
            {
                respawnTime -= (tmpGap - 2) * 0.5f;
                if (respawnTime < .5f)
                    respawnTime = 0.5f;
            }

            // Crowd stages spawn every 0.5 s, and types 0 and 3 come with half HP and single
            // attack; once set, isMany stays true for the rest of this coroutine.
            if (stage == 6 || stage == 11 || stage == 16 || stage == 26 ||
                stage == 31 ||
                stage == 36)
            {
                isMany = true;
                respawnTime = .5f;
            }

            // Every index the weight row can yield must have a case below, since each case holds
            // the loop's only wait.
            EnemyType tmpEnemyType = (EnemyType) tmpIndex;
            Vector3 tmpInitPos = new Vector3(
                Random.Range(enemyInitPosLeft, enemyInitPosRight),
                enemyInitPosTop,
                0);

            switch (tmpEnemyType)
            {
                // Walks straight down from the spawn to the castle's height at the same x.
                case EnemyType.ENEMY_00_MIDDLE_SHORT:
                    enemyHpBarPool.TryGetNextObject(baseInitPos, Quaternion.identity,
                        out nowHpBar);

                    enemyPool0.TryGetNextObject(baseInitPos, Quaternion.identity,
                        out nowCreateEnemy);
                    if (isMany)
                    {
                        nowCreateEnemy.GetComponent<IEnemy>().SetInfo(
                            EnemyType.ENEMY_00_MIDDLE_SHORT,
                            tmpInitPos,
                            new Vector3(tmpInitPos.x, castleTrans.position.y, 0),
                            castleTrans.position
                            , 1.5f, 1f,
                            (int) (CalculateHp(1) * .5f), CalculateAttack(1), nowHpBar,
                            false);
                    }
                    else
                    {
                        nowCreateEnemy.GetComponent<IEnemy>().SetInfo(
                            EnemyType.ENEMY_00_MIDDLE_SHORT,
                            tmpInitPos,
                            new Vector3(tmpInitPos.x, castleTrans.position.y, 0),
                            castleTrans.position
                            , 1.5f, 1f,
                            CalculateHp(1), CalculateAttack(1) * 2, nowHpBar, false);
                    }

                    enemyList.Add(nowCreateEnemy.transform.GetComponent<IEnemy>());
                    yield return new WaitForSeconds(respawnTime);
                    break;

                case EnemyType.ENEMY_01_MIDDLE_LONG:
                    enemyHpBarPool.TryGetNextObject(baseInitPos, Quaternion.identity,
                        out nowHpBar);

                    enemyPool1.TryGetNextObject(baseInitPos, Quaternion.identity,
                        out nowCreateEnemy);
                    float tmpDistance = Vector3.Distance(tmpInitPos,
                        castleTrans.position);
                    nowCreateEnemy.GetComponent<IEnemy>().SetInfo(
                        EnemyType.ENEMY_01_MIDDLE_LONG,
                        tmpInitPos,
                        tmpInitPos + Vector3.down * Random.Range(tmpDistance * .4f,
                            tmpDistance * .8f)
                        , castleTrans.position
                        , 1f, 0.5f, CalculateHp(2), CalculateAttack(1), nowHpBar, false);
                    enemyList.Add(nowCreateEnemy.transform.GetComponent<IEnemy>());
                    yield return new WaitForSeconds(respawnTime);
                    break;

                case EnemyType.ENEMY_02_MIDDLE_RARE:
                    enemyHpBarPool.TryGetNextObject(baseInitPos, Quaternion.identity,
                        out nowHpBar);

                    enemyPool2.TryGetNextObject(baseInitPos, Quaternion.identity,
                        out nowCreateEnemy);
                    float tmpDistance2 = Vector3.Distance(tmpInitPos,
                        castleTrans.position);
                    nowCreateEnemy.GetComponent<IEnemy>().SetInfo(
                        EnemyType.ENEMY_02_MIDDLE_RARE,
                        tmpInitPos,
                        tmpInitPos + Vector3.down * Random.Range(tmpDistance2 * .4f,
                            tmpDistance2 * .8f), castleTrans.position,
                        4, 1.25f,
                        CalculateHp(3), CalculateAttack(3), nowHpBar, false);
                    enemyList.Add(nowCreateEnemy.transform.GetComponent<IEnemy>());
                    yield return new WaitForSeconds(respawnTime);
                    break;

                case EnemyType.ENEMY_03_TOP_SHORT:
                    enemyHpBarPool.TryGetNextObject(baseInitPos, Quaternion.identity,
                        out nowHpBar);

                    // Unlike the others, this one is placed at tmpInitPos by the pool and its
                    // IEnemy lives on the first child; destination and target are both the castle.
                    enemyPool3.TryGetNextObject(tmpInitPos, Quaternion.identity,
                        out nowCreateEnemy);
                    if (isMany)
                    {
                        nowCreateEnemy.transform.GetChild(0).GetComponent<IEnemy>()
                            .SetInfo
                            (
                                EnemyType.ENEMY_03_TOP_SHORT,
                                tmpInitPos, castleTrans.position, castleTrans.position,
                                2, 1f
                                , (int) (CalculateHp(1) * .5f), CalculateAttack(1),
                                nowHpBar, false);
                    }
                    else
                    {
                        nowCreateEnemy.transform.GetChild(0).GetComponent<IEnemy>()
                            .SetInfo
                            (
                                EnemyType.ENEMY_03_TOP_SHORT,
                                tmpInitPos, castleTrans.position, castleTrans.position,
                                2, 1f
                                , CalculateHp(1), CalculateAttack(1) * 2, nowHpBar,
                                false);
                    }

                    enemyList.Add(nowCreateEnemy.transform.GetChild(0).GetComponent<IEnemy>());
                    yield return new WaitForSeconds(respawnTime);
                    break;

                case EnemyType.ENEMY_04_TOP_LONG:
                    enemyHpBarPool.TryGetNextObject(baseInitPos, Quaternion.identity,
                        out nowHpBar);

                    enemyPool4.TryGetNextObject(baseInitPos, Quaternion.identity,
                        out nowCreateEnemy);
                    float tmpDistance3 = Vector3.Distance(tmpInitPos,
                        castleTrans.position);
                    nowCreateEnemy.GetComponent<IEnemy>().SetInfo(
                        EnemyType.ENEMY_04_TOP_LONG,
                        tmpInitPos,
                        tmpInitPos + Vector3.down * Random.Range(tmpDistance3 * .4f,
                            tmpDistance3 * .8f), castleTrans.position, 1, 1.5f,
                        CalculateHp(1), CalculateAttack(1), nowHpBar, false);
                    enemyList.Add(nowCreateEnemy.transform.GetComponent<IEnemy>());
                    yield return new WaitForSeconds(respawnTime);
                    break;

                case EnemyType.ENEMY_05_TOP_RARE:
                    enemyHpBarPool.TryGetNextObject(baseInitPos, Quaternion.identity,
                        out nowHpBar);

                    enemyPool5.TryGetNextObject(baseInitPos, Quaternion.identity,
                        out nowCreateEnemy);
                    Vector3 tmpDestination;
                    if (Random.Range(0, 2) == 0)
                    {
                        tmpDestination = new Vector3(-1, Random.Range(-.8f, -1.2f), 0);
                    }
                    else
                    {
                        tmpDestination = new Vector3(1, Random.Range(-.8f, -1.2f), 0);
                    }

                    nowCreateEnemy.GetComponent<IEnemy>().SetInfo(
                        EnemyType.ENEMY_05_TOP_RARE,
                        tmpInitPos,
                        tmpDestination, floorTrans.position, 1f, 0.75f,
                        CalculateHp(3), CalculateAttack(2), nowHpBar, false);
                    enemyList.Add(nowCreateEnemy.transform.GetComponent<IEnemy>());
                    yield return new WaitForSeconds(respawnTime);
                    break;
                case EnemyType.ENEMY_06_BOTTOM_SHORT:
                    enemyHpBarPool.TryGetNextObject(baseInitPos, Quaternion.identity,
                        out nowHpBar);

                    enemyPool6.TryGetNextObject(baseInitPos, Quaternion.identity,
                        out nowCreateEnemy);
                    Vector3 tmpDestination2;
                    if (Random.Range(0, 2) == 0)
                    {
                        tmpDestination2 = new Vector3(Random.Range(.8f, 1.2f), 1, 0);
                    }
                    else
                    {
                        tmpDestination2 = new Vector3(Random.Range(.8f, 1.2f), -1, 0);
                    }

                    nowCreateEnemy.transform.GetComponent<IEnemy>().SetInfo(
                        EnemyType.ENEMY_06_BOTTOM_SHORT,
                        tmpInitPos,
                        tmpDestination2, floorTrans.position,
                        13f,
                        0.5f,
                        CalculateHp(2), CalculateAttack(1), nowHpBar, false);
                    enemyList.Add(nowCreateEnemy.transform.GetComponent<IEnemy>());
                    yield return new WaitForSeconds(respawnTime);
                    break;
            }
        }
    }

    /// <summary>
    /// Base 10 plus a step of 5, 6 or 7 per stage past the first for grades 1–3, scaled by 0.5
    /// normally or 0.8 on hard and truncated. Stage 5, grade 1, normal: 10 + 4 × 5 = 30, giving 15;
    /// stage 21, grade 1, hard: 10 + 20 × 5 = 110, giving 88. Any other grade returns 0.
    /// </summary>
    private int CalculateAttack(int tmpGrade)
    {
        int tmpResult = 0;
        switch (tmpGrade)
        {
            case 1:
                if (!isHard)
                {
                    return (int) ((10 + (stage-1) * 5) * .5f);
                }
                else
                {
                    return (int) ((10 + (stage-1) * 5) * .8f);
                }
            case 2:
                if (!isHard)
                {
                    return (int)  ((10 + (stage-1) * 6) * .5f);
                }
                else
                {
                    return (int)  ((10 + (stage-1) * 6) * .8f);
                }
            case 3:
                if (!isHard)
                {
                    return (int) ((10 + (stage-1) * 7) * .5f);
                }
                else
                {
                    return (int) ((10 + (stage-1) * 7) * .8f);
                }
        }

        return tmpResult;
    }

    /// <summary>
    /// Grows as stage × (stage + 1) times 5, 6 or 7 for grades 1–3, plus 10, and hard doubles it.
    /// Stage 3, grade 2: 10 + 3 × 4 × 6 = 82. Stage 21, grade 1, hard: (10 + 21 × 22 × 5) × 2 =
    /// 4640. Any other grade returns 0.
    /// </summary>
    private int CalculateHp(int tmpGrade)
    {
        int tmpResult = 0;
        switch (tmpGrade)
        {
            case 1:
                if (!isHard)
                {
                    return 10 + stage * (stage + 1) * 5;
                }
                else
                {
                    return (10 + stage * (stage+1) * 5) * 2;
                }
            case 2:
                if (!isHard)
                {
                    return 10 + stage * (stage + 1) * 6;
                }
                else
                {
                    return (10 + stage * (stage+1) * 6) * 2;
                }
            case 3:
                if (!isHard)
                {
                    return 10 + stage * (stage + 1) * 7;
                }
                else
                {
                    return (10 + stage * (stage+1) * 7) * 2;
                }
        }

        return tmpResult;
    }
}
