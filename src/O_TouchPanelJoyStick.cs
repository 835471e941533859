/*
 * Holds the game's tuning values in one static class and drives an on-screen floating joystick.
 * SettingVar is shared state: public static fields that any code can read or reassign at runtime.
 * The joystick reads only touchRange and aggroRange from it, scaled by the screen height. A press
 * shows the base and knob under the finger and posts CLICK_BOOST false. Each drag updates a unit
 * direction and moves the knob and, when needed, the base, and Update posts that direction as
 * DRAGON_MOVE every frame while isMove is set. Release or disable hides both images and clears the
 * state; release also posts CLICK_BOOST true while time is running.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using ZennoVia;
using ZennoVia.EnumList;

/// <summary>
/// Apart from the const product ids, every member is a static field with an initializer, so a value
/// reassigned anywhere is seen by every reader from then on.
/// </summary>
public static class SettingVar
{
	public static float heroRespawnTime = 10f;
	
	#region CoolTime
	
	/// <summary>
	/// Six values per hero line, one per KNIGHT_0 to KNIGHT_5; the hunter and magician blocks below
	/// follow the same layout.
	/// </summary>
	public static float coolTimeKnight0 = 1f;
	public static float coolTimeKnight1 = 1f;
	public static float coolTimeKnight2 = 1f;
	public static float coolTimeKnight3 = 1f;
	public static float coolTimeKnight4 = 1f;
	public static float coolTimeKnight5 = 0.8f;
	
	public static float coolTimeHunter0 = 1.3f;
	public static float coolTimeHunter1 = 1.3f;
	public static float coolTimeHunter2 = 1.3f;
	public static float coolTimeHunter3 = 0.5f;
	public static float coolTimeHunter4 = 1f;
	public static float coolTimeHunter5 = 0.8f;

	public static float coolTimeMagician0 = 1f;
	public static float coolTimeMagician1 = 3f;
	public static float coolTimeMagician2 = 30f;
	public static float coolTimeMagician3 = 2f;
	public static float coolTimeMagician4 = 4f;
	public static float coolTimeMagician5 = 2f;

	public static float coolTimeAttackMagician0 = 2f;
	
	#endregion
	
	#region HeroVariable

	/// <summary>
	/// Holds 19 entries, one per HumanType value, with -1 in slot 0 where HORSE sits; each line of
	/// six climbs at its fourth to sixth grades, e.g. KNIGHT_3 (index 4) is 3.7.
	/// </summary>
	public static float[] horseSpeed = new float[] { -1, 3.2f, 3.2f, 3.2f, 3.7f, 4.2f, 4.7f, 3.1f, 3.1f, 3.1f, 3.6f, 4.1f, 4.6f,
													  3f, 3f, 3f, 3.5f, 4f, 4.5f };
	
	//HeroCreated delay value - start coolTime
	public static float[] heroCreateCoolTime = new float[] { -1, 8f, 8f, 8f, 8f, 8f, 8f, 8f, 8f, 8f, 10f, 10f, 10f, 15f, 15f, 15f, 20f, 20f, 20f };
	
	public static float heroMineCreateDistance = 1.6f;

	#endregion
	
	#region Perpabs
	
	public static Vector3 heroHpBarPos = new Vector3(0, 0.5f, 0);
	
	#endregion
	
	#region SkillVariable
	
	public static float meteoStunTime = 1f;
	public static float thunderStunTime = 0.8f;
	public static float iceStunTime = 3f;
	public static float iceStunBossTime = 0.8f;
	public static float blackHoleActiveTime = 5f;
	public static float fireActiveTime = 0.1f;
	public static float fireScale = 2.5f;
	public static float meteoSpeed = 20f;
	public static int magician3AttackCount = 3;
	public static float magicBallScale = 2f;
	public static float blackHoleScale = 1f;
	public static float heroMineScale = 1.0f;
	public static float heroMineActiveTime = 8f;
	public static float heroMineAttackstunTime = 0.7f;
	
	#endregion
	
	#region itemVariable
	
	public static float itemFireActiveTime = 4f;
	public static int fireItemfireCount = 20;
	public static float itemFireAttackCoolTime = 1f;
	public static float itemFireDamage = 0.2f;
	public static float itemFireScale = 0.9f;
	public static float itemFireCreateGap = 0.15f;
	
	public static float itemShieldBack = 3f;
	public static float itemShieldActiveTime = 8f;

	public static float itemHealAmount = 0.5f;

	public static float itemLaserDamage = 0.2f;

	public static  float itemMeteoDamage = 1f;

	public static Vector3 shieldActiveScale = new Vector3(1.7f, 1.7f, 0.8f);
	
	#endregion
	
	#region Coin
	
	public static float firstCoinScale = 1f;
	public static float gainCoinScale = 0.8f;
	public static float gainItemCoinScale = 0.8f;
	
	#endregion
	
	public static float allMeteoSpeed = 20f;
	
	public static float laserAttackCoolTime = 0.1f;
	public static float laserActiveTime = 4f;

	public static float itemCreateTime = 10f;
	public static int itemCreateCount = 3;

	public static int allItemMeteoCount = 7;



	#region DragonLevelingVariable
	
	/// <summary>
	/// This array and the four below each hold 19 entries indexed like HumanType, with -1 for HORSE
	/// at 0. For example, KNIGHT_0 (1) starts at 5 damage, 140 hp and requireCoinStart 100, while
	/// MAGICIAN_2 (15) starts at 15 damage, 250 hp and 10000.
	/// </summary>
	public static int[] heroStartDamage =     new int[]{  -1, 5, 20, 35, 50, 65, 80, 10, 25, 40, 55, 70, 85, 15, 30, 15,  60, 100,  90 };
	public static int[] riseAttackUpgrade =   new int[]{  -1, 1,  4,  7, 10, 13, 16,  2,  5,  8,  11, 14, 17, 3,  6,  1,  12,  15,  18 };
	public static int[] requireCoinStart =    new int[]{  -1, 100, 500, 1000, 2600, 3800, 5100, 100, 500, 1000, 2600, 3800, 5100, 200, 700, 10000, 3000, 4300, 5700 };

	public static int[] heroStartHp =     new int[]{  -1, 140, 200, 260, 320, 380, 440,  80, 150, 230, 300, 360, 420, 130, 190, 250, 310, 370, 430 };
	public static int[] riseHpUpgrade =   new int[]{  -1, 20,  30,  50,  60,  80,  90,   30, 40,  60,  70,  90,  100, 50,  60,  80,  90, 110,  120 };

	public static float riseCoinUpgradeRate = 0.08f;
	
	/// <summary>
	/// Seven sizes, as many as dragonCount; dragonUpgradeCoin below has six entries, one fewer.
	/// </summary>
	public static int [] dragonSize = new int[] { 2, 3, 4, 5, 6, 7, 8};

	public static int [] dragonUpgradeCoin = new int[] { 1000, 10000, 100000, 500000, 1500000, 3000000};

	#endregion

	#region CastleLevelingVariable

	public static int castleStartHp = 100;

	public static int castleRiseHp = 30;
	
	public static int requireCoinStartCastle = 200;

	public static float riseCoinUpgradeRateCastle = 0.08f;

	#endregion

	#region BossVariable

	public static float bossLaserDamage = 0.2f;

	public static float bossFireDamage = 0.15f;

	public static float boss0DoCoolTime = 5f;
	public static float boss1DoCoolTime = 4f;
	public static float boss2DoCoolTime = 3f;
	public static float boss3DoCoolTime = 2f;

	public static float bossFireActiveTime = 3f;

	public static float bossLaserActiveTime = 2f;

	#endregion

	#region EnemyVariable

	public static float enemyRespawnTime = 1f;

	public static float blackHoleEnterSpeed = 3f;

	//EnemyAttackDamage
	public static int enemy0Attack = 10;
	public static int enemy1Attack = 5;
	public static int enemy2Attack = 10;
	public static int enemy3Attack = 10;
	public static int enemy4Attack = 3;
	public static int enemy5Attack = 10;
	public static int enemy6Attack = 3;

	public static float enemyDamageStunTime = 0.2f;
	public static float enemyMineScale = 1.5f;
	public static float enemyMineActiveTime = 5f;
	//EnemyGainCoin
	public static int[] gainEnemyCoin = new int[]{3, 5, 10, 5, 10, 20, 20, 100, 200, 300, 400};

	public static int enemy4AttackCount = 3;
	public static float enemy6SpeedMoveActiveTime = 5f;
	public static float enemy6SpeedMoveCoolTime = 1f;
	public static float enemyMineCoolTime = 5f;

	/// <summary>
	/// Row 0 is all -1 and the other 40 rows each sum to 100, so a row reads as a percentage split
	/// across the seven regular EnemyType values in column order. For example, row 2 is 85%
	/// ENEMY_00, 5% ENEMY_01 and 10% ENEMY_03. waveEndEnemyCount below also has 41 entries with -1
	/// at index 0.
	/// </summary>
	public static int [][] waveLeveling = new int [][]
	{
		new int[] { -1, -1, -1, -1, -1, -1, -1 },
		new int[] { 100, 0, 0, 0, 0, 0, 0 },
		new int[] { 85, 5, 0, 10, 0, 0, 0 },
		new int[] { 70, 5, 0, 20, 5, 0, 0 },
		new int[] { 57, 5, 0, 30, 5, 3, 0 },
		new int[] { 44, 5, 0, 40, 5, 3, 3 },
		new int[] { 70, 0, 0, 30, 0, 0, 0 },
		new int[] { 39, 8, 3, 39, 5, 3, 3 },
		new int[] { 36, 8, 3, 39, 8, 3, 3 },
		new int[] { 36, 8, 3, 36, 8, 6, 3 },
		new int[] { 33, 8, 3, 36, 8, 6, 6 },
		new int[] { 40, 0, 0, 60, 0, 0, 0 },
		new int[] { 30, 11, 6, 33, 8, 6, 6 },
		new int[] { 30, 11, 6, 30, 11, 6, 6 },
		new int[] { 28, 11, 6, 30, 11, 8, 6 },
		new int[] { 28, 11, 6, 28, 11, 8, 8 },
		new int[] { 10, 0, 0, 90, 0, 0, 0 },
		new int[] { 26, 13, 8, 26, 11, 8, 8 },
		new int[] { 24, 13, 8, 26, 13, 8, 8 },
		new int[] { 24, 13, 8, 24, 13, 10, 8 },
		new int[] { 22, 13, 8, 24, 13, 10, 10 },
		new int[] { 26, 11, 8, 28, 11, 8, 8 },
		new int[] { 26, 13, 8, 26, 11, 8, 8 },
		new int[] { 24, 13, 8, 26, 13, 8, 8 },
		new int[] { 24, 13, 8, 24, 13, 10, 8 },
		new int[] { 22, 13, 8, 24, 13, 10, 10 },
		new int[] { 0, 0, 0, 100, 0, 0, 0 },
		new int[] { 26, 13, 8, 26, 11, 8, 8 },
		new int[] { 24, 13, 8, 26, 13, 8, 8 },
		new int[] { 24, 13, 8, 24, 13, 10, 8 },
		new int[] { 22, 13, 8, 24, 13, 10, 10 },
		new int[] { 0, 0, 0, 100, 0, 0, 0 },
		new int[] { 26, 13, 8, 26, 11, 8, 8 },
		new int[] { 24, 13, 8, 26, 13, 8, 8 },
		new int[] { 24, 13, 8, 24, 13, 10, 8 },
		new int[] { 22, 13, 8, 24, 13, 10, 10 },
		new int[] { 0, 0, 0, 100, 0, 0, 0 },
		new int[] { 26, 13, 8, 26, 11, 8, 8 },
		new int[] { 24, 13, 8, 26, 13, 8, 8 },
		new int[] { 24, 13, 8, 24, 13, 10, 8 },
		new int[] { 22, 13, 8, 24, 13, 10, 10 }
	};

	#endregion
	
	public static float clearBossAndStartGapTime = 1.5f;

	#region Value
	
	public static float screenUpRange = 0.97f;
	public static float screenDownRange = 0.03f;
	public static float screenRightRange = 0.97f;
	public static float screenLeftRange = 0.03f;
	
	public static float dragonPartGap = -0.7f;

	public static float partGapRange = 0.7f;
	
	#endregion
	
	/// <summary>
	/// Knob radius as a fraction of screen height: on a 1000 px tall screen the knob stays within
	/// 70 px of the base.
	/// </summary>
	public static float touchRange = 0.07f;
	/// <summary>
	/// Leash length as a fraction of screen height: at 1000 px, a finger more than 180 px from the
	/// base drags the base after it.
	/// </summary>
	public static float aggroRange = 0.18f;
	
	public static int ratePopupVisitCount = 5;

	public static int inAppLevelUpgradeAmount = 5;

	/// <summary>
	/// These product ids are const, unlike the rest of the class, so their text is compiled into
	/// any code that uses them.
	/// </summary>
	public const string inAppItemNoAds = "eggon_noads";
	public const string inAppItemDoubleCoin = "eggon_doublecoin";
	public const string inAppItemUpgradeDragon = "eggon_upgrade_dragon";
	public const string inAppItem4gradeSword = "eggon_upgrade_4grade_sword";
	public const string inAppItem5gradeSword = "eggon_upgrade_5grade_sword";
	public const string inAppItem6gradeSword = "eggon_upgrade_6grade_sword";
	public const string inAppItem4gradeArrow = "eggon_upgrade_4grade_arrow";
	public const string inAppItem5gradeArrow = "eggon_upgrade_5grade_arrow";
	public const string inAppItem6gradeArrow = "eggon_upgrade_6grade_arrow";
	public const string inAppItem4gradeMagic = "eggon_upgrade_4grade_magic";
	public const string inAppItem5gradeMagic = "eggon_upgrade_5grade_magic";
	public const string inAppItem6gradeMagic = "eggon_upgrade_6grade_magic";
	public const string inAppItem4gradeHeroPackage = "eggon_package_4grade";
	public const string inAppItem5gradeHeroPackage = "eggon_package_5grade";
	public const string inAppItem6gradeHeroPackage = "eggon_package_6grade";

	public static int bossStageGap = 5;

	public static int gainItemCoinMultipleValue = 100;
	
	#region WaveLeveling
	
	public static int waveCount = 20;
	public static float bossEnemyScale = 2f;
	
	//How many enemies will be created up to this point
	public static int[] waveEndEnemyCount = new int[] {-1, 10,
														   10,
														   10,
														   10,
														   10,
														   20,
														   20,
														   20,
														   20,
														   20,
														   30,
														   30,
														   30,
														   30,
														   30,
														   40,
														   40,
														   40,
														   40,
														   40,
														   50,
														   50,
														   50,
														   50,
														   50,
														   60,
														   60,
														   60,
														   60,
														   60,
														   70,
														   70,
														   70,
														   70,
														   70,
														   80,
														   80,
														   80,
														   80,
														   80 };
	
	#endregion
	
	public static float rockCreateDist = 2.5f;
	public static float itemCreateDist = 1.5f;
	
	public static float arrowSpeed = 800f;
	
	public static float enemyArrowSpeed = 800f;
	public static float enemyBossArrowSpeed = 500f;
	public static float enemyArrowScale = 0.9f;
	public static float enemyBossArrowScale = 1.3f;

	public static float gameStartShowTime = 1f;
	public static float gameClearShowTime = 0.3f;

	/// <summary>
	/// enemyCount matches the seven regular EnemyType values and the waveLeveling columns;
	/// humanCount matches the 18 HumanType values after HORSE.
	/// </summary>
	public static int enemyCount = 7;
	public static int humanCount = 18;
	public static int dragonCount = 7;
}

/// <summary>
/// Receives pointer events for the panel it sits on; the base appears where a press lands rather
/// than at a fixed spot.
/// </summary>
public class O_TouchPanelJoyStick : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IDragHandler
{
	/// <summary>
	/// Must be assigned before Start, which hides both objects and caches their transforms.
	/// </summary>
	public GameObject joyStickBack;
	public GameObject joyStickFront;

	Transform joyStickBackTrans;
	Transform joyStickFrontTrans;
	
	/// <summary>
	/// Set from the first pointer down until pointer up or disable; while it is set, a further
	/// pointer down is ignored.
	/// </summary>
	bool isClick = false;
	
	/// <summary>
	/// Unit direction from base to finger. The Vector2.one reset is never posted: isMove is cleared
	/// with it, and the next OnDrag overwrites dirVec in the same call that sets isMove.
	/// </summary>
	Vector2 dirVec;
	
	float touchTimer = 0;

	/// <summary>
	/// Set by the first drag after a press, not by the press itself, so a tap with no drag posts no
	/// DRAGON_MOVE. It stays set while the finger rests, so the last direction keeps being posted
	/// every frame.
	/// </summary>
	bool isMove = false;
	
	/// <summary>
	/// Read once in Start; both drag radii scale with this height.
	/// </summary>
	float screenHeight;

	/// <summary>
	/// Set by GAME_OVER_MOVE_FINISH and cleared by STAGE_START; while set, drags no longer update
	/// direction or positions, though press and release still work.
	/// </summary>
	bool isGameOverMoveFinish = false;

	#region OnEvent
	
	/// <summary>
	/// Target registered with the event manager for two event types; any other type falls through
	/// the switch unhandled.
	/// </summary>
	public void OnEvent( EVENT_TYPE eventType, Component sender, object param = null)
	{
		switch(eventType)
		{
		case EVENT_TYPE.GAME_OVER_MOVE_FINISH:
			OnGameOverMoveFinish();
			break;
		case EVENT_TYPE.STAGE_START:
			OnStageStart();
			break;
		}
	}
	
	#endregion

	void InitEventListener()
	{
		M_EventManager.Instance.AddListener(EVENT_TYPE.GAME_OVER_MOVE_FINISH, OnEvent);
		M_EventManager.Instance.AddListener(EVENT_TYPE.STAGE_START, OnEvent);
	}

	/// <summary>
	/// Hides both images before any press, so they only show between OnPointerDown and release.
	/// </summary>
	void Start () 
	{
		InitEventListener();

		joyStickBack.SetActive(false);
		joyStickFront.SetActive(false);

		joyStickBackTrans = joyStickBack.transform;
		joyStickFrontTrans = joyStickFront.transform;

		screenHeight = Screen.height;
	}

	void OnStageStart()
	{
		isGameOverMoveFinish = false;
	}

	void OnGameOverMoveFinish()
	{
		isGameOverMoveFinish = true;
	}

	/// <summary>
	/// Performs the same reset as OnPointerUp but posts no CLICK_BOOST, so a press cut short by
	/// deactivation does not leave isMove set when the object is enabled again.
	/// </summary>
	void OnDisable()
	{
		if(isClick)
		{
			isMove = false;

			isClick = false;
			
			dirVec = Vector2.one;
			
			joyStickBack.SetActive(false);
			joyStickFront.SetActive(false);
		}
	}
	
	#region DragHandler
	
	/// <summary>
	/// Pointer positions in screen pixels are mixed directly with transform positions, so the
	/// images must sit where transform positions are screen pixels. Worked example on a 1000 px
	/// screen, finger 250 px right of the base: dirVec is (1,0) and the knob is clamped to +70.
	/// Since 250 &gt; 180, the base moves to +70 (finger minus 180), and the knob ends at +140.
	/// </summary>
	public void OnDrag(PointerEventData eventData)
	{
		if(isClick && !isGameOverMoveFinish)
		{
			isMove = true;

			// Computed against the base before this call moves it. The base then moves along the
			// same line, so the direction still points from the new base to the finger.
			dirVec = (eventData.position - (Vector2)joyStickBackTrans.position).normalized;

			joyStickFrontTrans.position = eventData.position;

			// Measured from the base's position before any move in this call, and used by both
			// range checks below.
			float dist = Vector2.Distance(joyStickBackTrans.position, eventData.position);

			// Pulls the knob back onto the circle of radius touchRange around the base, keeping
			// its direction toward the finger.
			if(dist > screenHeight*SettingVar.touchRange)
			{
				joyStickFrontTrans.position = joyStickBackTrans.position + 
					(screenHeight*SettingVar.touchRange)*(joyStickFrontTrans.position - joyStickBackTrans.position).normalized;


			}
			
			// If the finger goes past aggroRange, the base is pulled along so it stays exactly
			// aggroRange behind the finger. The knob is then clamped again against the new base
			// position, toward the finger.
			if(dist > screenHeight*SettingVar.aggroRange)
			{
				
				joyStickBackTrans.position = eventData.position + 
					(screenHeight*SettingVar.aggroRange)*((Vector2)joyStickBackTrans.position - eventData.position).normalized;

				// Uses dirVec rather than the knob's own offset, because the base has just moved
				// and the old offset no longer points at the finger.
				joyStickFrontTrans.position = joyStickBackTrans.position + 
					(screenHeight*SettingVar.touchRange)*(Vector3)dirVec;

			
			}
		}
	}
	
	#endregion
	
	#region PointerDown
	
	/// <summary>
	/// Centers both base and knob on the press point, so the first drag starts from zero offset.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
		if(!isClick)
		{
			isClick = true;

			joyStickBackTrans.position = eventData.position;
			joyStickFrontTrans.position = eventData.position;

			joyStickBack.SetActive(true);
			joyStickFront.SetActive(true);

			//Boost init
			M_EventManager.Instance.PostNotification(EVENT_TYPE.CLICK_BOOST, this, false);
		}
	}
	
	#endregion
	
	#region PointerUp
	
	/// <summary>
	/// Only the press that set isClick is undone here; the images are hidden and isMove cleared, so
	/// Update stops posting DRAGON_MOVE.
	/// </summary>
	public void OnPointerUp(PointerEventData eventData)
	{
		if(isClick)
		{
			isMove = false;

			isClick = false;

			dirVec = Vector2.one;

			joyStickBack.SetActive(false);
			joyStickFront.SetActive(false);

			// CLICK_BOOST true is skipped while the game is paused with timeScale 0, yet the
			// joystick state is still reset.
			if(Time.timeScale > 0)
			{
				M_EventManager.Instance.PostNotification(EVENT_TYPE.CLICK_BOOST, this, true);
			}
		}
	}
	
	#endregion
	
	/// <summary>
	/// Posts every frame rather than only on drag events, so movement continues while the finger is
	/// held still.
	/// </summary>
	void Update()
	{
		if(isMove)
		{
			M_EventManager.Instance.PostNotification(EVENT_TYPE.DRAGON_MOVE, this, dirVec);
		}
	}
}
