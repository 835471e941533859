/*
 * Drives a segmented dragon made of a head, a chain of pooled body parts and a shared tail, along
 * with its riders, items and stage transitions. Events from M_EventManager arrive through OnEvent
 * and change heading, boost, riders, dragon type and stage state. Each frame, Update moves the
 * head along its up vector and has every later part chase the pivot of the part before it. Start
 * must run OnChangeDragon to build bodyParts, bodySkyMovePivot, prePosList and socketTypeList
 * before anything reads them. The screen bounds used for edge turns and the laser length are only
 * filled on the first StageStart. Coroutine handles are kept in fields so a later boost, laser,
 * mine hit or stage clear can stop the one already running.
 */
using ZennoVia;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class O_DragonTmp: MonoBehaviour
{
    public Transform noHasNoAdsDragonPivot;
    /// <summary>
    /// Ceiling used instead of the screen top when the user record's no-ads flag is off. It is set
    /// once in InitViewPos from a point read as screen coordinates.
    /// </summary>
    private float noHasNoAdsDragonPivotY;

    private bool isNoAds = false;

    #region 

    public Transform floor;
    private float floorY;

    private float speed = 1;

    /// <summary>
    /// 무빙 파츠
    /// </summary>
    public List<Transform> bodyParts = new List<Transform>();
    public List<Transform> bodySkyMovePivot = new List<Transform>();
    /// <summary>
    /// Holds one entry per body part: each part's pivot position recorded during the current Move
    /// pass, with index 0 being the head's pivot.
    /// </summary>
    private List<Vector3> prePosList = new List<Vector3>();
    public float minDistance = 0.25f;

    /// <summary>
    /// renderer
    /// </summary>
    public Sprite[] partsSprite0;
    public Sprite[] partsSprite1;
    public Sprite[] partsSprite2;
    public Sprite[] partsSprite3;
    public Sprite[] partsSprite4;
    public Sprite[] partsSprite5;
    public Sprite[] partsSprite6;

    /// <summary>
    /// 드래곤 시작 변수
    /// </summary>
    private DragonType dragonType;
    private Transform headTrans;
    private Transform headGroundPivot;

    private bool isMovePossible = true;
    private bool isFollowPossible = true;

    public float speedSky;
    public float speedUnderground;
    /// <summary>
    /// Start sets this to 35% of firstSpeed; for example, firstSpeed 4 gives 1.4 while a mine slow
    /// lasts.
    /// </summary>
    private float hitMineSpeed;
    public float boostSpeed;

    public float firstSpeed;
    /// <summary>
    /// firstDragonPos is where the head rests between stages and is restored in StageClear.
    /// gameStartDragonPos is where StageStart flies the head to.
    /// </summary>
    private Vector3 firstDragonPos;
    private Vector3 gameStartDragonPos;
    public Transform gameStartDragonTrans;

    public GameObject boostEffectImage;

    public int beginSize;
    private int bodyPartCount;
    private int[] heroLevel = new int[SettingVar.humanCount + 1];
    /// <summary>
    /// Stores, per body index, the human type riding that slot, with 0 meaning empty. Index 0 is
    /// the head and is never filled by AddBodyPart. The length is beginSize + 1, so parts 1 through
    /// beginSize each have a slot.
    /// </summary>
    private int[] socketTypeList;

    private GameObject nowTrailObject;
    private GameObject nowHoleObject;
    private Transform nowTrailTrans;
    #endregion

    public EZObjectPools.EZObjectPool dragonPartPool;
    private GameObject dragonPart;

    public float preTailPivotLocalY;
    public float firstPivotLocalY;

    public Transform dragonTail;

    private float dirSpeed;
    public float dirSpeedSky;
    public float dirSpeedUnderground;

    private Coroutine clickBoost;

    private float removeTrailTime = 3f;
    private bool isPlaying;

    private bool isInitViewPos;
    /// <summary>
    /// World-space screen edges, filled once by InitViewPos and used by AdjustRotate to snap the
    /// head back onto the screen.
    /// </summary>
    private float screenTopWorld;
    private float screenBottomWorld;
    private float screenRightWorld;
    private float screenLeftWorld;

    public float undergroundBodyGap;

    private Collider2D headCollider;
    private LineRenderer laserLine;
    private BoxCollider2D laserCollider;
    public GameObject laserObject;
    public Transform laserSphere;

    private Transform curBodyPart;
    private Transform prevBodyPart;
    private float dis = 0;

    private bool isRightScreenOver;
    private bool isLeftScreenOver;
    private bool isUpScreenOver;
    private bool isDownScreenOver;

    /// <summary>
    /// Length of the screen diagonal in world units. It stays 0 until the first StageStart calls
    /// InitViewPos.
    /// </summary>
    private float laserLength;
    /// <summary>
    /// Runs only while playing. The edge check runs after the entry delay, and the head advances
    /// speed units per second along its up vector when movement is allowed. The active trail object
    /// is kept on the head, and then the body follows.
    /// </summary>
    private void Update()
    {
        if(isPlaying)
        {
            if(isInScreen)
                AdjustRotate(headTrans);
            if(isMovePossible)
                headTrans.position = headTrans.position + speed * headTrans.up * Time.deltaTime;

            if (nowTrailObject != null)
            {
                nowTrailTrans.position = headTrans.position;
            }

            if(isFollowPossible)
                Move(); 
        }
    }

    private int dragonState = 0;// 0 == sky , 1 = grounding , 2 = under

    private bool isInScreen;

    #region Remove trail
    /// <summary>
    /// Waits up to removeTrailTime seconds of game time, then clears and hides the trail. If play
    /// stops earlier the loop ends at once, so a stage clear removes every pending trail together.
    /// </summary>
    public IEnumerator RemoveTrail(GameObject param)
    {
        float removeTrailTimer = 0;
        while(isPlaying && removeTrailTimer < removeTrailTime)
        {
            removeTrailTimer += Time.deltaTime;
            yield return null;
        }
        param.GetComponent<TrailRenderer>().Clear();
        param.SetActive(false);
    }

    /// <summary>
    /// Uses the same wait as RemoveTrail, but the hole shrinks to zero over 0.3 seconds and is
    /// hidden only when that tween completes.
    /// </summary>
    public IEnumerator RemoveHole(GameObject param)
    {
        float removeHoleTimer = 0;
        while(isPlaying && removeHoleTimer < removeTrailTime)
        {
            removeHoleTimer += Time.deltaTime;
            yield return null;
        }
        param.transform.DOScale(0, 0.3f).OnComplete(() => { param.SetActive(false); });
    }
    #endregion
    /// <summary>
    /// Walks from the part behind the head to the tail, so each part chases a pivot already
    /// recorded earlier in the same pass. Walking in the other order would make parts chase
    /// positions left from the previous frame.
    /// </summary>
    private void Move()
    {
        prePosList[0] = bodySkyMovePivot[0].position;

        for (int i = 1; i < bodyParts.Count; i++)
        {
            prePosList[0] = bodySkyMovePivot[0].position;
            MovePosition(i);
            RePosition(i);
        }
    }
    public Transform leftWing;
    public Transform rightWing;

    public float wingLocalX;
    public float wingLocalY;
    public Sprite[] wingSprite;
    public GameObject speedBuffImage;

    /// <summary>
    /// Scales the follow step in MovePosition. When below 0.5 it climbs back at half the frame time
    /// per frame; at 0.5 it stays put.
    /// </summary>
    private float UnderStartTimer = 0.5f;

    /// <summary>
    /// Records this part's pivot before moving, then lerps the part toward the previous part's
    /// recorded pivot. With UnderStartTimer 0.5, followSpeed 10 and a 0.016 second frame, the
    /// factor is 0.08, so the part closes 8% of the gap each frame. A higher followSpeed during a
    /// boost tightens the chain.
    /// </summary>
    public void MovePosition(int tmpIndex)
    {
        if(UnderStartTimer < 0.5f)
        {
            UnderStartTimer += Time.deltaTime * 0.5f;
        }
        prePosList[tmpIndex] = bodySkyMovePivot[tmpIndex].position;

        bodyParts[tmpIndex].position = Vector3.Lerp(bodyParts[tmpIndex].position, prePosList[tmpIndex - 1], UnderStartTimer * followSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Turns the part so its up vector points from its own recorded pivot toward the previous
    /// part's pivot. It eases at 20 times the frame time, about a third of the way per frame at 60
    /// frames per second.
    /// </summary>
    public void RePosition(int tmpIndex)
    {
        Vector3 direction = bodySkyMovePivot[tmpIndex - 1].position - prePosList[tmpIndex];

        bodyParts[tmpIndex].up = Vector3.Lerp(bodyParts[tmpIndex].up, direction, Time.deltaTime * 20f);

        float tmpDis = direction.magnitude;
        float tmpMinDis = undergroundBodyGap + undergroundBodyGap;
    }
    /// <summary>
    /// Keeps the head on screen: each edge crossed this frame snaps the head's position back onto
    /// that edge, then one new heading is chosen. Edges are checked right, left, top and bottom in
    /// that order, so a corner crossing turns off only one edge per frame. Each flag is cleared
    /// again after use, so the same edge can fire on the next frame.
    /// </summary>
    public void AdjustRotate(Transform obj)
    {
        Vector3 tmpViewPort = Camera.main.WorldToViewportPoint(obj.position);

        // Viewport x below 0 is left of the camera and above 1 is right of it; y works the same
        // way for bottom and top.
        if (tmpViewPort.x < 0 && !isLeftScreenOver)
        {
            isLeftScreenOver = true;
            headTrans.position = new Vector3(screenLeftWorld, headTrans.position.y, headTrans.position.z);
        }
        else
        {
            isLeftScreenOver = false;
        }

        if (tmpViewPort.x > 1 && !isRightScreenOver)
        {
            isRightScreenOver = true;
            headTrans.position = new Vector3(screenRightWorld, headTrans.position.y, headTrans.position.z);
        }
        else
        {
            isRightScreenOver = false;
        }

        if (tmpViewPort.y < 0 && !isDownScreenOver)
        {
            isDownScreenOver = true;
            headTrans.position = new Vector3(headTrans.position.x, screenBottomWorld, headTrans.position.z);
        }
        else
        {
            isDownScreenOver = false;
        }

        // With no-ads bought, the ceiling is the real screen top. Otherwise the head is stopped at
        // noHasNoAdsDragonPivotY, compared in world space rather than viewport space.
        if (isNoAds)
        {
            if (tmpViewPort.y > 1 && !isUpScreenOver)
            {
                isUpScreenOver = true;
                headTrans.position = new Vector3(headTrans.position.x, screenTopWorld, headTrans.position.z);
            }
            else
            {
                isUpScreenOver = false;
            }
        }
        else
        {
            if (headTrans.position.y > noHasNoAdsDragonPivotY && !isUpScreenOver)
            {
                isUpScreenOver = true;

                headTrans.position = new Vector3(headTrans.position.x, noHasNoAdsDragonPivotY, headTrans.position.z);
            }
            else
            {
                isUpScreenOver = false;
            }
        }

        // If the opposite of the heading is within 90 degrees of world up, the head was moving
        // downward. It then keeps going down, nudged 0.1 away from the right edge; otherwise it
        // leaves going up. The left edge mirrors this with a positive x nudge.
        if (isRightScreenOver)
        {
            float tmpUpAngle = Vector3.Angle(-(headTrans.up), new Vector3(0, 1, 0));
            if (tmpUpAngle < 90)
            {
                headTrans.up = new Vector3(-0.1f, -1, 0);
            }
            else
            {
                headTrans.up = new Vector3(-0.1f, 1, 0);
            }
            isRightScreenOver = false;
        }
        else if (isLeftScreenOver)
        {
            float tmpUpAngle = Vector3.Angle(-(headTrans.up), new Vector3(0, 1, 0));
            if (tmpUpAngle < 90)
            {
                headTrans.up = new Vector3(0.1f, -1, 0);
            }
            else
            {
                headTrans.up = new Vector3(0.1f, 1, 0);
            }
            isLeftScreenOver = false;
        }
        else if (isUpScreenOver)
        {
            // At the top and bottom the test is against world right: a heading pointing left keeps
            // going left, otherwise right. It gets a 0.1 vertical nudge, down from the top or up
            // from the bottom.
            float tmpUpAngle = Vector3.Angle(-(headTrans.up), new Vector3(1, 0, 0));
            if (tmpUpAngle < 90)
            {
                headTrans.up = new Vector3(-1f, -0.1f, 0);
            }
            else
            {
                headTrans.up = new Vector3(1f, -0.1f, 0);
            }
            isUpScreenOver = false;
        }
        else if (isDownScreenOver)
        {
            float tmpUpAngle = Vector3.Angle(-(headTrans.up), new Vector3(1, 0, 0));
            if (tmpUpAngle < 90)
            {
                headTrans.up = new Vector3(-1f, 0.1f, 0);
            }
            else
            {
                headTrans.up = new Vector3(1f, 0.1f, 0);
            }
            isDownScreenOver = false;
        }
    }

    /// <summary>
    /// Routes each subscribed event to its handler, unboxing param to the type that handler needs.
    /// A payload of another type throws at the cast.
    /// </summary>
    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EnumList.EVENT_TYPE.DRAGON_MOVE:
                OnDragonMove((Vector2)param);
                break;
            case EnumList.EVENT_TYPE.CLICK_BOOST:
                OnClickBoost((bool)param);
                break;
            case EnumList.EVENT_TYPE.CHANGE_HUMAN:
                OnChangeHuman((ChangeHumanStruct)param);
                break;
            case EnumList.EVENT_TYPE.CHANGE_DRAGON:
                OnChangeDragon((int)param);
                break;
            case EnumList.EVENT_TYPE.STAGE_START:
                OnStageStart();
                break;
            case EnumList.EVENT_TYPE.STAGE_CLEAR:
                OnStageClear();
                break;
            case EnumList.EVENT_TYPE.GET_ITEM:
                OnGetItem((ItemType)param);
                break;
            case EnumList.EVENT_TYPE.STAGE_CLEAR_SEND_UI:
                OnStageClearUi();
                break;
            case EnumList.EVENT_TYPE.DIE_HERO:
                OnDieHero((int)param);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Registers every event type handled by OnEvent, so a new case added to OnEvent also needs a
    /// listener here to be reached.
    /// </summary>
    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.DRAGON_MOVE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CLICK_BOOST, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CHANGE_HUMAN, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CHANGE_DRAGON, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.STAGE_START, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.STAGE_CLEAR, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.GET_ITEM, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.STAGE_CLEAR_SEND_UI, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.DIE_HERO, OnEvent);
    }
    /// <summary>
    /// OnChangeDragon runs first with the default dragon type, so bodyParts holds the head, pooled
    /// parts and tail. Only then is headTrans taken from index 0 and its first child used as the
    /// ground pivot.
    /// </summary>
    void Start()
    {
        followSpeed = firstFollowSpeed;
        heroLevel = M_DataManager.Instance.dbUser.heroLevel;

        floorY = floor.transform.position.y;

        OnChangeDragon((int)dragonType);

        InitEventListener();
        headTrans = bodyParts[0];
        headGroundPivot = headTrans.GetChild(0);

        speed = firstSpeed;
        hitMineSpeed = firstSpeed * 0.35f;

        firstDragonPos = headTrans.position;
        gameStartDragonPos = gameStartDragonTrans.position;
        boostEffectImage.SetActive(false);

        laserCollider = laserObject.GetComponent<BoxCollider2D>();
        laserCollider.enabled = false;
        laserLine = laserObject.GetComponent<LineRenderer>();
        laserLine.sortingOrder = 26;
        laserSphere.gameObject.SetActive(false);

        headCollider = headTrans.GetComponent<Collider2D>();
        isNoAds = M_DataManager.Instance.dbUser.isBuyNoAds;
    }

    public float firstFollowSpeed;
    public float boostFollowSpeed;

    /// <summary>
    /// Lerp rate for the body chain: firstFollowSpeed normally, boostFollowSpeed while a boost
    /// press is held.
    /// </summary>
    private float followSpeed;

    Coroutine useLaserCor;
    Coroutine useFireCor;

    Coroutine powerCor;
    Coroutine speedCor;

    public List<SpriteRenderer> powerBuffImage = new List<SpriteRenderer>();

    /// <summary>
    /// A fire pickup starts another volley without stopping one already running, so two volleys can
    /// overlap. A laser pickup restarts the laser sequence from its charge stage.
    /// </summary>
    private void OnGetItem(ItemType param)
    {
        if(param == ItemType.ITEM_2_FIRE)
        {
            useFireCor = StartCoroutine(UseFireItem());
        }
        else if(param == ItemType.ITEM_1_LASER)
        {
            if(useLaserCor != null)
            {
                StopCoroutine(useLaserCor);
            }
            useLaserCor = StartCoroutine(UseLaserItem());
        }
    }
    /// <summary>
    /// Turns off the head collider once the clear screen is posted, so nothing hits the dragon
    /// during it; StageStart turns it back on.
    /// </summary>
    private void OnStageClearUi()
    {
        headCollider.enabled = false;
    }
    /// <summary>
    /// Showing is immediate. Hiding first kills any running scale tween on the image so it cannot
    /// override the shrink, then deactivates the image when the 0.2 second shrink ends.
    /// </summary>
    private void IsNowSpeedUp(bool tmpIsNowSpeedUp)
    {
        if (tmpIsNowSpeedUp)
        {
            speedBuffImage.SetActive(tmpIsNowSpeedUp);
        }
        else
        {
            speedBuffImage.transform.DOKill();
            speedBuffImage.transform.DOScale(0, 0.2f).OnComplete(() => { speedBuffImage.SetActive(false); });
        }
    }

    public bool isNowPowerUp = false;

    /// <summary>
    /// Fires SettingVar.fireItemfireCount shots spaced SettingVar.itemFireCreateGap seconds apart.
    /// Each shot starts two units ahead of the head along its current heading, so later shots
    /// follow the dragon's turns.
    /// </summary>
    public IEnumerator UseFireItem()
    {
        M_SoundManager.Instance.item_fire.Play();
        for (int i = 0; i < SettingVar.fireItemfireCount; i++)
        {
            ArrowShotStruct tmp = new ArrowShotStruct(headTrans.position + (headTrans.up * 2), headTrans.up, HumanType.HUNTER_0);
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.SHOT_ITEM_FIRE, this, tmp);
            yield return new WaitForSeconds(SettingVar.itemFireCreateGap);
        }
    }

    public Animator laserAnimator;

    /// <summary>
    /// Runs the laser in stages: a one second charge with the sphere shown and the beam collapsed,
    /// then a growing beam. Next comes a damaging window of SettingVar.laserActiveTime seconds with
    /// the collider on, then a retreat from the base and a 0.1 second sphere shrink.
    /// </summary>
    public IEnumerator UseLaserItem()
    {
        M_SoundManager.Instance.item_laser.Play();

        // Toggling off and then on makes the sphere's disable and enable callbacks run again, even
        // if it was already shown.
        laserSphere.gameObject.SetActive(false);
        laserSphere.gameObject.SetActive(true);

        laserSphere.DOScale(1.5f, 0);

        laserAnimator.SetTrigger("ReadyPlay");

        laserCollider.enabled = false;

        laserLine.SetPosition(0, Vector3.zero);
        laserLine.SetPosition(1, Vector3.zero);

        yield return new WaitForSeconds(1f);

        Vector3 tmpLineEnd = laserLine.GetPosition(1);

        laserObject.transform.localPosition = Vector3.zero;

        // The end point climbs straight up at 100 units per second until the beam reaches
        // laserLength; a diagonal of 11.66 takes about 0.12 seconds. With laserLength still 0, the
        // loop ends at once.
        while (Vector3.Distance(laserLine.GetPosition(0), laserLine.GetPosition(1)) < laserLength)
        {
            tmpLineEnd += Vector3.up.normalized * Time.deltaTime * 100;
            laserLine.SetPosition(1, tmpLineEnd);
            yield return null;
        }

        // The collider is centered on the beam's midpoint and made laserLength tall, keeping its
        // existing width. It is enabled only after the beam has fully grown.
        laserCollider.offset = new Vector2((laserLine.GetPosition(0).x + laserLine.GetPosition(1).x) * 0.5f, (laserLine.GetPosition(0).y + laserLine.GetPosition(1).y) * 0.5f);
        laserCollider.size = new Vector2(laserCollider.size.x, laserLength);

        laserCollider.enabled = true;

        yield return new WaitForSeconds(SettingVar.laserActiveTime);

        laserCollider.enabled = false;
        tmpLineEnd = laserLine.GetPosition(0);

        // Retreat: the start point climbs at the same 100 units per second until it passes the
        // end. The beam thus vanishes from its base upward before both points are zeroed.
        while (laserLine.GetPosition(1).y > laserLine.GetPosition(0).y)
        {
            tmpLineEnd += Vector3.up.normalized * Time.deltaTime * 100;
            laserLine.SetPosition(0, tmpLineEnd);
            yield return null;
        }

        laserLine.SetPosition(0, Vector3.zero);
        laserLine.SetPosition(1, Vector3.zero);

        laserSphere.DOScale(0, 0.1f).OnComplete(() => { laserSphere.gameObject.SetActive(false); });

        laserObject.transform.localPosition = Vector3.zero;
    }
    private void OnStageStart()
    {
        StartCoroutine(StageStart());
    }
    /// <summary>
    /// Sets sky speed and turn rate, opens the wings and re-enables the head collider. It then
    /// tweens the head to the start position while isInScreen is false, so the edge check cannot
    /// snap or turn it on the way.
    /// </summary>
    public IEnumerator StageStart()
    {
        speed = speedSky;
        dirSpeed = dirSpeedSky;

        leftWing.transform.DOKill();
        rightWing.transform.DOKill();

        leftWing.transform.DOLocalRotate(new Vector3(0, 0, 20), 0.3f).SetEase(Ease.InOutSine);
        rightWing.transform.DOLocalRotate(new Vector3(0, 0, -20), 0.3f).SetEase(Ease.InOutSine);

        headCollider.enabled = true;
        isInScreen = false;

        headTrans.DOMove(gameStartDragonPos, SettingVar.gameStartShowTime);
        yield return new WaitForSeconds(SettingVar.gameStartShowTime);

        // Lays the body out straight below the head, with part i sitting i units lower, so the
        // chain starts untangled.
        for (int i = 1; i < bodyParts.Count; i++)
        {
            bodyParts[i].position = headTrans.position - new Vector3(0, i, 0);
        }

        isPlaying = true;

        // Screen bounds are read once, on the first stage start, and kept for later stages.
        if (!isInitViewPos)
        {
            InitViewPos();
            isInitViewPos = true;
        }

        yield return new WaitForSeconds(0.4f);

        isInScreen = true;

        yield return new WaitForSeconds(1f);

        // After another second, each rider already seated is initialised with its slot index, and
        // the loop stops before the tail. The child index used is the human type itself, because
        // child 0 is the move pivot and children 1 to humanCount are the riders.
        for (int i = 1; i < bodyParts.Count - 1; i++)
        {
            if(socketTypeList[i] > 0)
            {
                bodyParts[i].GetChild(socketTypeList[i]).GetComponent<IHuman>().InitHuman(i);
            }
        }
    }
    private void OnStageClear()
    {
        StartCoroutine(StageClear());
    }
    /// <summary>
    /// Puts the dragon in its clear state at once: sky state with the underground turn rate and
    /// speed, movement and following enabled, and the laser hidden. Every item, mine and boost
    /// coroutine is stopped. After the clear show time plus half a second, play stops, which also
    /// ends pending trail and hole waits. Every part is then stacked on firstDragonPos with no
    /// rotation.
    /// </summary>
    public IEnumerator StageClear()
    {
        dragonState = 0;

        dirSpeed = dirSpeedUnderground;

        isMovePossible = true;
        speed = speedUnderground;
        isFollowPossible = true;

        laserLine.SetPosition(0, Vector3.zero);
        laserLine.SetPosition(1, Vector3.zero);

        laserCollider.enabled = false;
        laserSphere.DOScale(0, 0f);
        laserSphere.gameObject.SetActive(false);

        if (useFireCor != null)
        {
            StopCoroutine(useFireCor);
        }

        if (useLaserCor != null)
        {
            StopCoroutine(useLaserCor);
        }

        // A mine slow or a boost still running would put the sky speed back during the clear.
        if (hitMineCor != null)
        {
            StopCoroutine(hitMineCor);
        }
        isNowHitMine = false;

        if (clickBoost != null)
        {
            StopCoroutine(clickBoost);
        }

        boostEffectImage.SetActive(false);

        yield return new WaitForSeconds(SettingVar.gameClearShowTime + 0.5f);

        isPlaying = false;

        headTrans.position = firstDragonPos;
        headTrans.rotation = Quaternion.identity;

        for (int i = 0; i < bodyParts.Count; i++)
        {
            bodyParts[i].position = firstDragonPos;
            bodyParts[i].rotation = Quaternion.identity;
        }
    }
    /// <summary>
    /// Converts the screen edges to world space; the left edge and the bottom both come from
    /// viewport (0,0,0). The laser length is the diagonal: edges at x -3 and 3 and y -5 and 5 give
    /// about 11.66.
    /// </summary>
    private void InitViewPos()
    {
        // noHasNoAdsDragonPivot's position is treated as a screen point here.
        noHasNoAdsDragonPivotY = Camera.main.ScreenToWorldPoint(noHasNoAdsDragonPivot.position).y;
        screenTopWorld = Camera.main.ViewportToWorldPoint(new Vector3(0, 1, 0)).y;
        screenBottomWorld = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0)).y;
        screenRightWorld = Camera.main.ViewportToWorldPoint(new Vector3(1, 0, 0)).x;
        screenLeftWorld = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0)).x;
        laserLength = Vector2.Distance(new Vector2(screenLeftWorld, screenTopWorld), new Vector2(screenRightWorld, screenBottomWorld));
    }
    /// <summary>
    /// In the sky state, the heading eases toward the input each frame. In state 2, any input with
    /// an upward part is followed using the fixed time step. Input pointing down or level is
    /// replaced by pure right or left according to the sign of its x, so downward input only levels
    /// the head out. Other states ignore the input.
    /// </summary>
    private void OnDragonMove(Vector2 param)
    {
        if (dragonState == 0)
        {
            headTrans.up = Vector2.Lerp(headTrans.up, param, Time.deltaTime * dirSpeed);
        }
        else if (dragonState == 2)
        {
            float tmpYOrDegree = Vector3.Dot(Vector3.up, param);
            if (tmpYOrDegree > 0)
            {
                headTrans.up = Vector2.Lerp(headTrans.up, param, Time.fixedDeltaTime * dirSpeed);
                return;
            }
            else
            {
                float tmpXOrDegree = Vector3.Dot(Vector3.right, param);
                if (tmpXOrDegree > 0)
                {
                    headTrans.up = Vector2.Lerp(headTrans.up, Vector3.right, Time.fixedDeltaTime * dirSpeed);
                    return;
                }
                else
                {
                    headTrans.up = Vector2.Lerp(headTrans.up, Vector3.left, Time.fixedDeltaTime * dirSpeed);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Acts only in the sky state. A press plays the flight sound and, unless a mine slow is
    /// active, raises followSpeed, spreads the wings and restarts ClickBoost. A release stops the
    /// boost and, unless slowed, restores normal follow speed, folded wings and sky speed. A
    /// release always hides the effect and zeroes boostTimer.
    /// </summary>
    public void OnClickBoost(bool tmpIsClick)
    {
        if (dragonState == 0)
        {
            if (tmpIsClick)
            {
                M_SoundManager.Instance.dragon_fly.Play();

                if (!isNowHitMine)
                {
                    followSpeed = boostFollowSpeed;

                    leftWing.transform.DOKill();
                    rightWing.transform.DOKill();

                    leftWing.transform.DOLocalRotate(new Vector3(0, 0, 20), 0.3f).SetEase(Ease.InOutSine);
                    rightWing.transform.DOLocalRotate(new Vector3(0, 0, -20), 0.3f).SetEase(Ease.InOutSine);

                    // boostTimer is not reset on a restart, so a second press 0.3 seconds into a
                    // boost leaves only 0.2 seconds of boost.
                    if (clickBoost != null)
                    {
                        StopCoroutine(clickBoost);
                    }
                    clickBoost = StartCoroutine(ClickBoost());
                }
            }
            else
            {
                if (clickBoost != null)
                {
                    StopCoroutine(clickBoost);
                }

                if (!isNowHitMine)
                {
                    followSpeed = firstFollowSpeed;
                    leftWing.transform.DOKill();
                    rightWing.transform.DOKill();

                    leftWing.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.InOutSine);
                    rightWing.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.InOutSine);

                    speed = speedSky;
                }

                boostEffectImage.SetActive(false);
                boostTimer = 0;
            }
        }
    }

    private float boostTime = 0.5f;
    private float boostTimer;

    /// <summary>
    /// Holds boostSpeed for boostTime, 0.5 seconds, then returns to sky speed and normal follow
    /// speed. If a mine slow began meanwhile, those are left alone and HitMineCor restores speed
    /// instead.
    /// </summary>
    public IEnumerator ClickBoost()
    {
        boostEffectImage.SetActive(true);

        speed = boostSpeed;
        while (boostTimer < boostTime)
        {
            boostTimer += Time.deltaTime;
            yield return null;
        }
        boostTimer = 0;

        if (!isNowHitMine)
        {
            followSpeed = firstFollowSpeed;

            leftWing.transform.DOKill();
            rightWing.transform.DOKill();

            leftWing.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.InOutSine);
            rightWing.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.InOutSine);

            speed = speedSky;
        }

        boostEffectImage.SetActive(false);
    }
    private bool isNowHitMine;

    Coroutine hitMineCor;

    /// <summary>
    /// A new hit restarts the slow; the earlier coroutine is stopped so its pending restore cannot
    /// end the new slow early.
    /// </summary>
    public void HitMine()
    {
        if (hitMineCor != null)
        {
            StopCoroutine(hitMineCor);
        }

        hitMineCor = StartCoroutine(HitMineCor());
    }

    /// <summary>
    /// Hides the boost effect and flags the slow, which stops boost presses from changing follow
    /// speed. Speed drops to hitMineSpeed for 1.2 seconds, then returns to speedSky.
    /// </summary>
    public IEnumerator HitMineCor()
    {
        boostEffectImage.SetActive(false);

        isNowHitMine = true;

        speed = hitMineSpeed;

        yield return new WaitForSeconds(1.2f);

        isNowHitMine = false;
        speed = speedSky;
    }
    /// <summary>
    /// Rebuilds the body for the chosen type: every part after the head is hidden and dropped, and
    /// beginSize pooled parts are added before the tail. Sprites, pivots, buff renderers and wings
    /// are then reassigned. For beginSize 3, bodyParts ends as head, three parts and tail, five
    /// entries. The sprite array for that type therefore needs at least five sprites, and
    /// wingSprite needs an entry at the type's index.
    /// </summary>
    public void OnChangeDragon(int param)
    {
        dragonType = (DragonType)param;
        
        beginSize = SettingVar.dragonSize[param];
        // Every slot starts empty, so AddBodyPart's rider calls clear all rider children on each
        // new part.
        socketTypeList = new int[beginSize + 1];

        for(int i = 0; i < socketTypeList.Length; i++)
        {
            socketTypeList[i] = 0;
        }

        // Counts down so RemoveAt does not shift entries still to be visited. The tail is hidden
        // here too and reactivated by AddBodyPart.
        for(int i = bodyParts.Count - 1; i > 0; i--)
        {
            bodyParts[i].gameObject.SetActive(false);
            bodyParts.RemoveAt(i);
        }

        for(int i = 0; i < beginSize; i++)
        {
            AddBodyPart();
        }

        Sprite[] childSprites = partsSprite0;

        switch ((DragonType)param)
        {
            case DragonType.DRAGON_00:
                childSprites = partsSprite0;
                break;
            case DragonType.DRAGON_01:
                childSprites = partsSprite1;
                break;
            case DragonType.DRAGON_02:
                childSprites = partsSprite2;
                break;
            case DragonType.DRAGON_03:
                childSprites = partsSprite3;
                break;
            case DragonType.DRAGON_04:
                childSprites = partsSprite4;
                break;
            case DragonType.DRAGON_05:
                childSprites = partsSprite5;
                break;
            case DragonType.DRAGON_06:
                childSprites = partsSprite6;
                break;
            default:
                break;
        }

        // beginSize + 2 covers the head, every added part and the tail.
        for (int i = 0; i < beginSize+2; i++)
        {
            bodyParts[i].GetComponent<SpriteRenderer>().sprite = childSprites[i];
        }

        bodyPartCount = bodyParts.Count;

        powerBuffImage.Clear();
        bodySkyMovePivot.Clear();
        prePosList.Clear();
        // Each part gets its first child as its move pivot. powerBuffImage skips the tail: it uses
        // the head's own renderer at index 0 and the first child of each part's pivot otherwise,
        // so it ends one entry shorter than bodyParts.
        for (int i = 0; i < bodyParts.Count; i++)
        {
            prePosList.Add(Vector3.one);
            bodySkyMovePivot.Add(bodyParts[i].GetChild(0));
            if (i != bodyParts.Count - 1)
            {
                if(i == 0)
                {
                    powerBuffImage.Add(bodyParts[0].GetComponent<SpriteRenderer>());
                }
                else
                {
                    powerBuffImage.Add(bodySkyMovePivot[i].GetChild(0).GetComponent<SpriteRenderer>());
                }
            }
        }

        leftWing.GetComponent<SpriteRenderer>().sprite = wingSprite[(int)dragonType];
        rightWing.GetComponent<SpriteRenderer>().sprite = wingSprite[(int)dragonType];

        // Wings are parented to the first part behind the head, mirrored about its x axis at
        // wingLocalX and wingLocalY.
        leftWing.parent = bodyParts[1];
        rightWing.parent = bodyParts[1];

        rightWing.localPosition = new Vector3(wingLocalX, wingLocalY, 0);
        leftWing.localPosition = new Vector3(-wingLocalX, wingLocalY, 0);
    }
    /// <summary>
    /// Inserts a pooled part just before the tail, keeping the tail last. The first call adds a
    /// part and the tail; later calls remove the tail, add the part and re-add the tail. Each new
    /// part gets sorting order 15 minus the new count: 12 for the first, 11 for the second. Parts
    /// further back therefore draw beneath earlier ones.
    /// </summary>
    public void AddBodyPart()
    {
        if (bodyParts.Count == 1)
        {
            // The new part spawns at the last entry's position and rotation. On later calls that
            // entry is the previous part, because the tail was removed first.
            dragonPartPool.TryGetNextObject(bodyParts[bodyParts.Count - 1].position, bodyParts[bodyParts.Count - 1].rotation, out dragonPart);
            dragonPart.transform.GetChild(0).DOLocalMoveY(preTailPivotLocalY, 0);
            bodyParts.Add(dragonPart.transform);

            OnChangeHuman(new ChangeHumanStruct(bodyParts.Count - 1, socketTypeList[bodyParts.Count - 1]));

            bodyParts.Add(dragonTail);

            dragonTail.gameObject.SetActive(true);
            dragonPart.GetComponent<SpriteRenderer>().sortingOrder = 15 - bodyParts.Count;
        }
        else
        {
            bodyParts.RemoveAt(bodyParts.Count - 1);
            dragonPartPool.TryGetNextObject(bodyParts[bodyParts.Count - 1].position, bodyParts[bodyParts.Count - 1].rotation, out dragonPart);
            bodyParts.Add(dragonPart.transform);

            OnChangeHuman(new ChangeHumanStruct(bodyParts.Count - 1, socketTypeList[bodyParts.Count - 1]));
            bodyParts.Add(dragonTail);
            dragonTail.gameObject.SetActive(true);

            // The previous part's pivot moves back to firstPivotLocalY, and the new part, now just
            // ahead of the tail, takes preTailPivotLocalY. Only the part right before the tail
            // keeps the pre-tail offset.
            bodyParts[bodyParts.Count - 3].GetChild(0).DOLocalMoveY(firstPivotLocalY, 0);
            bodyParts[bodyParts.Count - 2].GetChild(0).DOLocalMoveY(preTailPivotLocalY, 0);

            dragonPart.GetComponent<SpriteRenderer>().sortingOrder = 15 - bodyParts.Count;
        }
    }

    private void OnDieHero(int tmpHeroIndex)
    {
        M_SoundManager.Instance.hero_die.Play();
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CREATE_HORSE_RESPAWN_START, this, tmpHeroIndex);
    }

    /// <summary>
    /// Finds the first body slot from index 1 whose rider type equals tmpHeroIndex; if no slot
    /// holds that type, nothing happens. Otherwise the horse is told of the hit, and the body part
    /// receives the horse's hero plus a pooled hp bar parked at (-100,-100,-100).
    /// </summary>
    public void RideHero(int tmpHeroIndex, Vector3 tmpHeroPos, O_Horse tmpHorse)
    {
        int tmpIndex = -1;
        for (int i = 1; i < socketTypeList.Length; i++)
        {
            if (socketTypeList[i] == tmpHeroIndex)
            {
                tmpIndex = i;
                break;
            }
        }

        if(tmpIndex != -1)
        {
            tmpHorse.ColHero(tmpHeroIndex);
            heroHpBarPool.TryGetNextObject(Vector3.one * -100f, Quaternion.identity, out nowHpBar);
            bodyParts[tmpIndex].GetComponent<O_DragonBody>().RideHero(tmpIndex, tmpHeroIndex, tmpHeroPos, tmpHorse.nowHero, nowHpBar);
        }
    }

    public EZObjectPools.EZObjectPool heroHpBarPool;
    private GameObject nowHpBar;

    /// <summary>
    /// A positive changeHuman hides the current rider child if there is one, stores the new type
    /// and shows the matching child. That child gets a pooled hp bar and a sorting order of slot
    /// index plus 14. Zero hides all rider children, 1 through humanCount, and empties the slot;
    /// negative values are ignored.
    /// </summary>
    private void OnChangeHuman(ChangeHumanStruct param)
    {
        if (param.changeHuman > 0)
        {
            if (socketTypeList[param.changeIndex] != 0)
            {
                bodyParts[param.changeIndex].GetChild(socketTypeList[param.changeIndex]).gameObject.SetActive(false);
            }

            socketTypeList[param.changeIndex] = param.changeHuman;

            Transform child = bodyParts[param.changeIndex].GetChild(socketTypeList[param.changeIndex]);
            child.gameObject.SetActive(true);

            heroHpBarPool.TryGetNextObject(Vector3.one * -100f, Quaternion.identity, out nowHpBar);
            child.GetComponent<IHuman>().SetHpBar(nowHpBar, 1, true);
            child.GetComponent<SpriteRenderer>().sortingOrder = param.changeIndex + 14;
        }
        else if (param.changeHuman == 0)
        {
            for (int i = 0; i < SettingVar.humanCount; i++)
            {
                bodyParts[param.changeIndex].GetChild(i + 1).gameObject.SetActive(false);
            }
            socketTypeList[param.changeIndex] = param.changeHuman;
        }
    }
}
