/*
 * Keeps the player's saved progress and settings in one DBUser object and writes every change to
 * ObscuredPrefs, with one key per field and, for arrays, one key per entry made of the field name
 * plus the index. Start first registers for the re-registration event and the update events, then
 * loads the data. OnUserLoad either reads the stored values or, when isRevisit is false, writes
 * the defaults first. Other code changes the data by posting update events, and each handler sets
 * the field and saves it at once, so memory and storage stay in step. Other code reads dbUser
 * through the static Instance.
 */
using UnityEngine;
using ZennoVia;
using CodeStage.AntiCheat.ObscuredTypes;

public class M_DataManager : MonoBehaviour, IEventListener
{
    public static M_DataManager Instance
    {
        // Returns the first instance that ran Awake; the setter ignores any value assigned to it.
        get { return instance; }
        set { }
    }
    private static M_DataManager instance = null;

    /// <summary>
    /// The arrays stay null until InitData or LoadData allocates them, so reading one before Start
    /// has run throws.
    /// </summary>
    [System.Serializable]
    public class DBUser
    {
        public bool isRevisit;
        public bool isCompleteTutorial;
        public bool isBGMMute;
        public bool isEffectMute;
        public bool isBuyNoAds;
        public bool isBuyDoubleCoin;
        public bool isNormalClear;
        public int visitCount;
        public int bestWave;
        public int nowCoin;
        public int dragonLevel;
        /// <summary>
        /// Used from index 1 up to SettingVar.humanCount; slot 0 is allocated but is never set or
        /// saved.
        /// </summary>
        public int[] heroLevel;
        /// <summary>
        /// Its length is the last SettingVar.dragonSize entry plus one, and it is used from index
        /// 0.
        /// </summary>
        public int[] nowHeroIndex;
        /// <summary>
        /// Has 16 entries, indexed 0 to 15, once allocated.
        /// </summary>
        public bool[] isNew;
        /// <summary>
        /// A fresh object starts castleLevel at 1, while the other ints start at 0.
        /// </summary>
        public int castleLevel = 1;
    }
    public DBUser dbUser = new DBUser();

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            AfterAwake();
        }
        else
        {
            // A second instance removes only this component, not its GameObject, so the first one
            // stays in Instance.
            DestroyImmediate(this);
        }
    }

    /// <summary>
    /// Resets every field to its default and writes each one to storage, overwriting any saved
    /// progress. SettingVar.humanCount, dragonCount and dragonSize must already hold their final
    /// values, because they set both the array sizes and how many keys are written.
    /// </summary>
    public void InitData()
    {
        dbUser.isRevisit = true;
        dbUser.isCompleteTutorial = false;
        dbUser.isBGMMute = false;
        dbUser.isEffectMute = false;
        dbUser.isBuyNoAds = false;
        dbUser.isBuyDoubleCoin = false;
        dbUser.isNormalClear = false;

        dbUser.visitCount = 0;
        dbUser.bestWave = 1;
        dbUser.nowCoin = 0;
        dbUser.dragonLevel = 0;
        dbUser.castleLevel = 1;
        dbUser.isNew = new bool[16];
        // Entry 0 keeps the C# default of false, which matches the value given to the other
        // entries.
        for (int i = 1; i < dbUser.isNew.Length; i++)
            dbUser.isNew[i] = false;
        // Each hero from index 1 starts at level 1, and index 0 stays 0.
        dbUser.heroLevel = new int[SettingVar.humanCount+1];
        for (int i = 1; i < dbUser.heroLevel.Length; i++)
            dbUser.heroLevel[i] = 1;
        dbUser.nowHeroIndex = new int[SettingVar.dragonSize[SettingVar.dragonCount-1]+1];
        for (int i = 0; i < dbUser.nowHeroIndex.Length; i++)
            dbUser.nowHeroIndex[i] = 0;
        
        ObscuredPrefs.SetBool("isRevisit", dbUser.isRevisit);
        ObscuredPrefs.SetBool("isCompleteTutorial", dbUser.isCompleteTutorial);
        ObscuredPrefs.SetBool("isBGMMute", dbUser.isBGMMute);
        ObscuredPrefs.SetBool("isEffectMute", dbUser.isEffectMute);
        ObscuredPrefs.SetBool("isBuyNoAds", dbUser.isBuyNoAds);
        ObscuredPrefs.SetBool("isBuyDoubleCoin", dbUser.isBuyDoubleCoin);
        ObscuredPrefs.SetBool("isNormalClear", dbUser.isNormalClear);

        ObscuredPrefs.SetInt("visitCount", dbUser.visitCount);
        ObscuredPrefs.SetInt("bestWave", dbUser.bestWave);
        ObscuredPrefs.SetInt("nowCoin", dbUser.nowCoin);
        ObscuredPrefs.SetInt("dragonLevel", dbUser.dragonLevel);
        ObscuredPrefs.SetInt("castleLevel", dbUser.castleLevel);
        // Keys run isNew0 to isNew15, heroLevel1 to heroLevel plus humanCount, and nowHeroIndex0
        // up to the last index.
        for (int i = 0; i < 16; i++)
            ObscuredPrefs.SetBool("isNew" + i, dbUser.isNew[i]);
        for (int i = 1; i < SettingVar.humanCount+1; i++)
            ObscuredPrefs.SetInt("heroLevel" + i, dbUser.heroLevel[i]);
        for (int i = 0; i < SettingVar.dragonSize[SettingVar.dragonCount-1]+1; i++)
            ObscuredPrefs.SetInt("nowHeroIndex" + i, dbUser.nowHeroIndex[i]);
    }

    /// <summary>
    /// Allocates new arrays at the current SettingVar sizes. If those sizes grew since the data was
    /// saved, the extra entries read keys that were never written and come back as the
    /// ObscuredPrefs defaults.
    /// </summary>
    public void LoadData()
    {
        dbUser.isRevisit = ObscuredPrefs.GetBool("isRevisit");
        dbUser.isCompleteTutorial = ObscuredPrefs.GetBool("isCompleteTutorial");
        dbUser.isBGMMute = ObscuredPrefs.GetBool("isBGMMute");
        dbUser.isEffectMute = ObscuredPrefs.GetBool("isEffectMute");
        dbUser.isBuyNoAds = ObscuredPrefs.GetBool("isBuyNoAds");
        dbUser.isBuyDoubleCoin = ObscuredPrefs.GetBool("isBuyDoubleCoin");
        dbUser.isNormalClear = ObscuredPrefs.GetBool("isNormalClear");

        dbUser.visitCount = ObscuredPrefs.GetInt("visitCount");
        dbUser.bestWave = ObscuredPrefs.GetInt("bestWave");
        dbUser.nowCoin = ObscuredPrefs.GetInt("nowCoin");
        dbUser.dragonLevel = ObscuredPrefs.GetInt("dragonLevel");
        dbUser.castleLevel = ObscuredPrefs.GetInt("castleLevel");
        dbUser.isNew = new bool[16];
        for (int i = 0; i < 16; i++)
            dbUser.isNew[i] = ObscuredPrefs.GetBool("isNew" + i);
        dbUser.heroLevel = new int[SettingVar.humanCount + 1];
        for (int i = 1; i < SettingVar.humanCount+1; i++)
            dbUser.heroLevel[i] = ObscuredPrefs.GetInt("heroLevel" + i);
        dbUser.nowHeroIndex = new int[SettingVar.dragonSize[SettingVar.dragonCount-1] + 1];
        for (int i = 0; i < dbUser.nowHeroIndex.Length; i++)
            dbUser.nowHeroIndex[i] = ObscuredPrefs.GetInt("nowHeroIndex" + i);
    }

    void AfterAwake()
    {
    }
    #region event
    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_IS_BGM_MUTE,         OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE,      OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS,    OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_VISIT_COUNT,      OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_NOW_COIN,         OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_DRAGON_LEVEL,     OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL,       OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_DOUBLE_COIN, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_CASTLE_LEVEL, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_BEST_WAVE, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_NOW_HERO_INDEX, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_IS_NORMAL_CLEAR, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_IS_NEW, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.UPDATE_DB_IS_COMPLETE_TUTORIAL, OnEvent);
    }
	/// <summary>
	/// The re-registration listener is added apart from the others so that, after a scene change,
	/// this component can still receive that event and add its other listeners again. OnUserLoad
	/// runs only here, so before Start dbUser holds only the DBUser field initializers.
	/// </summary>
	private void Start ()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, OnEvent);
        InitEventListener();
        OnUserLoad();
	}

    /// <summary>
    /// Each case casts param to the type its handler expects, so posting a value of another type,
    /// or null for a bool or int case, throws instead of updating.
    /// </summary>
    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER:
                OnInitEventListenerInManager();
                break;
            case EnumList.EVENT_TYPE.UPDATE_IS_BGM_MUTE:
                OnUpdateIsBGMMute((bool)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE:
                OnUpdateIsEffectMute((bool)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS:
                OnUpdateDbIsBuyNoAds((bool)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_VISIT_COUNT:
                // This case ignores param and adds one to the stored count.
                OnUpdateDbVisitCount();
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_BEST_WAVE:
                OnUpdateDbBestWave((int)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_NOW_COIN:
                OnUpdateDbNowCoin((int)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_DRAGON_LEVEL:
                OnUpdateDbDragonLevel((int)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_CASTLE_LEVEL:
                OnUpdateDbCastleLevel((int)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_HERO_LEVEL:
                OnUpdateDbHeroLevel((KeyValue)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_IS_BUY_DOUBLE_COIN:
                OnUpdateDbIsBuyDoubleCoin((bool)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_IS_NORMAL_CLEAR:
                OnUpdateDbIsNormalClear((bool)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_NOW_HERO_INDEX:
                OnUpdateDbNowHeroIndex((KeyValue)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_IS_NEW:
                OnUpdateDbIsNew((IsNew)param);
                break;
            case EnumList.EVENT_TYPE.UPDATE_DB_IS_COMPLETE_TUTORIAL:
                OnUpdateDbIsCompleteTutorial((bool)param);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Runs after a scene change has cleared listeners, and adds the update listeners back.
    /// </summary>
    private void OnInitEventListenerInManager()
    {
        InitEventListener();
    }
    private void OnUpdateDbIsCompleteTutorial(bool isComplete)
    {
        dbUser.isCompleteTutorial = isComplete;
        ObscuredPrefs.SetBool("isCompleteTutorial", dbUser.isCompleteTutorial);
    }
    private void OnUpdateIsBGMMute(bool isMute)
    {
        // The sound manager applies the mute before the flag is stored; the first argument is true
        // here and false in the effect handler.
        M_SoundManager.Instance.MuteControl(true, isMute);
        dbUser.isBGMMute = isMute;
        ObscuredPrefs.SetBool("isBGMMute", dbUser.isBGMMute);
    }
    private void OnUpdateIsEffectMute(bool isMute)
    {
        M_SoundManager.Instance.MuteControl(false, isMute);
        dbUser.isEffectMute = isMute;
        ObscuredPrefs.SetBool("isEffectMute", dbUser.isEffectMute);
    }
    private void OnUpdateDbIsBuyNoAds(bool param)
    {
        dbUser.isBuyNoAds = param;
        ObscuredPrefs.SetBool("isBuyNoAds", dbUser.isBuyNoAds);
    }
    private void OnUpdateDbIsBuyDoubleCoin(bool param)
    {
        dbUser.isBuyDoubleCoin = param;
        ObscuredPrefs.SetBool("isBuyDoubleCoin", dbUser.isBuyDoubleCoin);
    }
    private void OnUpdateDbIsNormalClear(bool param)
    {
        dbUser.isNormalClear = param;
        ObscuredPrefs.SetBool("isNormalClear", dbUser.isNormalClear);
    }
    private void OnUpdateDbVisitCount()
    {
        dbUser.visitCount++;
        ObscuredPrefs.SetInt("visitCount", dbUser.visitCount);
    }

    private void OnUpdateDbBestWave(int param)
    {
        dbUser.bestWave = param;
        ObscuredPrefs.SetInt("bestWave", dbUser.bestWave);
    }
    private void OnUpdateDbNowCoin(int param)
    {
        dbUser.nowCoin = param;
        ObscuredPrefs.SetInt("nowCoin", dbUser.nowCoin);
    }
    private void OnUpdateDbDragonLevel(int param)
    {
        dbUser.dragonLevel = param;
        ObscuredPrefs.SetInt("dragonLevel", dbUser.dragonLevel);
    }
    private void OnUpdateDbCastleLevel(int param)
    {
        dbUser.castleLevel = param;
        ObscuredPrefs.SetInt("castleLevel", dbUser.castleLevel);
    }
    /// <summary>
    /// key must be 0 to 15; a key outside that range throws on the array write before the pref is
    /// saved, so storage stays unchanged.
    /// </summary>
    private void OnUpdateDbIsNew(IsNew param)
    {
        dbUser.isNew[param.key] = param.value;
        ObscuredPrefs.SetBool("isNew" + param.key, param.value);
    }
    /// <summary>
    /// key should be 1 to humanCount for LoadData to read it back; key 0 writes a heroLevel0 pref
    /// that LoadData never reads.
    /// </summary>
    private void OnUpdateDbHeroLevel(KeyValue param)
    {
        dbUser.heroLevel[param.key] = param.value;
        ObscuredPrefs.SetInt("heroLevel" + param.key, param.value);
    }
    /// <summary>
    /// key must be below nowHeroIndex.Length, or the array write throws before anything is saved.
    /// </summary>
    private void OnUpdateDbNowHeroIndex(KeyValue param)
    {
        dbUser.nowHeroIndex[param.key] = param.value;
        ObscuredPrefs.SetInt("nowHeroIndex" + param.key, param.value);
    }
    #endregion

    /// <summary>
    /// A stored isRevisit of false, set on first run or by SetFormat, wipes progress and writes the
    /// defaults again before reading them back.
    /// </summary>
    void OnUserLoad()
    {
        if (ObscuredPrefs.GetBool("isRevisit"))
        {
            LoadData();
        }
        else
        {
            // A fresh object drops the old arrays before InitData allocates new ones.
            dbUser = new DBUser();
            InitData();
            // Reads back what InitData just wrote, so both branches end with dbUser filled from
            // storage.
            LoadData();
        }
    }

    /// <summary>
    /// Only sets the flag in storage. The wipe happens at the next OnUserLoad, which only Start
    /// calls, so the current dbUser and the other prefs are untouched until then.
    /// </summary>
    void SetFormat()
    {
        ObscuredPrefs.SetBool("isRevisit", false);
    }

    public void StartForce()
    {
        // The public way for other code to reach SetFormat.
        SetFormat();
    }
}
