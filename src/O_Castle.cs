/*
 * Tracks the egg's hit points, draws them on a UI gauge and a tint, and ends the game when they
 * run out. STAGE_START sets the maximum from the castle level and fades the gauge in; STAGE_CLEAR
 * fades it out and refills HP. Damage arrives through OnHitEgg from EnemyAttack triggers and
 * HIT_EGG events, and heals come from EGG_HEAL_ITEM and the egg-heal item. Each update refreshes
 * the fill, the HP text, a red tint below half HP and warning sprites below a quarter. At zero HP
 * GameOver freezes play, sinks the egg and posts GAME_OVER.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using ZennoVia;
using UnityEngine.UI;
using EZObjectPools;
public class O_Castle : MonoBehaviour {
    public GameObject warnCover;
    public EZObjectPool healItemPool;
    public EZObjectPool healHeroPool;
    public SpriteRenderer back;
    Transform trans;
    Vector3 firstPos;//섰을때 위치
    Transform castleImage;
    public Text castleHpText, castleText;


    public float hpGaugeValue;//현재 체력
    float hpGaugeMax;//최대 체력
    /// <summary>
    /// Set in StageStart to 1 / hpGaugeMax; HP times this gives the 0 to 1 gauge fill.
    /// </summary>
    float hpGaugeRate;//비례
    public GameObject hpGaugeBackObject, hpGaugeFrontObject;
    /// <summary>
    /// The front show image is child 0 of the front gauge object and is always filled 0.04 less
    /// than the front image.
    /// </summary>
    Image hpGaugeBackImage, hpGaugeFrontImage, hpGaugeFrontImageShow;
    public Sprite hpSpriteShow, hpSpriteFront, hpSpriteWarnShow, hpSpriteWarnFront;
    //콜라이더
    BoxCollider2D col;

    SpriteRenderer castleRenderer;
    /// <summary>
    /// Half and a quarter of max HP, set in StageStart; they stay 0 until then.
    /// </summary>
    float halfMaxHp, warnHp;
    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null) {
        switch (eventType) {
            case EnumList.EVENT_TYPE.HIT_EGG:
                // HIT_EGG and EGG_HEAL_ITEM payloads must be boxed ints.
                OnHitEgg((int)param);
                break;
            case EnumList.EVENT_TYPE.STAGE_START:
                OnStageStart();
                break;
            case EnumList.EVENT_TYPE.STAGE_CLEAR:
                OnStageClear();
                break;
            case EnumList.EVENT_TYPE.GET_ITEM:
                // GET_ITEM payloads must be boxed ItemType values.
                OnGetItem((ItemType)param);
                break;
            case EnumList.EVENT_TYPE.EGG_HEAL_ITEM:
                OnEggHealItem((int)param);
                break;
        }
    }

    void InitEventListener() {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.HIT_EGG, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.STAGE_CLEAR, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.STAGE_START, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.GET_ITEM, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.EGG_HEAL_ITEM, OnEvent);
    }
    void OnGetItem(ItemType param) {
        if (param == ItemType.ITEM_6_EGG_HEAL) {
            // Only the egg-heal item acts here; other item types are ignored.
            OnEggHealItem((int)(hpGaugeMax * 0.2f));
        }
    }
    void Start() {
        castleRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();

        col = GetComponent<BoxCollider2D>();
        InitEventListener();
        trans = transform;
        castleImage = trans.GetChild(0);
        firstPos = castleImage.position;


        hpGaugeBackImage = hpGaugeBackObject.GetComponent<Image>();
        hpGaugeFrontImage = hpGaugeFrontObject.GetComponent<Image>();
        hpGaugeFrontImageShow = hpGaugeFrontObject.transform.GetChild(0).GetComponent<Image>();
        // The gauge and texts start transparent and the gauge object inactive until StageStart
        // fades them in.
        hpGaugeBackImage.DOFade(0f, 0f);
        hpGaugeFrontImage.DOFade(0f, 0f);
        castleHpText.DOFade(0f, 0f);
        castleText.DOFade(0f, 0f);
        hpGaugeBackObject.SetActive(false);

        //크기조정
        Vector3 tmpBox1 = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
        Vector3 tmpBox2 = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        // Width and height of the visible world area, taken from the screen's corner points.
        float width = tmpBox2.x - tmpBox1.x;
        float height = tmpBox2.y - tmpBox1.y;
        var tmpWidth = trans.GetChild(0).GetComponent<SpriteRenderer>().bounds.size;
        // Scales the egg image uniformly to 1.3 screen widths: with a view 6 units wide and a
        // sprite 4 units wide, the scale is 6 × 1.3 / 4 = 1.95.
        trans.GetChild(0).localScale = new Vector3(width * 1.3f / tmpWidth.x, width * 1.3f / tmpWidth.x, 1f);
        // Read after scaling, so the collider matches the enlarged sprite and sits over the
        // image's offset.
        col.size = trans.GetChild(0).GetComponent<SpriteRenderer>().bounds.size;
        col.offset = trans.GetChild(0).localPosition;

        var tmpWidthBack = back.bounds.size;
        // The backdrop gets the same treatment at 1.5 screen widths.
        back.transform.localScale = new Vector3(width * 1.5f / tmpWidthBack.x, width * 1.5f / tmpWidthBack.x, 1f);
    }

    void OnStageStart() {
        StartCoroutine(StageStart());
    }
    public IEnumerator StageStart() {
        // Max HP grows by castleRiseHp per level above 1: a start of 1000, a rise of 100 and level
        // 3 give 1200, so hpGaugeRate is 1/1200.
        hpGaugeMax = SettingVar.castleStartHp + (M_DataManager.Instance.dbUser.castleLevel - 1) * SettingVar.castleRiseHp;
        hpGaugeValue = hpGaugeMax;
        hpGaugeRate = 1f / hpGaugeMax;
        // HP is ready at once; only the gauge's appearance waits for the start intro.
        yield return new WaitForSeconds(SettingVar.gameStartShowTime);
        hpGaugeBackObject.SetActive(true);
        hpGaugeBackImage.DOFade(1f, 0.2f);
        hpGaugeFrontImage.DOFade(1f, 0.2f);
        castleHpText.DOFade(1f, 0.2f);
        castleText.DOFade(1f, 0.2f);
        castleHpText.text = "HP: " + (int)hpGaugeValue + " / " + (int)hpGaugeMax;
        hpGaugeFrontImage.fillAmount = hpGaugeValue * hpGaugeRate;
        hpGaugeFrontImageShow.fillAmount = hpGaugeValue * hpGaugeRate - 0.04f;

        halfMaxHp = hpGaugeMax * 0.5f;
        warnHp = hpGaugeMax * 0.25f;
    }
    void OnStageClear() {
        castleHpText.DOFade(0f, 0.2f);
        castleText.DOFade(0f, 0.2f);
        hpGaugeBackImage.DOFade(0f, 0.2f);
        // With a single loop, OnStepComplete fires once at the end of the fade, so HP refills
        // before the gauge object is deactivated.
        hpGaugeFrontImage.DOFade(0f, 0.2f).OnStepComplete(() => {
            FullHeal();
        }).OnComplete(() => {
            hpGaugeBackObject.SetActive(false);
        });
    }

    void FullHeal() {
        M_SoundManager.Instance.item_heal.Play();
        // Resetting scale before killing the old punch keeps repeated punches from stacking on a
        // half-scaled transform.
        trans.localScale = Vector3.one;
        DOTween.Kill(trans);
        trans.DOPunchScale(Vector3.one * 0.1f, 0.5f, 1, 1f);
        hpGaugeValue = hpGaugeMax;
        hpGaugeFrontImage.fillAmount = hpGaugeValue * hpGaugeRate;
        hpGaugeFrontImageShow.fillAmount = hpGaugeValue * hpGaugeRate - 0.04f;
        castleHpText.text = "HP: " + (int)hpGaugeValue + " / " + (int)hpGaugeMax;
        if (hpGaugeValue < halfMaxHp) {
            // Below half HP, green and blue fall with HP: at max 1000, 250 HP gives 250 / 500 =
            // 0.5 and a colour of (1, 0.5, 0.5); at 0 HP the egg is pure red.
            float tmp = hpGaugeValue / halfMaxHp;
            castleRenderer.color = new Color(1f, tmp, tmp);
        } else {
            castleRenderer.color = Color.white;
        }
        if (hpGaugeValue < warnHp) {
            warnCover.SetActive(true);
            hpGaugeFrontImage.sprite = hpSpriteWarnFront;
            hpGaugeFrontImageShow.sprite = hpSpriteWarnShow;
        } else {
            warnCover.SetActive(false);
            hpGaugeFrontImage.sprite = hpSpriteFront;
            hpGaugeFrontImageShow.sprite = hpSpriteShow;
        }
    }

    void OnTriggerEnter2D(Collider2D col) {
        if (col.tag.Equals("EnemyAttack")) {
            // The payload is the attack's world position. The arrow's power becomes the damage,
            // and the arrow object is switched off so it cannot trigger again.
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CREATE_PARTICLE, this, col.transform.position);
            OnHitEgg(col.GetComponent<O_Arrow>().power);
            col.gameObject.SetActive(false);
            DOTween.Kill(castleImage);
            castleImage.position = firstPos;
            castleImage.DOShakePosition(0.1f, new Vector3(0.1f, 0.1f, 0f), 3, 10f, false, true);
        }
    }

    void OnEggHealItem(int healAmount) {
        M_SoundManager.Instance.item_heal.Play();
        trans.localScale = Vector3.one;
        DOTween.Kill(trans);
        trans.DOPunchScale(Vector3.one * 0.1f, 0.5f, 1, 1f);
        // Adds SettingVar.itemHealAmount of max HP, truncated to an int, so 0.2 of 1200 adds 240;
        // the sum is then capped at max.
        hpGaugeValue += (int)(hpGaugeMax * SettingVar.itemHealAmount);
        if (hpGaugeValue > hpGaugeMax) {
            hpGaugeValue = hpGaugeMax;
        }
        hpGaugeFrontImage.fillAmount = hpGaugeValue * hpGaugeRate;
        hpGaugeFrontImageShow.fillAmount = hpGaugeValue * hpGaugeRate - 0.04f;
        healItemPool.TryGetNextObject(healItemPool.transform.position, Quaternion.identity);
        castleHpText.text = "HP: " + (int)hpGaugeValue + " / " + (int)hpGaugeMax;
        if (hpGaugeValue < halfMaxHp) {
            float tmp = hpGaugeValue / halfMaxHp;
            castleRenderer.color = new Color(1f, tmp, tmp);
        } else {
            castleRenderer.color = Color.white;
        }
        if (hpGaugeValue < warnHp) {
            warnCover.SetActive(true);
            hpGaugeFrontImage.sprite = hpSpriteWarnFront;
            hpGaugeFrontImageShow.sprite = hpSpriteWarnShow;
        } else {
            warnCover.SetActive(false);
            hpGaugeFrontImage.sprite = hpSpriteFront;
            hpGaugeFrontImageShow.sprite = hpSpriteShow;
        }
    }

    public void OnHitEgg(int damage) {
        // A broken egg takes no more hits, so GameOver starts once.
        if (hpGaugeValue <= 0f) {
            return;
        }
        // Killing the previous flash restarts it, so the gauge turns red now and back to white
        // after 0.05 s.
        DOTween.Kill(hpGaugeFrontImage);
        hpGaugeFrontImage.color = Color.red;
        hpGaugeFrontImage.DOColor(Color.red, 0.05f).OnComplete(() => {
            hpGaugeFrontImage.color = Color.white;
        });
        DOTween.Kill(castleImage);
        castleImage.position = firstPos;
        castleImage.DOShakePosition(0.1f, new Vector3(0.1f, 0.1f, 0f), 3, 10f, false, true);
        M_SoundManager.Instance.castle_damage.Play();
        hpGaugeValue -= damage;
        // A negative damage heals, and this cap keeps such a heal at max.
        if (hpGaugeValue > hpGaugeMax) {
            hpGaugeValue = hpGaugeMax;
        }
        hpGaugeFrontImage.fillAmount = hpGaugeValue * hpGaugeRate;
        hpGaugeFrontImageShow.fillAmount = hpGaugeValue * hpGaugeRate - 0.04f;

        // HP is clamped to 0 for the text and tint.
        if (hpGaugeValue <= 0f) {
            hpGaugeValue = 0f;
            // For example, 100 HP hit for 150 reaches -50, is set to 0 and ends the game;
            // GAME_OVER_MOVE_FINISH goes out before the coroutine starts.
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GAME_OVER_MOVE_FINISH, this, null);
            StartCoroutine(GameOver());
        } else if (hpGaugeValue < warnHp) {
            warnCover.SetActive(true);
            hpGaugeFrontImage.sprite = hpSpriteWarnFront;
            hpGaugeFrontImageShow.sprite = hpSpriteWarnShow;
        } else {
            warnCover.SetActive(false);
            hpGaugeFrontImage.sprite = hpSpriteFront;
            hpGaugeFrontImageShow.sprite = hpSpriteShow;
        }
        castleHpText.text = "HP: " + (int)hpGaugeValue + " / " + (int)hpGaugeMax;

        if (hpGaugeValue < halfMaxHp) {
            float tmp = hpGaugeValue / halfMaxHp;
            castleRenderer.color = new Color(1f, tmp, tmp);
        } else {
            castleRenderer.color = Color.white;
        }
    }
    public IEnumerator GameOver() {
        // With time scale 0, scaled waits and tweens stop, so the waits here are realtime and the
        // tweens use SetUpdate(true) to run on unscaled time.
        Time.timeScale = 0f;
        yield return new WaitForSecondsRealtime(0.1f);
        M_SoundManager.Instance.castle_break.Play();
        DOTween.Kill(castleImage);
        castleImage.DOShakePosition(3f, new Vector3(0.2f, 0.2f, 0f), 40, 40f, false, false).SetUpdate(true);
        DOTween.Kill(trans);
        // Over 3 s the egg shakes and sinks 5 units; GAME_OVER with false is posted 0.6 s of real
        // time after the call.
        trans.DOMoveY(trans.position.y - 5f, 3f).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.5f);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.GAME_OVER, this, false);
    }
}
