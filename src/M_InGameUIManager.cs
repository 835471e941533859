/*
 * Runs the in-game UI of a wave-defence game: the between-waves store where heroes are dragged
 * onto dragon seats and heroes, the dragon and the castle are upgraded; the wave bar and kill
 * count during play; the result, pause, exit and sound popups; and a five-step tutorial. Saved
 * progress is read from M_DataManager.dbUser. Coin, level, seat and flag changes are posted
 * through M_EventManager, whose notifications come back in through OnEvent. Seats are 1-based in
 * socketList, with 0 meaning empty, but 0-based in the seat image arrays. Popups that stop
 * Time.timeScale animate with unscaled tweens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ZennoVia;
using ZennoVia.EnumList;
using DG.Tweening;

using System;

/// <summary>
/// MonoBehaviour for the in-game UI. Implementing IEventListener lets M_EventManager deliver the
/// registered notifications to OnEvent.
/// </summary>
public class M_InGameUIManager : MonoBehaviour, IEventListener
{

    /// <summary>
    /// Pointer-enter handler for a seat, where tmpDragonIndex is 1-based. It only acts while a hero
    /// is being dragged (nowPickHuman not 0). It shrinks the seat outline back to normal, records
    /// the seat as the drop target, hides the floating drag image and previews the dragged hero in
    /// the seat by popping that seat's image from scale 0 to 1. The seat's previous sprite is
    /// overwritten here; ExitHumanInDragon puts it back from socketList when the pointer leaves an
    /// occupied seat.
    /// </summary>
    public void EnterHumanInDragon(int tmpDragonIndex)
    {
        if (nowPickHuman != 0)
        {
            ControlScaleSeatImage(tmpDragonIndex, false);

            nowEnterDragonIndex = tmpDragonIndex;

            // DOKill stops any earlier scale tween on the drag image first, so two scale tweens
            // never run on the same transform at once.
            nowPickObjTrans.DOKill();
            nowPickObjTrans.DOScale(0, 0.1f).SetEase(Ease.InBack).OnComplete(() => nowPickObjTrans.gameObject.SetActive(false));

            // Seat images are 0-based while seats are 1-based, so seat 1 uses
            // nowDragonHumanImage[0]. Scale is zeroed before enabling so the image does not appear
            // at full size before the pop-in tween starts.
            nowDragonHumanImage[tmpDragonIndex - 1].transform.localScale = Vector3.zero;
            nowDragonHumanImage[tmpDragonIndex - 1].enabled = true;
            nowDragonHumanImage[tmpDragonIndex - 1].transform.DOKill();
            nowDragonHumanImage[tmpDragonIndex - 1].transform.DOScale(1, 0.1f).SetEase(Ease.OutBack);
            nowDragonHumanImage[tmpDragonIndex - 1].sprite = humanSpriteList[nowPickHuman];
            nowDragonHumanImage[tmpDragonIndex - 1].SetNativeSize();

        }

    }

    /// <summary>
    /// Pointer-exit handler for a seat. While a hero is dragged, it re-highlights the seat, undoes
    /// what EnterHumanInDragon or ClickHumanInDragon did to the seat image, and then clears the
    /// drop target. isClickDragonInHero is reset even when nothing is being dragged.
    /// </summary>
    public void ExitHumanInDragon(int tmpDragonIndex)
    {
        if (nowPickHuman != 0)
        {
            ControlScaleSeatImage(tmpDragonIndex, true);

            // isClickDragonInHero is true only between ClickHumanInDragon and the first exit after
            // it. The hero was just lifted out of this seat, so the seat image is simply hidden
            // while the drag image carries the hero.
            if (isClickDragonInHero.Equals(true))
            {
                nowDragonHumanImage[tmpDragonIndex - 1].enabled = false;

            }

            else
            {

                // Two cases leave the seat visually empty: leaving the seat the drag started from
                // (firstClickDragonIndex), or leaving a seat whose socketList entry is 0. The drag
                // image grows back to its 1.8 drag scale, and the previewed hero shrinks away; it
                // is disabled only when the shrink completes.
                if (tmpDragonIndex.Equals(firstClickDragonIndex) || socketList[tmpDragonIndex].Equals(0))
                {
                    nowPickObjTrans.localScale = Vector3.zero;
                    nowPickObjTrans.gameObject.SetActive(true);
                    nowPickObjTrans.DOKill();
                    nowPickObjTrans.DOScale(1.8f, 0.1f).SetEase(Ease.OutBack);


                    nowDragonHumanImage[tmpDragonIndex - 1].transform.localScale = Vector3.one;
                    nowDragonHumanImage[tmpDragonIndex - 1].transform.DOKill();
                    nowDragonHumanImage[tmpDragonIndex - 1].transform.DOScale(0, 0.1f).SetEase(Ease.InBack).OnComplete(() => nowDragonHumanImage[tmpDragonIndex - 1].enabled = false);
                }
                else
                {
                    // Otherwise the seat holds another hero, so the preview is replaced by that
                    // hero's sprite again. The sprite is read from socketList at
                    // nowEnterDragonIndex, the seat last entered. The check for -1 skips the
                    // restore when no enter was recorded.
                    if (nowEnterDragonIndex != -1)
                    {
                        nowPickObjTrans.localScale = Vector3.zero;
                        nowPickObjTrans.gameObject.SetActive(true);
                        nowPickObjTrans.DOKill();
                        nowPickObjTrans.DOScale(1.8f, 0.1f).SetEase(Ease.OutBack);

                        nowDragonHumanImage[tmpDragonIndex - 1].transform.localScale = Vector3.zero;
                        nowDragonHumanImage[tmpDragonIndex - 1].sprite = humanSpriteList[socketList[nowEnterDragonIndex]];
                        nowDragonHumanImage[tmpDragonIndex - 1].SetNativeSize();

                        nowDragonHumanImage[tmpDragonIndex - 1].transform.DOKill();
                        nowDragonHumanImage[tmpDragonIndex - 1].transform.DOScale(1, 0.1f).SetEase(Ease.OutBack);
                    }
                }
            }

            // Clearing the drop target means a later release outside every seat, through
            // ClickPickHuman(0) or PointUpDragon, places nothing.
            nowEnterDragonIndex = -1;
        }

        isClickDragonInHero = false;
    }

    /// <summary>
    /// Pointer-down on a seat lifts its hero out to start a drag from the seat; an empty seat
    /// (socketList entry 0) is ignored. The hero index goes into nowPickHuman, and the seat becomes
    /// both firstClickDragonIndex and nowEnterDragonIndex, so releasing over the same seat without
    /// leaving it puts the hero back. The seat image is hidden, and the drag image is given the
    /// hero's sprite and placed at the pointer. Every empty seat is enlarged as a target, and the
    /// dragon back image darkens.
    /// </summary>
    public void ClickHumanInDragon(int tmpDragonIndex)
    {
        if (socketList[tmpDragonIndex] != 0)
        {

            M_SoundManager.Instance.click_hero.Play();
            ControlScaleSeatImage(-1, true);
            ActiveDragonBackImage(dragonLevel, false);

            isClickDragonInHero = true;
            firstClickDragonIndex = tmpDragonIndex;
            nowEnterDragonIndex = tmpDragonIndex;
            nowPickObjTrans.localScale =  Vector3.one * 1.8f;
            nowPickObjTrans.gameObject.SetActive(true);
            nowPickObjTrans.DOKill();
            // DOPunchScale briefly bulges the image by 0.3 around its 1.8 scale instead of growing
            // it from zero, since the hero is already at full drag size.
            nowPickObjTrans.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.1f, 1, 1);
            nowDragonHumanImage[tmpDragonIndex - 1].enabled = false;

            nowPickHuman = socketList[tmpDragonIndex];

            nowPickObjTrans.position = Input.mousePosition;
            nowPickObjTrans.GetComponent<Image>().sprite = humanSpriteList[socketList[tmpDragonIndex]];
            nowPickObjTrans.GetComponent<Image>().SetNativeSize();
            nowPickObjTrans.gameObject.SetActive(true);

        }
    }

    /// <summary>
    /// Shows (true) or hides the marker on a hero's card, which is the card image's child at index
    /// 1; the index follows the heroSelectImage order. Index 0 stands for an empty seat and is
    /// ignored, so callers can pass socketList entries directly.
    /// </summary>
    public void EquipHero(int tmpHeroIndex, bool isActive)
    {
        if (tmpHeroIndex != 0)
        {
            heroSelectImage[tmpHeroIndex].transform.GetChild(1).gameObject.SetActive(isActive);
        }
    }

    /// <summary>
    /// Handles both ends of a drag that starts on a hero card. A nonzero tmpIndex is a pointer-down
    /// on that card and starts the drag; 0 is the release. On release over a seat, the seat's
    /// previous hero is freed and unmarked, the dragged hero takes the seat, both change events are
    /// posted, and the dragged hero's card is dimmed and marked. On release elsewhere, the card is
    /// lit again and the drag image shrinks away. nowPickHuman is set to tmpIndex last, so a
    /// release clears the drag.
    /// </summary>
    public void ClickPickHuman(int tmpIndex)
    {
        if (tmpIndex.Equals(0))
        {
            ControlScaleSeatImage(-1, false);
            ActiveDragonBackImage(dragonLevel, true);

            if (nowEnterDragonIndex != -1)
            {
                M_SoundManager.Instance.click_hero.Play();

                // Order matters here: the displaced hero has to be freed before socketList is
                // overwritten, because its index is read from the same slot. Example: seat 2 holds
                // hero 7 and hero 3 is dropped on it. Hero 7's card is re-enabled and unmarked,
                // socketList[2] becomes 3, and then hero 3's card is dimmed and marked.
                CheckRepeat(socketList[nowEnterDragonIndex], true);
                EquipHero(socketList[nowEnterDragonIndex], false);

                socketList[nowEnterDragonIndex] = nowPickHuman;

                // CHANGE_HUMAN and UPDATE_DB_NOW_HERO_INDEX both carry the seat number and the
                // hero index, with 0 meaning empty; the same pair is posted wherever a drop
                // changes a seat.
                M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_HUMAN, this, new ChangeHumanStruct(nowEnterDragonIndex, nowPickHuman));
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_NOW_HERO_INDEX, this, new KeyValue(nowEnterDragonIndex, nowPickHuman));

                CheckRepeat(nowPickHuman, false);
                EquipHero(nowPickHuman, true);


                nowEnterDragonIndex = -1;

                nowPickObjTrans.gameObject.SetActive(false);

                // During the tutorial, each drop onto a seat advances it by one step through
                // ClickTutorial.
                if (isTutorial)
                {
                    ClickTutorial();
                }
       
            }
            else
            {
                // Releasing outside a seat: the card dimmed at pointer-down is lit again, because
                // the hero never got seated.
                ControlDragImageColor(nowPickHuman, true);
                nowPickObjTrans.localScale =  Vector3.one;
                nowPickObjTrans.DOKill();
                nowPickObjTrans.DOScale(0, 0.1f).SetEase(Ease.InBack).OnComplete(() => nowPickObjTrans.gameObject.SetActive(false));
            }

        }
        else
        {
            M_SoundManager.Instance.click_hero.Play();
            ControlScaleSeatImage(-1, true);
            ActiveDragonBackImage(dragonLevel, false);

            // The source card is dimmed for the length of the drag. Only its colours change; its
            // drag trigger stays enabled.
            ControlDragImageColor(tmpIndex, false);

            nowPickObjTrans.localScale = Vector3.zero;
            nowPickObjTrans.gameObject.SetActive(true);
            nowPickObjTrans.DOKill();
            nowPickObjTrans.DOScale(1.8f, 0.1f).SetEase(Ease.OutBack);

            nowPickObjTrans.position = Input.mousePosition;
            nowPickObjTrans.GetComponent<Image>().sprite = humanSpriteList[tmpIndex];
            nowPickObjTrans.GetComponent<Image>().SetNativeSize();
            nowPickObjTrans.gameObject.SetActive(true);
        }
        nowPickHuman = tmpIndex;
    }

    /// <summary>
    /// Release handler for a drag that began in a seat through ClickHumanInDragon; tmpDragonIndex
    /// is the seat the hero was lifted from. The source seat is always emptied first and its hero
    /// freed. If the pointer is over a seat, the carried hero is placed there, freeing whatever
    /// hero that seat held. Example: hero 5 lifted from seat 1 and dropped on seat 3, which holds
    /// hero 9, leaves seat 1 empty, puts hero 5 in seat 3 and makes hero 9's card draggable again.
    /// Released outside every seat, the hero leaves the dragon.
    /// </summary>
    public void PointUpDragon(int tmpDragonIndex)
    {
        ControlScaleSeatImage(-1, false);

        ActiveDragonBackImage(dragonLevel, true);

        nowPickObjTrans.localScale = Vector3.one;
        nowPickObjTrans.gameObject.transform.DOKill();
        nowPickObjTrans.DOScale(0, 0.1f).SetEase(Ease.InBack).OnComplete(() => nowPickObjTrans.gameObject.SetActive(false));

        CheckRepeat(socketList[tmpDragonIndex], true);
        EquipHero(socketList[tmpDragonIndex], false);

        socketList[tmpDragonIndex] = 0;

        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_HUMAN, this, new ChangeHumanStruct(tmpDragonIndex, 0));
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_NOW_HERO_INDEX, this, new KeyValue(tmpDragonIndex, 0));

        if (nowEnterDragonIndex != -1)
        {
            M_SoundManager.Instance.click_hero.Play();
            // A drop back onto the source seat re-enables the image that ClickHumanInDragon
            // disabled when the hero was lifted.
            if (nowEnterDragonIndex.Equals(tmpDragonIndex))
            {
                nowDragonHumanImage[tmpDragonIndex - 1].enabled = true;
            }

            // socketList[tmpDragonIndex] was already set to 0 above, so on a same-seat drop these
            // two calls see 0 and do nothing.
            CheckRepeat(socketList[nowEnterDragonIndex], true);
            EquipHero(socketList[nowEnterDragonIndex], false);

            socketList[nowEnterDragonIndex] = nowPickHuman;

            M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_HUMAN, this, new ChangeHumanStruct(nowEnterDragonIndex, nowPickHuman));
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_NOW_HERO_INDEX, this, new KeyValue(nowEnterDragonIndex, nowPickHuman));


            CheckRepeat(nowPickHuman, false);
            EquipHero(nowPickHuman, true);

            nowEnterDragonIndex = -1;
        }

        nowPickHuman = 0;

        firstClickDragonIndex = -1;
    }

    /// <summary>
    /// Scales seat outlines with a 0.2 s tween: 1.2 marks a seat as a drop target and 1 is normal.
    /// seatIndex -1 means all seats. With isActive true, only seats whose socketList entry is 0
    /// grow, so occupied seats are not offered; with false, every seat is reset. Any other
    /// seatIndex is 1-based and touches just that seat, whatever it holds.
    /// </summary>
    private void ControlScaleSeatImage(int seatIndex, bool isActive)
    {
        if (seatIndex == -1)
        {
            if (isActive)
            {
                for (int i = 0; i < nowSeatImage.Length; i++)
                {
                    // nowSeatImage is 0-based and socketList is 1-based, so seat image i belongs
                    // to socketList[i + 1].
                    if (socketList[i + 1].Equals(0))
                    {
                        nowSeatImage[i].transform.DOKill();
                        nowSeatImage[i].transform.DOScale(1.2f, 0.2f).SetEase(Ease.OutBack);
                    }
                }
            }
            else
            {
                for (int i = 0; i < nowSeatImage.Length; i++)
                {
                    nowSeatImage[i].transform.DOKill();
                    nowSeatImage[i].transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
                }
            }
        }
        else
        {
            if (isActive)
            {
                nowSeatImage[seatIndex - 1].transform.DOKill();
                nowSeatImage[seatIndex - 1].transform.DOScale(1.2f, 0.2f).SetEase(Ease.OutBack);
            }
            else
            {
                nowSeatImage[seatIndex - 1].transform.DOKill();
                nowSeatImage[seatIndex - 1].transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
            }
        }

    }

    /// <summary>
    /// Pops the storeRestore transform in (scale to 1) or out (scale to 0, then deactivated). The
    /// object is activated before its grow tween so the tween is visible. InAppSelectPanelActive
    /// calls it when the in-app tab opens and closes.
    /// </summary>
    private void ActiveControlStoreRestore(bool isActive)
    {
        if (isActive)
        {
            storeRestore.gameObject.SetActive(true);
            storeRestore.DOScale(1, 0.1f).SetEase(Ease.OutBack);
        }
        else
        {
            storeRestore.DOScale(0, 0.1f).SetEase(Ease.InBack).OnComplete(() => storeRestore.gameObject.SetActive(false));
        }
    }

    /// <summary>
    /// Opens or closes the popup shown when Start is pressed with every seat empty. Opening freezes
    /// the game with Time.timeScale 0, so the fade and scale tweens use SetUpdate(true) to run on
    /// unscaled time. Closing sets the time scale back to 1 and deactivates the panel once the fade
    /// ends.
    /// </summary>
    public void ClickNoOneControl(bool isActive)
    {

        if (isActive)
        {
            noOnePanel.SetActive(true);
            noOnePanel.GetComponent<Image>().DOFade(0.9f, 0.1f).SetUpdate(true).SetEase(Ease.OutBack);
            noOnePopUp.transform.DOScale(1.2f, 0.1f).SetUpdate(true).SetEase(Ease.OutBack);
            Time.timeScale = 0f;
            noOnePanel.SetActive(true);

        }
        else
        {
            noOnePopUp.transform.DOScale(0, 0.1f).SetUpdate(true).SetEase(Ease.InBack);
            noOnePanel.GetComponent<Image>().DOFade(0, 0.1f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(
                () => noOnePanel.SetActive(false));
            Time.timeScale = 1;
        }

    }

    #region InitEventListener
    /// <summary>
    /// Registers OnEvent with M_EventManager for each event type listed; Start calls this after the
    /// card arrays are built.
    /// </summary>
    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EVENT_TYPE.GAME_OVER, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.GAIN_COIN, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.GET_ITEM, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.STAGE_CLEAR_SEND_UI, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.RENEW_IN_APP_PANEL, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.BUY_DOUBLE_COIN_APPLY, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.VIDEO_REWARD, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.GAIN_SCORE, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.KILL_ENEMY, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.CLEAR_BOSS, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.CREATE_HORSE_RESPAWN_START, OnEvent);
        M_EventManager.Instance.AddListener(EVENT_TYPE.CLEAR_BOSS_AND_START, OnEvent);

    }
    #endregion

    #region Start, Update, OnDestroy
    /// <summary>
    /// Loads saved state and builds the store UI. Values from dbUser come first. Next, the wave-bar
    /// geometry is measured from scene positions, and the per-hero arrays are sized humanCount + 1,
    /// so heroes are 1-based and index 0 is unused. Card references are then gathered from
    /// heroViewPanel's children. Only after that are listeners registered, the store filled one
    /// frame later and socketList loaded from the saved seat assignments.
    /// </summary>
    private void Start()
    {
        Time.timeScale = 1f;

        isBuyDoubleCoin = M_DataManager.Instance.dbUser.isBuyDoubleCoin;
        isBuyNoAds = M_DataManager.Instance.dbUser.isBuyNoAds;

        heroLevel = M_DataManager.Instance.dbUser.heroLevel;
        nowCoin = M_DataManager.Instance.dbUser.nowCoin;
        dragonLevel = M_DataManager.Instance.dbUser.dragonLevel;
        castleLevel = M_DataManager.Instance.dbUser.castleLevel;

        bestWave = M_DataManager.Instance.dbUser.bestWave;

        // Wave-bar geometry: the left end is the bar's centre x minus half the distance between
        // the two pivots, and each wave moves the dot by that distance divided by waveCount.
        // Example: with pivots 600 units apart and waveCount 20, each wave is 30 units and a fill
        // step of 0.05. Wave 4 puts the dot 120 units right of the left end at fill 0.2.
        waveBarFrontLeft = waveBarFront.transform.GetComponent<RectTransform>().position.x - (waveBarPivot2.position.x - waveBarPivot1.position.x) * 0.5f;
        waveDotOneGap = (waveBarPivot2.position.x - waveBarPivot1.position.x) / SettingVar.waveCount;
        waveGaugeOneGap = 1f / SettingVar.waveCount;

        FadeControl(true);

        stage = 1;

        appearCoin = nowCoin;
        coinText.text = nowCoin.ToString();

        upgradeHeroButton = new Button[SettingVar.humanCount + 1];
        upgradeHeroCoinText = new Text[SettingVar.humanCount + 1];

        heroSelectImage = new Image[SettingVar.humanCount + 1];
        lockImage = new GameObject[SettingVar.humanCount + 1];

        dragHeroPanelButton = new EventTrigger[SettingVar.humanCount + 1];

        heroLevelText = new Text[SettingVar.humanCount + 1];
        heroAttackText = new Text[SettingVar.humanCount + 1];
        heroHpText = new Text[SettingVar.humanCount + 1];

        // Every hero image in every dragon panel's seat group (child 2) starts hidden.
        // ActiveDragonPanel later enables only those of the active dragon whose seats are
        // occupied.
        for (int i = 0; i < SettingVar.dragonCount; i++)
        {
            Transform tmpTrans = dragonPanelList[i].transform.GetChild(2);

            for (int a = 0; a < tmpTrans.childCount; a++)
            {
                tmpTrans.GetChild(a).GetComponent<Image>().enabled = false;
            }
            
        }

        // Card positions in heroViewPanel follow a different order from hero indices. Position i
        // maps to hero tmpIndex through i % 3 and i / 3: remainder 1 gives quotient + 1, remainder
        // 2 gives quotient + 7, and remainder 0 gives quotient + 12. Example: positions 1 to 6 map
        // to heroes 1, 7, 13, 2, 8 and 14, and position 18 maps to 18. RenewHero repeats the same
        // mapping.
        for (int i = 1; i < SettingVar.humanCount + 1; i++)
        {

            int remainder = i % 3;
            int quotient = i / 3;
            int tmpIndex = 0;

            switch (remainder)
            {

                case 1:
                    tmpIndex = quotient + 1;
                    break;
                case 2:
                    tmpIndex = 6 + quotient + 1;
                    break;
                case 0:
                    tmpIndex = 11 + quotient + 1;
                    break;

            }

            heroSelectImage[tmpIndex] = heroViewPanel.GetChild(i - 1).GetChild(0).GetComponent<Image>();

            dragHeroPanelButton[tmpIndex] = heroSelectImage[tmpIndex].GetComponent<EventTrigger>();

            upgradeHeroButton[tmpIndex] = heroViewPanel.GetChild(i - 1).GetChild(1).GetComponent<Button>();

            heroLevelText[tmpIndex] = heroViewPanel.GetChild(i - 1).GetChild(0).GetChild(2).GetChild(0).GetComponent<Text>();
            heroAttackText[tmpIndex] = heroViewPanel.GetChild(i - 1).GetChild(2).GetChild(1).GetComponent<Text>();
            heroHpText[tmpIndex] = heroViewPanel.GetChild(i - 1).GetChild(2).GetChild(0).GetComponent<Text>();

            // lockImage is indexed by card position i, not by hero index. Positions 1 and 2 get no
            // lock object, which is why RenewHero's lock loops start at 3.
            if (i != 1 && i != 2)
            {
                lockImage[i] = heroViewPanel.GetChild(i - 1).GetChild(3).gameObject;
            }

        }

        // newObject holds 16 'new' badges taken from heroViewPanel children 2 to 17, that is, card
        // positions 3 to 18. Badge k sits on position k + 3 and follows dbUser.isNew[k].
        newObject = new GameObject[16];

        for (int i = 0; i < 16; i++)
        {
            newObject[i] = heroViewPanel.GetChild(i + 2).GetChild(0).GetChild(3).gameObject;
            newObject[i].SetActive(false);
        }

        // These first card texts show base attack and hp without level scaling. RenewHero, run one
        // frame later through ActiveStoreControl, replaces them with level-scaled values.
        for (int i = 1; i < SettingVar.humanCount + 1; i++)
        {
            upgradeHeroCoinText[i] = upgradeHeroButton[i].transform.GetChild(0).GetChild(0).GetComponent<Text>();
            heroLevelText[i].text = heroLevel[i].ToString();

            heroAttackText[i].text = SettingVar.heroStartDamage[i].ToString();
            heroHpText[i].text = SettingVar.heroStartHp[i].ToString();

        }

        pausePanel.SetActive(false);

        // Records the store panel's starting local Y; MoveStorePanel slides both store panels back
        // to it when a wave starts.
        firstStorePanelLocalY = storeSelectPanel.transform.localPosition.y;

        Time.timeScale = 1;

        InitEventListener();

        topPauseButtonTrans.gameObject.SetActive(false);
        gameClearPanel.gameObject.SetActive(false);

        // TmpStartActiveStore fills the store a frame later. MoveStorePanel(true, true) slides the
        // store in without the 0.5 s delay used after a stage clear.
        StartCoroutine(TmpStartActiveStore());

        // The pause button's current Y serves as its hidden position; MoveStorePanel moves it
        // there while the store is open.
        firstPauseButtonY = topPauseButtonTrans.position.y;

        StartCoroutine(MoveStorePanel(true, true));

        // With no-ads bought, the coin label moves instantly (duration 0) to the height of
        // noAdsCoinTextPos.
        if (isBuyNoAds)
        {
            coinText.transform.DOMoveY(noAdsCoinTextPos.position.y, 0);
        }

        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_DRAGON, this, dragonLevel);

        // socketList gets one slot per seat of the current dragon, plus slot 0, which is not a
        // seat.
        socketList = new int[SettingVar.dragonSize[dragonLevel] + 1];

        // Before the tutorial is completed, saved seats are still loaded into socketList, but
        // CHANGE_HUMAN is posted with 0 for each seat.
        if (M_DataManager.Instance.dbUser.isCompleteTutorial.Equals(false))
        {
            tutorialTmpHeroPanel.gameObject.SetActive(true);
            tutorialPanel.gameObject.SetActive(true);

            isTutorial = true;

            for (int i = 1; i < socketList.Length; i++)
            {
                socketList[i] = M_DataManager.Instance.dbUser.nowHeroIndex[i];
                M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_HUMAN, this, new ChangeHumanStruct(i, 0));
            }
        }
        else
        {
            tutorialTmpHeroPanel.gameObject.SetActive(false);
            tutorialPanel.gameObject.SetActive(false);

            isTutorial = false;

            for (int i = 1; i < socketList.Length; i++)
            {
                socketList[i] = M_DataManager.Instance.dbUser.nowHeroIndex[i];
                M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_HUMAN, this, new ChangeHumanStruct(i, socketList[i]));
            }
        }

    }

    /// <summary>
    /// Resumes on the next frame, after the scene's first-frame Start calls have run. It then fills
    /// and shows the store (hero tab and current dragon seats) and applies the saved sound
    /// settings.
    /// </summary>
    public IEnumerator TmpStartActiveStore()
    {
        yield return null;

        ActiveStoreControl(true);
        InitSoundVar();

    }
    #endregion

    #region Event
    /// <summary>
    /// Dispatches M_EventManager notifications by type, casting param and sender to what each event
    /// carries: an int coin amount with an O_Coin sender, an ItemType with an O_Item sender, an
    /// IEnemy, or an int respawn slot. A payload of another type throws InvalidCastException at the
    /// cast. Types without a case do nothing.
    /// </summary>
    public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EVENT_TYPE.GAME_OVER:
                OnGameOver();
                break;
            case EVENT_TYPE.STAGE_CLEAR:
                OnStageClear();
                break;
            case EVENT_TYPE.GAIN_COIN:
                OnGainCoin((int)param, (O_Coin)sender);
                break;
            case EVENT_TYPE.GET_ITEM:
                OnGetItem((ItemType)param, (O_Item)sender);
                break;
            case EVENT_TYPE.STAGE_CLEAR_SEND_UI:
                OnStageClearSendUi();
                break;
            case EVENT_TYPE.RENEW_IN_APP_PANEL:
                OnRenewInAppPanel();
                break;
            case EVENT_TYPE.BUY_DOUBLE_COIN_APPLY:
                OnDoubleCoinApply();
                break;
            case EVENT_TYPE.VIDEO_REWARD:
                OnVideoReward();
                break;
            case EVENT_TYPE.KILL_ENEMY:
                OnKillEnemy((IEnemy)param);
                break;
            case EVENT_TYPE.CLEAR_BOSS:
                OnClearBoss();
                break;
            case EVENT_TYPE.CREATE_HORSE_RESPAWN_START:
                OnCreateHorseRespawnStart((int)param);
                break;       
            case EVENT_TYPE.CLEAR_BOSS_AND_START:
                OnClearBossAndStart();
                break;            
        }
    }

    private void OnClearBossAndStart()
    {
        StartCoroutine(ClearBossAndStart());
    }

    /// <summary>
    /// Runs after the clearBossAndStartGapTime pause. It switches to the normal background below
    /// wave 20 and to the hard one from wave 20 on, then clears waveFinish so OnKillEnemy counts
    /// kills for the new wave again.
    /// </summary>
    public IEnumerator ClearBossAndStart()
    {
        yield return new WaitForSeconds(SettingVar.clearBossAndStartGapTime);

        if (stage < 20)
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_BACK_GROUND, this, BackGroundType.BACK_GROUND);
        }
        else
        {
            
            M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_BACK_GROUND, this, BackGroundType.BACK_GROUND_HARD);
        }

        waveFinish = false;
    }

    /// <summary>
    /// param is a 1-based slot number, so slot 1 shows respawnIconList[0].
    /// </summary>
    private void OnCreateHorseRespawnStart(int param)
    {
        respawnIconList[param - 1].SetActive(true);
    }

    private void OnClearBoss()
    {
        StartCoroutine(ClearBoss());
    }

    /// <summary>
    /// Runs when a wave's boss dies, and sets waveFinish at once so kills during the pause are not
    /// counted. Waves 20 and 40 end the normal and hard modes: they report the achievement and
    /// leaderboard, post the clear flag and best wave, and after 0.8 s hand over to the result
    /// screen through STAGE_CLEAR_SEND_UI. Any other wave advances stage, records progress, and
    /// after 0.8 s posts CLEAR_BOSS_AND_START and resets the wave UI for the next wave.
    /// </summary>
    public IEnumerator ClearBoss()
    {
        waveFinish = true;   

        if (stage != 20 && stage != 40)
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA_BOSS, this, 0.2f);

            stage++;
            M_ThirdPartyManager.Instance.UpdateLeaderBoard("leaderboard_stage", stage);

            // A new best wave below 18 also flags a card as new. Stage s sets isNew[s - 2], which
            // RenewHero shows on newObject[s - 2] at card position s + 1; the bestWave lock rule
            // unlocks that same position. Example: reaching wave 5 sets isNew[3] and unlocks
            // position 6. The bound keeps the index within the 16 badges.
            if (stage > M_DataManager.Instance.dbUser.bestWave)
            {
                if (stage < 18)
                {
                    M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_IS_NEW, this, new IsNew(stage - 2, true));

                }

                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_BEST_WAVE, this, stage);
            }

            yield return new WaitForSeconds(0.8f);

            M_EventManager.Instance.PostNotification(EVENT_TYPE.CLEAR_BOSS_AND_START, this, stage);

            // As in ClickStart, hard-mode stages (21 and up) are offset by 20 on the wave bar.
            int tmpBarStage = stage > 20 ? stage - 20 : stage;
            waveDot.transform.DOMoveX(waveBarFrontLeft + tmpBarStage * waveDotOneGap, 0.15f);
            waveBarFront.DOFillAmount(waveGaugeOneGap * tmpBarStage, 0.15f);

            // The kill count restarts at 0, and isBossAppear is cleared so the next wave can
            // request its own boss.
            isPlaying = true;
            remainEnemyCount = 0;
            isBossAppear = false;
            // waveEndEnemyCount is indexed by the wave number itself, so hard-mode waves use
            // entries 21 and up, not their offset bar position.
            waveDotRemainText.text = remainEnemyCount.ToString() + " / " + SettingVar.waveEndEnemyCount[stage].ToString();
            scoreText.text = "WAVE " + stage;
            waveDotWaveText.text = "WAVE " + stage;

            waveDotText.text = "ENEMY";

            waveDotBossText.SetActive(false);
            waveDotRemainText.gameObject.SetActive(true);
        }
        else
        {
            if (stage == 20)
            {
                M_ThirdPartyManager.Instance.UpdateAchievement("achievement_clear_normal_mode");
            }
            else if (stage == 40)
            {
                M_ThirdPartyManager.Instance.UpdateAchievement("achievement_clear_hard_mode");
            }

            M_ThirdPartyManager.Instance.UpdateLeaderBoard("leaderboard_stage", stage);

            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_IS_NORMAL_CLEAR, this, true);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.SHAKE_CAMERA_BOSS, this, 0.2f);

            if (stage > M_DataManager.Instance.dbUser.bestWave)
            {
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_BEST_WAVE, this, stage);
            }

            
            yield return new WaitForSeconds(0.8f);
            

            isPlaying = true;
            remainEnemyCount = 0;
            isBossAppear = false;

            M_EventManager.Instance.PostNotification(EVENT_TYPE.STAGE_CLEAR_SEND_UI, this, null);
        }    

    }

    /// <summary>
    /// After a double-coin purchase, coin pickups in this scene are doubled from then on without
    /// re-reading dbUser.
    /// </summary>
    private void OnDoubleCoinApply()
    {
        isBuyDoubleCoin = true;
    }

    private void OnRenewInAppPanel()
    {
        RenewInApp();
    }

    #endregion

    #region HumanInDragon
    /// <summary>
    /// Makes a hero's card draggable and lit (true) or non-draggable and dimmed (false). It is
    /// called with false for every seated hero, so a seated hero's card cannot start another drag,
    /// and with true when a hero leaves a seat. Index 0, an empty seat, is ignored.
    /// </summary>
    private void CheckRepeat(int tmpHeroIndex, bool tmpIsActive)
    {
        if (tmpHeroIndex != 0)
        {
            dragHeroPanelButton[tmpHeroIndex].enabled = tmpIsActive;
            ControlDragImageColor(tmpHeroIndex, tmpIsActive);
        }
    }

    /// <summary>
    /// Tints a card. true sets the hero image, its first child and the card background to white.
    /// false darkens the first two to 0.2 grey and the background to 0.6. Index 0 is ignored.
    /// </summary>
    private void ControlDragImageColor(int tmpHeroIndex, bool tmpIsActive)
    {
        if (tmpHeroIndex != 0)
        {
            if (tmpIsActive)
            {
                heroSelectImage[tmpHeroIndex].color = Color.white;
                heroSelectImage[tmpHeroIndex].transform.GetChild(0).GetComponent<Image>().color = Color.white;
                heroSelectImage[tmpHeroIndex].transform.parent.GetComponent<Image>().color = Color.white;
            }
            else
            {
                heroSelectImage[tmpHeroIndex].color = new Color(0.2f, 0.2f, 0.2f);
                heroSelectImage[tmpHeroIndex].transform.GetChild(0).GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f);
                heroSelectImage[tmpHeroIndex].transform.parent.GetComponent<Image>().color = new Color(0.6f, 0.6f, 0.6f);

            }

        }

    }
    #endregion

    /// <summary>
    /// Counts kills toward the wave target waveEndEnemyCount[stage] and updates the 'killed /
    /// target' text. Kills are ignored once the target is reached, once isGameFinish is set at the
    /// wave-20 boss, and while waveFinish is set between a boss death and the next wave. When the
    /// target is reached, waves 10, 20, 30 and 40 switch to a boss background, and the wave's boss
    /// is requested once, guarded by isBossAppear.
    /// </summary>
    private void OnKillEnemy(IEnemy param)
    {
        if (remainEnemyCount < SettingVar.waveEndEnemyCount[stage] && isGameFinish.Equals(false) && waveFinish.Equals(false))
        {
            remainEnemyCount++;
            waveDotRemainText.text = remainEnemyCount.ToString() + " / " + SettingVar.waveEndEnemyCount[stage].ToString();
            if (remainEnemyCount >= SettingVar.waveEndEnemyCount[stage])
            {
                // The count cannot rise past the target because of the check above, so this block
                // runs once per wave.
                if (stage == 10 || stage == 20 )
                {
                    M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_BACK_GROUND, this, BackGroundType.BACK_GROUND_BOSS);
                }

                else if (stage == 30 || stage == 40)
                {
                    M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_BACK_GROUND, this, BackGroundType.BACK_GROUND_HARD_BOSS);
                }

                if (isBossAppear.Equals(false))
                {
                    waveDotText.text = "KIIL";

                    waveDotBossText.SetActive(true);
                    waveDotRemainText.gameObject.SetActive(false);

                    isBossAppear = true;
                    int tmp = 0;
                    // Bosses for ordinary waves cycle with stage % 5, while waves 10, 20, 30 and
                    // 40 have their own. Example: wave 7 gives 7 % 5 = 2 and BOSS_wave_4, and wave
                    // 15 gives 0 and BOSS_wave_2.
                    if (stage != 10 && stage != 20 && stage != 30 && stage != 40)
                    {
                        switch (stage % 5)
                        {
                            case 1:
                                tmp = (int)EnemyType.BOSS_wave_1;
                                break;
                            case 2:
                                tmp = (int)EnemyType.BOSS_wave_4;
                                break;
                            case 3:
                                tmp = (int)EnemyType.BOSS_wave_5;
                                break;
                            case 4:
                                tmp = (int)EnemyType.BOSS_wave_6;
                                break;
                            case 0:
                                tmp = (int)EnemyType.BOSS_wave_2;
                                break;

                        }
                    }
                    else if (stage == 10)
                    {
                        tmp = (int)EnemyType.BOSS_wave_7;

                    }
                    else if (stage == 20)
                    {
                        // Wave 20 is the last normal wave; isGameFinish then blocks the kill
                        // counting above.
                        isGameFinish = true;
                        tmp = (int)EnemyType.BOSS_wave_8;

                    }
                    else if (stage == 30)
                    {
                        tmp = (int)EnemyType.BOSS_wave_9;

                    }
                    else if (stage == 40)
                    {

                        tmp = (int)EnemyType.BOSS_wave_10;

                    }

                    M_EventManager.Instance.PostNotification(EVENT_TYPE.APPEAR_BOSS, this, (EnemyType)tmp);
                }
            }

        }

    }

    public void ClickBuyProduct(string id)
    {
        M_SoundManager.Instance.click_general.Play();

        M_ThirdPartyManager.Instance.PurchaseItem(id);
    }

    #region DragonPanel

    /// <summary>
    /// Tints the back image of dragon tmpDragonIndex, indexed by dragon level, to white or black
    /// over 0.3 s. Drags darken it and drops restore it. DOKill first stops a tint still running
    /// from the previous call.
    /// </summary>
    private void ActiveDragonBackImage(int tmpDragonIndex, bool tmpIsActive)
    {
        nowDragonBackImage[tmpDragonIndex].DOKill();

        if (tmpIsActive)
        {
            nowDragonBackImage[tmpDragonIndex].DOColor(Color.white, 0.3f);
        }
        else
        {
            nowDragonBackImage[tmpDragonIndex].DOColor(Color.black, 0.3f);
        }
    }

    /// <summary>
    /// Switches the store to the seat layout of dragon tmpPanelIndex and resizes socketList to its
    /// seat count, keeping the heroes of seats that still exist. The panel's child 1 holds the seat
    /// outlines and child 2 the seat hero images, both 0-based. Example: going from a 3-seat to a
    /// 4-seat dragon keeps seats 1 to 3, leaves seat 4 empty and posts CHANGE_HUMAN for all four.
    /// Going to fewer seats drops the extra ones. Seat images are then shown only for occupied
    /// seats, or for none during the tutorial.
    /// </summary>
    private void ActiveDragonPanel(int tmpPanelIndex)
    {
        for (int i = 0; i < SettingVar.dragonCount; i++)
        {
            dragonPanelList[i].SetActive(false);
        }

        dragonPanelList[tmpPanelIndex].SetActive(true);
       

        Transform tmpTransform = dragonPanelList[tmpPanelIndex].transform.GetChild(2);

        nowDragonHumanImage = new Image[tmpTransform.childCount];


        for (int i = 0; i < tmpTransform.childCount; i++)
        {
            nowDragonHumanImage[i] = tmpTransform.GetChild(i).GetComponent<Image>();
        }

        Transform tmpSeatTransform = dragonPanelList[tmpPanelIndex].transform.GetChild(1);

        nowSeatImage = new Image[tmpSeatTransform.childCount];
        for (int i = 0; i < tmpSeatTransform.childCount; i++)
        {
            nowSeatImage[i] = tmpSeatTransform.GetChild(i).GetComponent<Image>();
        }

        // The old seats are copied first because socketList is replaced by a new array below.
        int[] tmpArr = new int[socketList.Length];

        for (int i = 1; i < tmpArr.Length; i++)
        {
            tmpArr[i] = socketList[i];
        }

        int prevLength = tmpArr.Length;

        // Each save slot from the old socketList length up to the end of dbUser.nowHeroIndex is
        // posted as empty.
        for (int i = prevLength; i < M_DataManager.Instance.dbUser.nowHeroIndex.Length; i++)
        {
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_NOW_HERO_INDEX, this, new KeyValue(i, 0));
        }

        socketList = new int[SettingVar.dragonSize[tmpPanelIndex] + 1];

        for (int i = 1; i < socketList.Length; i++)
        {

            if (isTutorial)
            {
                socketList[i] = 0;
            }

            if (i < prevLength)
            {
                socketList[i] = tmpArr[i];
                // Each kept hero's card is dimmed and marked equipped, since that hero is seated.
                CheckRepeat(socketList[i], false);
                EquipHero(socketList[i], true);
            }
            else
            {

                socketList[i] = 0;
            }



            M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_HUMAN, this, new ChangeHumanStruct(i, socketList[i]));

        }

        // In the tutorial, heroes 1 and 2 are made draggable and unmarked whatever the seats hold.
        if (isTutorial)
        {
            CheckRepeat(1, true);
            EquipHero(1, false);

            CheckRepeat(2, true);
            EquipHero(2, false);
        }

        // nowDragonHumanImage is 0-based, so image i shows socketList[i + 1]; an occupied seat
        // gets its hero's sprite at native size.
        for (int i = 0; i < nowDragonHumanImage.Length; i++)
        {

            if (isTutorial)
            {
                nowDragonHumanImage[i].enabled = false;
            }

            else
            {
                if (socketList[i + 1].Equals(0))
                {
                    nowDragonHumanImage[i].enabled = false;

                }
                else
                {

                    nowDragonHumanImage[i].enabled = true;
                    nowDragonHumanImage[i].sprite = humanSpriteList[socketList[i + 1]];
                    nowDragonHumanImage[i].SetNativeSize();
                }
            }
        }
    }

    #endregion

    #region StoreControl

    /// <summary>
    /// With true, refreshes the hero and dragon tabs, opens the hero tab and rebuilds the current
    /// dragon's seats through ActiveDragonPanel; false does nothing. It is called one frame after
    /// Start, after each stage clear and when the in-app tab closes.
    /// </summary>
    public void ActiveStoreControl(bool isActive)
    {
        if (isActive)
        {
            RenewHero();
            RenewDragon();

            dragonSelectPanel.SetActive(false);
            inAppSelectPanel.SetActive(false);
            humanSelectPanel.SetActive(true);

            toggleTopImage.sprite = toggleHeroSprite;
            ActiveDragonPanel(dragonLevel);
        }
    }

    /// <summary>
    /// Switches the store between the dragon tab (true) and the hero tab (false), refreshing the
    /// chosen tab first. The first switch to the dragon tab during the tutorial advances it once;
    /// isTutorialToggleClick stops later switches from advancing it again.
    /// </summary>
    public void ToggleActive(bool isDragon)
    {
        M_SoundManager.Instance.click_general.Play();
        if (isDragon)
        {
            if (isTutorial && !isTutorialToggleClick)
            {
                isTutorialToggleClick = true;
                ClickTutorial();
            }

            RenewDragon();

            inAppSelectPanel.SetActive(false);
            dragonSelectPanel.SetActive(true);
            humanSelectPanel.SetActive(false);
            toggleTopImage.sprite = toggleDragonSprite;
        }
        else
        {
            RenewHero();

            inAppSelectPanel.SetActive(false);
            dragonSelectPanel.SetActive(false);
            humanSelectPanel.SetActive(true);
            toggleTopImage.sprite = toggleHeroSprite;
        }
    }

    /// <summary>
    /// Toggles the in-app purchase tab; isInAppSelectPanelActive records which way the next press
    /// goes. Opening hides the tab toggles and the other two tabs and swaps the in-app icon for a
    /// coin icon. Closing reverses that and returns to the hero tab through ActiveStoreControl.
    /// </summary>
    public void InAppSelectPanelActive()
    {
        M_SoundManager.Instance.click_general.Play();
        if (!isInAppSelectPanelActive)
        {
            ActiveControlStoreRestore(true);

            RenewInApp();
            toggleTopImage.transform.GetChild(0).gameObject.SetActive(false);
            toggleTopImage.transform.GetChild(1).gameObject.SetActive(false);
            toggleTopImage.sprite = toggleCashSprite;
            inAppSelectPanel.SetActive(true);
            dragonSelectPanel.SetActive(false);
            humanSelectPanel.SetActive(false);
            inAppIcon.SetActive(false);
            coinIcon.SetActive(true);

            isInAppSelectPanelActive = true;
        }
        else
        {
            ActiveControlStoreRestore(false);

            toggleTopImage.transform.GetChild(0).gameObject.SetActive(true);
            toggleTopImage.transform.GetChild(1).gameObject.SetActive(true);
            ActiveStoreControl(true);
            inAppIcon.SetActive(true);
            coinIcon.SetActive(false);
            isInAppSelectPanelActive = false;
        }
    }

    /// <summary>
    /// Refreshes the in-app tab from dbUser: the double-coin sold-out cover, the dragon upgrade
    /// offer and the level labels of the paid hero upgrades, then rebuilds the dragon seats. Levels
    /// are shown 1-based, so a saved dragonLevel of 2 reads 'LV. 3 -&gt; LV. 4'. From dragonLevel 6
    /// on, the offer is disabled and reads 'Full Upgrade'.
    /// </summary>
    private void RenewInApp()
    {
        if (M_DataManager.Instance.dbUser.isBuyDoubleCoin)
        {
            doubleCoinSoldOutPanel.SetActive(true);
        }
        else
        {
            doubleCoinSoldOutPanel.SetActive(false);
        }

        if (M_DataManager.Instance.dbUser.dragonLevel < 6)
        {
            dragonInAppUpgradeButton.interactable = true;
            dragonInAppUpgradeButton.transform.GetChild(0).gameObject.SetActive(true);
            dragonInAppUpgradeButton.transform.GetChild(1).gameObject.SetActive(false);
            DragonUpgradeLevelText.text = "LV. " + (M_DataManager.Instance.dbUser.dragonLevel + 1) + " -> LV. " + (M_DataManager.Instance.dbUser.dragonLevel + 2);
        }
        else
        {
            dragonInAppUpgradeButton.interactable = false;
            dragonInAppUpgradeButton.transform.GetChild(0).gameObject.SetActive(false);
            dragonInAppUpgradeButton.transform.GetChild(1).gameObject.SetActive(true);
            DragonUpgradeLevelText.text = "Full Upgrade";
        }

        // Each label shows a hero's current level and that level plus inAppLevelUpgradeAmount, for
        // heroes 4 to 6, 10 to 12 and 16 to 18; the single and pack offers share the same nine
        // strings. Example: hero 4 at level 3 with an amount of 5 reads 'LV. 3 -> LV. 8'.
        string goldSwordText = "LV. " + heroLevel[4] + " -> LV. " + (heroLevel[4] + SettingVar.inAppLevelUpgradeAmount);
        string redSwordText = "LV. " + heroLevel[5] + " -> LV. " + (heroLevel[5] + SettingVar.inAppLevelUpgradeAmount);
        string purpleSwordText = "LV. " + heroLevel[6] + " -> LV. " + (heroLevel[6] + SettingVar.inAppLevelUpgradeAmount);

        string goldArrowText = "LV. " + heroLevel[10] + " -> LV. " + (heroLevel[10] + SettingVar.inAppLevelUpgradeAmount);
        string redArrowText = "LV. " + heroLevel[11] + " -> LV. " + (heroLevel[11] + SettingVar.inAppLevelUpgradeAmount);
        string purpleArrowText = "LV. " + heroLevel[12] + " -> LV. " + (heroLevel[12] + SettingVar.inAppLevelUpgradeAmount);

        string goldMagicText = "LV. " + heroLevel[16] + " -> LV. " + (heroLevel[16] + SettingVar.inAppLevelUpgradeAmount);
        string redMagicText = "LV. " + heroLevel[17] + " -> LV. " + (heroLevel[17] + SettingVar.inAppLevelUpgradeAmount);
        string purpleMagicText = "LV. " + heroLevel[18] + " -> LV. " + (heroLevel[18] + SettingVar.inAppLevelUpgradeAmount);

        OneProductGoldSwordLevelText.text = goldSwordText;
        OneProductGoldArrowLevelText.text = goldArrowText;
        OneProductGoldMagicLevelText.text = goldMagicText;

        OneProductRedSwordLevelText.text = redSwordText;
        OneProductRedArrowLevelText.text = redArrowText;
        OneProductRedMagicLevelText.text = redMagicText;

        OneProductPurpleSwordLevelText.text = purpleSwordText;
        OneProductPurpleArrowLevelText.text = purpleArrowText;
        OneProductPurpleMagicLevelText.text = purpleMagicText;

        PackProductGoldSwordLevelText.text = goldSwordText;
        PackProductGoldArrowLevelText.text = goldArrowText;
        PackProductGoldMagicLevelText.text = goldMagicText;

        PackProductRedSwordLevelText.text = redSwordText;
        PackProductRedArrowLevelText.text = redArrowText;
        PackProductRedMagicLevelText.text = redMagicText;

        PackProductPurpleSwordLevelText.text = purpleSwordText;
        PackProductPurpleArrowLevelText.text = purpleArrowText;
        PackProductPurpleMagicLevelText.text = purpleMagicText;

        ActiveDragonPanel(M_DataManager.Instance.dbUser.dragonLevel);

    }

    /// <summary>
    /// Rebuilds the hero tab from saved progress. It shows 'new' badges, applies locks, and updates
    /// each card's level, attack, hp, button label and price. It enables the buttons the balance
    /// covers and finally dims the cards of seated heroes. Attack and hp grow linearly with level:
    /// start + rise × (level − 1).
    /// </summary>
    private void RenewHero()
    {
        bestWave = M_DataManager.Instance.dbUser.bestWave;

        bool[] tmpArr = M_DataManager.Instance.dbUser.isNew;

        // Each flagged badge is shown with an endless 1.1 scale pulse, and its flag is posted back
        // as false; nothing here hides a badge again.
        for (int i = 0; i < 16; i++)
        {
            if (tmpArr[i])
            {
                newObject[i].SetActive(true);
                newObject[i].transform.DOScale(1.1f, 0.7f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);

                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_IS_NEW, this, new IsNew(i, false));
            }
        }

        // Locks follow progress. Every lock from position 3 is cleared first, then positions above
        // bestWave + 1 are locked again, counting down from the last. Example: bestWave 5 locks
        // positions 7 and up.
        for (int i = 3; i < SettingVar.humanCount + 1; i++)
        {
            lockImage[i].SetActive(false);
        }

        for (int i = SettingVar.humanCount; i > bestWave + 1; i--)
        {
            lockImage[i].SetActive(true);
        }

        // A hero above level 1 is unlocked whatever the wave progress, and heroes 6, 12 and 18
        // report their achievements. Heroes 1 and 7 are skipped; they map to positions 1 and 2,
        // which have no lock object.
        for (int i = 1; i < SettingVar.humanCount + 1; i++)
        {

            int remainder = i % 3;
            int quotient = i / 3;
            int tmpIndex = 0;

            switch (remainder)
            {

                case 1:
                    tmpIndex = quotient + 1;
                    break;
                case 2:
                    tmpIndex = 6 + quotient + 1;
                    break;
                case 0:
                    tmpIndex = 11 + quotient + 1;
                    break;

            }

            if (heroLevel[tmpIndex] > 1 && tmpIndex != 1 && tmpIndex != 7)
            {

                if (tmpIndex == 6)
                {
                    M_ThirdPartyManager.Instance.UpdateAchievement("achievement_get_flying_sword");
                }

                if (tmpIndex == 12)
                {
                    M_ThirdPartyManager.Instance.UpdateAchievement("achievement_get_golem");
                }

                if (tmpIndex == 18)
                {
                    M_ThirdPartyManager.Instance.UpdateAchievement("achievement_get_black_hole");
                }

                lockImage[i].SetActive(false);

            }

        }

        for (int i = 1; i < SettingVar.humanCount + 1; i++)
        {
            // Level 0 means not owned. The card shows base stats, cannot be dragged and offers
            // 'GET' at requireCoinStart; the button is enabled only if nowCoin covers that price.
            if (heroLevel[i].Equals(0))
            {
                heroLevelText[i].text = heroLevel[i].ToString();

                heroAttackText[i].text = SettingVar.heroStartDamage[i].ToString();
                heroHpText[i].text = SettingVar.heroStartHp[i].ToString();

                CheckRepeat(i, false);
                upgradeHeroButton[i].transform.GetChild(1).GetComponent<Text>().text = "GET";

                upgradeHeroCoinText[i].text = SettingVar.requireCoinStart[i].ToString();

                if (nowCoin >= SettingVar.requireCoinStart[i])
                {
                    upgradeHeroButton[i].interactable = true;
                }
                else
                {
                    upgradeHeroButton[i].interactable = false;
                }

            }
            else
            {
                heroLevelText[i].text = heroLevel[i].ToString();
                heroAttackText[i].text = (SettingVar.heroStartDamage[i] + SettingVar.riseAttackUpgrade[i] * (heroLevel[i] - 1)).ToString();
                heroHpText[i].text = (SettingVar.heroStartHp[i] + SettingVar.riseHpUpgrade[i] * (heroLevel[i] - 1)).ToString();

                CheckRepeat(i, true);
                upgradeHeroButton[i].transform.GetChild(1).GetComponent<Text>().text = "UPGRADE";

                // Upgrade price compounds. Starting from requireCoinStart, each level above 1 adds
                // riseCoinUpgradeRate of the running price, truncated to int at each step.
                // Example: start 100, rate 0.5 and level 3 give 100, 150, then 225.
                // ClickUpgradeHero uses the same loop.
                int tmpCoin = SettingVar.requireCoinStart[i];

                for (int j = 0; j < heroLevel[i] - 1; j++)
                {
                    tmpCoin += (int)(tmpCoin * SettingVar.riseCoinUpgradeRate);
                }

                upgradeHeroCoinText[i].text = tmpCoin.ToString();

                if (nowCoin >= tmpCoin)
                {
                    upgradeHeroButton[i].interactable = true;
                    // A zero-duration DOFade sets the alpha at once: 1 when affordable and 0.6
                    // when not, on the price text, its coin image and the button label.
                    upgradeHeroCoinText[i].DOFade(1, 0f);
                    upgradeHeroCoinText[i].transform.parent.GetComponent<Image>().DOFade(1, 0f);
                    upgradeHeroCoinText[i].transform.parent.parent.GetChild(1).GetComponent<Text>().DOFade(1, 0f);

                }
                else
                {
                    upgradeHeroButton[i].interactable = false;
                    upgradeHeroCoinText[i].DOFade(0.6f, 0f);
                    upgradeHeroCoinText[i].transform.parent.GetComponent<Image>().DOFade(0.6f, 0f);
                    upgradeHeroCoinText[i].transform.parent.parent.GetChild(1).GetComponent<Text>().DOFade(0.6f, 0f);


                }
            }
        }

        // This runs after the per-hero loop, which lit every owned card, so seated heroes end up
        // dimmed and non-draggable again.
        for (int i = 1; i < socketList.Length; i++)
        {
            CheckRepeat(socketList[i], false);
        }
    }

    /// <summary>
    /// Pays for and applies one castle level. The price compounds like the hero price, using
    /// requireCoinStartCastle and riseCoinUpgradeRateCastle. The balance check is the interactable
    /// state RenewDragon gives castleUpgradeButton for this same price. The new level and balance
    /// are posted to the save, then the dragon tab refreshes.
    /// </summary>
    public void ClickCastleUpgrade()
    {
        M_SoundManager.Instance.click_upgrade.Play();
        int tmpCoin = SettingVar.requireCoinStartCastle;

        for (int i = 0; i < castleLevel - 1; i++)
        {
            tmpCoin += (int)(tmpCoin * SettingVar.riseCoinUpgradeRateCastle);
        }

        nowCoin -= tmpCoin;
        castleLevel++;

        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_CASTLE_LEVEL, this, castleLevel);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_NOW_COIN, this, nowCoin);

        RenewDragon();
    }

    /// <summary>
    /// Pays dragonUpgradeCoin for the current level and raises dragonLevel by one. It posts the
    /// level, a CHANGE_DRAGON and the balance, then rebuilds the seats for the new dragon and
    /// refreshes the tab. As with the castle, the affordability check is the button state set by
    /// RenewDragon.
    /// </summary>
    public void ClickDragonUpgrade()
    {
        M_SoundManager.Instance.click_upgrade.Play();
        nowCoin -= SettingVar.dragonUpgradeCoin[dragonLevel];
        dragonLevel++;

        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_DRAGON_LEVEL, this, dragonLevel);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_DRAGON, this, dragonLevel);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_NOW_COIN, this, nowCoin);

        ActiveDragonPanel(dragonLevel);
        RenewDragon();

    }

    /// <summary>
    /// Refreshes the dragon and castle section of the store. dragonLevel is re-read from dbUser
    /// here, overwriting the local value.
    /// </summary>
    private void RenewDragon()
    {
        dragonLevel = M_DataManager.Instance.dbUser.dragonLevel;

        // The top level is dragonCount − 1, where the button is disabled and reads FULL. Otherwise
        // the price is dragonUpgradeCoin[dragonLevel], and the button is enabled only when nowCoin
        // covers it.
        if (dragonLevel >= SettingVar.dragonCount - 1)
        {
            dragonUpgradeButton.interactable = false;
            dragonUpgradeCoinText.text = "FULL";

            dragonUpgradeCoinText.DOFade(0.6f, 0f);
            dragonUpgradeCoinText.transform.parent.GetComponent<Image>().DOFade(0.6f, 0f);
            dragonUpgradeCoinText.transform.parent.parent.GetChild(0).GetComponent<Text>().DOFade(0.6f, 0f);


        }
        else
        {
            int tmpCoin = SettingVar.dragonUpgradeCoin[dragonLevel];

            if (nowCoin >= SettingVar.dragonUpgradeCoin[dragonLevel])
            {
                dragonUpgradeButton.interactable = true;
                dragonUpgradeCoinText.DOFade(1, 0f);
                dragonUpgradeCoinText.transform.parent.GetComponent<Image>().DOFade(1, 0f);
                dragonUpgradeCoinText.transform.parent.parent.GetChild(0).GetComponent<Text>().DOFade(1, 0f);

            }
            else
            {
                dragonUpgradeButton.interactable = false;
                dragonUpgradeCoinText.DOFade(0.6f, 0f);
                dragonUpgradeCoinText.transform.parent.GetComponent<Image>().DOFade(0.6f, 0f);
                dragonUpgradeCoinText.transform.parent.parent.GetChild(0).GetComponent<Text>().DOFade(0.6f, 0f);


            }
            dragonUpgradeCoinText.text = tmpCoin.ToString();
        }

        // The level is shown 1-based, and the socket text is the current dragon's seat count from
        // dragonSize.
        dragonLevelText.text = (dragonLevel + 1).ToString();
		dragonSocketText.text = SettingVar.dragonSize[dragonLevel].ToString();

        switch (dragonLevel)
        {
            case 0:
                dragonNameText.text = "Baby Dragon";
                break;
            case 1:
                dragonNameText.text = "Blue Dragon";
                break;
            case 2:
                dragonNameText.text = "Armor Dragon";
                break;
            case 3:
                dragonNameText.text = "Red Dragon";
                break;
            case 4:
                dragonNameText.text = "Gold Dragon";
                break;
            case 5:
                dragonNameText.text = "White Dragon";
                break;
            case 6:
                dragonNameText.text = "Eggon";
                break;
        }

        // The castle price uses the compounding loop of ClickCastleUpgrade. Hp grows linearly:
        // castleStartHp + (level − 1) × castleRiseHp, with the level read from dbUser. Example:
        // start 100, rise 20 and level 4 give 160.
        int tmpCoinCastle = SettingVar.requireCoinStartCastle;

        for (int i = 0; i < castleLevel - 1; i++)
        {
            tmpCoinCastle += (int)(tmpCoinCastle * SettingVar.riseCoinUpgradeRateCastle);
        }

        castleUpgradeCoinText.text = tmpCoinCastle.ToString();
        castleLevelText.text = castleLevel.ToString();
        castleHpText.text = (SettingVar.castleStartHp + (M_DataManager.Instance.dbUser.castleLevel - 1) * SettingVar.castleRiseHp).ToString();

        if (nowCoin >= tmpCoinCastle)
        {
            castleUpgradeButton.interactable = true;
            castleUpgradeCoinText.DOFade(1, 0f);
            castleUpgradeCoinText.transform.parent.GetComponent<Image>().DOFade(1, 0f);
            castleUpgradeCoinText.transform.parent.parent.GetChild(0).GetComponent<Text>().DOFade(1, 0f);

        }
        else
        {
            castleUpgradeButton.interactable = false;
            castleUpgradeCoinText.DOFade(0.6f, 0f);
            castleUpgradeCoinText.transform.parent.GetComponent<Image>().DOFade(0.6f, 0f);
            castleUpgradeCoinText.transform.parent.parent.GetChild(0).GetComponent<Text>().DOFade(0.6f, 0f);
        }

    }

    /// <summary>
    /// Buys or upgrades hero tmpHeroIndex. At level 0 the loop does not run, so the price is
    /// requireCoinStart. Unlike the castle and dragon handlers, it checks nowCoin itself and does
    /// nothing when the balance is short. The new level is posted as heroLevel + 1, the coin label
    /// is set directly, and RenewHero redraws the cards.
    /// </summary>
    public void ClickUpgradeHero(int tmpHeroIndex)
    {
        M_SoundManager.Instance.click_upgrade.Play();
        int tmpCoin = SettingVar.requireCoinStart[tmpHeroIndex];

        for (int i = 0; i < heroLevel[tmpHeroIndex] - 1; i++)
        {
            tmpCoin += (int)(tmpCoin * SettingVar.riseCoinUpgradeRate);
        }

        if (nowCoin >= tmpCoin)
        {
            nowCoin -= tmpCoin;
            KeyValue tmpKey = new KeyValue(tmpHeroIndex, heroLevel[tmpHeroIndex] + 1);

            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, tmpKey);

            coinText.text = nowCoin.ToString();
            RenewHero();

            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_NOW_COIN, this, nowCoin);
        }

    }

    /// <summary>
    /// Coroutine that slides the store in (isActive true) or out at wave start. Opening hides the
    /// touch panel, waits 0.5 s unless isFirst, moves the pause button and score to their hidden
    /// height, and slides the two store panels to local Y 0, 0.3 s apart; in the tutorial it then
    /// advances a step. Closing slides both panels back, brings in the score, pause button and wave
    /// image, restores the touch panel, and after gameStartShowTime may show the in-game tutorial.
    /// </summary>
    public IEnumerator MoveStorePanel(bool isActive, bool isFirst)
    {
        if (isActive)
        {
            touchPanel.SetActive(false);
            storePanel.SetActive(true);

            if (!isFirst)
            {
                yield return new WaitForSeconds(0.5f);
            }

            topPauseButtonTrans.DOMoveY(firstPauseButtonY, 0.3f).OnComplete(() => topPauseButtonTrans.gameObject.SetActive(false));
            scoreTrans.DOMoveY(firstPauseButtonY, 0.3f);

            storeSelectPanel.transform.DOLocalMoveY(0, 0.5f).SetEase(Ease.OutExpo);
            yield return new WaitForSeconds(0.3f);
            storeDragonPanel.transform.DOLocalMoveY(0, 0.5f).SetEase(Ease.OutExpo);
            yield return new WaitForSeconds(0.5f);

            if (isTutorial)
            {
                ClickTutorial();
            }

        }
        else
        {
            storeSelectPanel.transform.DOLocalMoveY(firstStorePanelLocalY, 0.5f);

            storeDragonPanel.transform.DOKill();
            storeDragonPanel.transform.DOLocalMoveY(firstStorePanelLocalY, 0.5f);


            yield return new WaitForSeconds(0.5f);
            scoreTrans.DOMoveY(coinText.transform.position.y, 0.5f).SetEase(Ease.OutExpo);
            topPauseButtonTrans.gameObject.SetActive(true);
            topPauseButtonTrans.DOMoveY(coinText.transform.position.y, 0.5f).SetEase(Ease.OutExpo);

            waveImageObject.DOMoveY(waveImageObjectMoveTrans.position.y, 0.5f);

            yield return new WaitForSeconds(0.5f);
            storePanel.SetActive(false);
            touchPanel.SetActive(true);

            yield return new WaitForSeconds(SettingVar.gameStartShowTime);

            // Players whose best wave is below 2 get the in-game tutorial, with the game frozen
            // until ActiveControlInGameTutorialPanel(false) sets the time scale back to 1.
            if (M_DataManager.Instance.dbUser.bestWave < 2)
            {
                Time.timeScale = 0;
                ActiveControlInGameTutorialPanel(true);
            }

            // Collected coins in GainCoin and GainItemCoin fly to this point. It is computed once,
            // on the first wave start, and offset 5 along z.
            if (!isViewInit)
            {
                coinUIWorldPos = Camera.main.ScreenToWorldPoint(coinImagObject.position) + new Vector3(0, 0, 5);
                isViewInit = true;
            }

        }

    }

    /// <summary>
    /// Shows or hides the in-game tutorial image. Time is frozen while it is up, so both directions
    /// use unscaled tweens. Hiding sets the time scale back to 1 first, then shrinks the image; the
    /// panel fade starts on OnStepComplete, and the panel is deactivated on OnComplete.
    /// </summary>
    public void ActiveControlInGameTutorialPanel(bool isActive)
    {
        if (isActive)
        {
            inGameTutorialPanel.gameObject.SetActive(true);
            inGameTutorialPanel.DOFade(0.7f, 0.1f).SetUpdate(true);
            inGameTutorialImage.DOScale(1, 0.1f).SetEase(Ease.OutBack).SetUpdate(true);

        }
        else
        {
            Time.timeScale = 1f;
            inGameTutorialImage.DOScale(0, 0.1f).SetEase(Ease.InBack).SetUpdate(true).OnStepComplete(() => inGameTutorialPanel.DOFade(0, 0.1f).SetUpdate(true)).OnComplete(() =>
            inGameTutorialPanel.gameObject.SetActive(false));

        }
    }

    #endregion

    #region Fade

    /// <summary>
    /// true fades the full-screen fade image out over 0.2 s and then deactivates it. false
    /// activates it and fades it to opaque. Start uses true to reveal the scene.
    /// </summary>
    private void FadeControl(bool isStart)
    {
        if (isStart)
        {
            fadeImage.DOFade(0, 0.2f).OnComplete(() => fadeImage.gameObject.SetActive(false));
        }
        else
        {
            fadeImage.gameObject.SetActive(true);
            fadeImage.DOFade(1, 0.2f);
        }

    }

    #endregion

    #region Exit
    /// <summary>
    /// Toggles the exit popup, which is also bound to Escape in Update. Opening freezes time and
    /// uses unscaled tweens. Closing gives back the time scale that it found (0 under the pause,
    /// help or no-one popup), so its tweens are unscaled too.
    /// </summary>
    public void ActiveGameExitControl()
    {
        if (isExitPopUp.Equals(false))
        {
            timeScaleBeforeExit = Time.timeScale;
            Time.timeScale = 0;

            gameExitPanel.SetActive(true);
            gameExitPanel.GetComponent<Image>().DOFade(0.9f, 0.1f).SetUpdate(true).SetEase(Ease.OutBack);
            gameExitText.DOScale(1f, 0.1f).SetUpdate(true).SetEase(Ease.OutBack);
            gameExitYes.DOScale(1, 0.1f).SetUpdate(true).SetEase(Ease.OutBack);
            gameExitNo.DOScale(1, 0.1f).SetUpdate(true).SetEase(Ease.OutBack);

            isExitPopUp = true;
        }
        else
        {
            Time.timeScale = timeScaleBeforeExit;
            gameExitText.DOScale(0, 0.1f).SetUpdate(true).SetEase(Ease.InBack);
            gameExitYes.DOScale(0, 0.1f).SetUpdate(true).SetEase(Ease.InBack);
            gameExitNo.DOScale(0, 0.1f).SetUpdate(true).SetEase(Ease.InBack);
            gameExitPanel.GetComponent<Image>().DOFade(0, 0.1f).SetUpdate(true).SetEase(Ease.InBack).OnComplete(() => gameExitPanel.SetActive(false));

            isExitPopUp = false;
        }
    }

    /// <summary>
    /// Handler for the exit popup's two buttons: true closes the popup through
    /// ActiveGameExitControl, and false quits the application.
    /// </summary>
    public void ClickExit(bool isYes)
    {
        if (isYes)
        {
            ActiveGameExitControl();
        }
        else
        {
            Application.Quit();
        }

    }

    #endregion

    /// <summary>
    /// Each frame, keeps the drag image 50 units above the pointer while a hero is carried, eases
    /// the coin label toward nowCoin, and toggles the exit popup on Escape.
    /// </summary>
    private void Update()
    {

        if (nowPickHuman != 0)
        {

            nowPickObjTrans.position = Input.mousePosition + new Vector3(0, 50f);
        }

        if (nowCoin != appearCoin)
        {
            // appearCoin moves deltaTime × 10 of the remaining gap each frame, truncated to int,
            // and snaps to nowCoin once within 10. Example: going from 0 toward 1000 at 60 fps,
            // the first frame shows (int)(1000 × 0.1667) = 166.
            appearCoin = (int)Mathf.Lerp(appearCoin, nowCoin, Time.deltaTime * 10f);
            if (Mathf.Abs(nowCoin - appearCoin) < 10)
            {
                appearCoin = nowCoin;
            }
            coinText.text = appearCoin.ToString();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ActiveGameExitControl();
        }
    }

    #region Game Clear, Over

    /// <summary>
    /// sender is the picked-up O_Coin; GainCoin animates its transform toward the coin label and
    /// hides it.
    /// </summary>
    private void OnGainCoin(int gainCoin, O_Coin sender)
    {
        StartCoroutine(GainCoin(gainCoin, sender.transform));
    }

    private void OnGetItem(ItemType param, O_Item sender)
    {
        if (param == ItemType.ITEM_7_COIN)
        {
            StartCoroutine(GainItemCoin(sender.transform));
        }


    }

    /// <summary>
    /// Coin item reward: stage × gainItemCoinMultipleValue, doubled after a double-coin purchase.
    /// Example: wave 6 with a multiple of 10 pays 60, or 120 doubled. The item jumps in place and
    /// grows for 0.7 s, then flies to coinUIWorldPos. The coins are credited and saved when the
    /// flight starts, click_upgrade plays when it finishes, and the item's parent is then
    /// deactivated.
    /// </summary>
    public IEnumerator GainItemCoin(Transform sender)
    {
        int gainCoin = stage * SettingVar.gainItemCoinMultipleValue;

        if (isBuyDoubleCoin)
        {
            gainCoin = gainCoin * 2;
        }

        sender.DOJump(sender.position, 1f, 1, 0.7f);
        sender.DOScale(SettingVar.gainItemCoinScale, 0.7f);

        yield return new WaitForSeconds(0.7f);
        sender.DOMove(coinUIWorldPos, 0.5f).SetEase(Ease.InCirc).OnStepComplete(
            () => M_SoundManager.Instance.click_upgrade.Play()).OnComplete(() =>
            sender.parent.gameObject.SetActive(false));

        sender.parent.GetChild(0).DOScale(0, 0.2f);

        nowCoin = nowCoin + gainCoin;
        nowStageGainCoin = nowStageGainCoin + gainCoin;

        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_NOW_COIN, this, nowCoin);

    }

    /// <summary>
    /// Same sequence as GainItemCoin for an ordinary coin. The amount comes from the event and is
    /// doubled after a double-coin purchase, and the coin object itself is hidden when it lands.
    /// The amount goes into nowCoin, so Update counts the label up, and into nowStageGainCoin,
    /// which the result panel shows.
    /// </summary>
    public IEnumerator GainCoin(int tmpGainCoin, Transform sender)
    {
        int gainCoin = tmpGainCoin;

        if (isBuyDoubleCoin)
        {
            gainCoin = gainCoin * 2;
        }

        sender.DOJump(sender.position, 1f, 1, 0.7f);
        sender.DOScale(SettingVar.gainCoinScale, 0.7f);

        yield return new WaitForSeconds(0.7f);
        sender.DOMove(coinUIWorldPos, 0.5f).SetEase(Ease.InCirc).OnStepComplete(
                       () => M_SoundManager.Instance.click_upgrade.Play()).OnComplete(() =>
            sender.gameObject.SetActive(false));

        nowCoin = nowCoin + gainCoin;
        nowStageGainCoin = nowStageGainCoin + gainCoin;

        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_NOW_COIN, this, nowCoin);

    }
    private void OnStageClearSendUi()
    {
        StartCoroutine(StageClearSendUi());
    }

    /// <summary>
    /// Builds the result panel in its clear form after the last wave of a mode: the next and
    /// middle-title buttons, no retry, 'WAVE n' and the coins gathered. The parts pop in one after
    /// another with short scaled-time waits, and an interstitial ad is requested at the end.
    /// </summary>
    public IEnumerator StageClearSendUi()
    {

        gameClearMiddleTitleButton.gameObject.SetActive(true);
        gameClearTilteButton.gameObject.SetActive(false);
        gameClearNextButton.gameObject.SetActive(false);
        doubleCoinText.SetActive(isBuyDoubleCoin);

        gameOverRetryButton.gameObject.SetActive(false);
        gameClearNextButton.gameObject.SetActive(true);
        isPlaying = false;
        gameClearStageText.text = "WAVE " + stage.ToString();
        gameClearCoinText.text = nowStageGainCoin.ToString();
        gameClearBonusCoinText.text = nowStageGainCoin.ToString();
        yield return new WaitForSeconds(0.6f);
        gameClearPanel.gameObject.SetActive(true);
        gameClearPanel.DOFade(0.85f, 0.2f);

        yield return new WaitForSeconds(0.2f);
        M_SoundManager.Instance.stage_clear.Play();
        gameClearClearText.sprite = gameClearSprite;
        gameClearClearText.SetNativeSize();
        gameClearClearText.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.08f);
        gameClearStageText.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.08f);
        gameClearCoinText.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.15f);
        gameClearAdButton.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack).OnComplete(() => gameClearDoubleText.transform.DOScale(1.2f, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear));
        yield return new WaitForSeconds(0.08f);
        gameClearMiddleTitleButton.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.08f);
        gameClearTryThisText.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        gameEndCreditButton.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        gameEndLeaderbaordButton.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        gameEndAchievementButton.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
        gameClearBadge.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack).OnComplete(
            () => gameClearBadge.transform.DOScale(0.9f, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear));

        M_ThirdPartyManager.Instance.ShowInterstitialAd();

    }

    private void OnStageClear()
    {
        StartCoroutine(StageClear());
    }

    /// <summary>
    /// Forces a garbage collection, waits gameClearShowTime, refreshes the store and slides it back
    /// in with the 0.5 s delay, then requests an interstitial ad.
    /// </summary>
    public IEnumerator StageClear()
    {
        System.GC.Collect();

        yield return new WaitForSeconds(SettingVar.gameClearShowTime);
        ActiveStoreControl(true);
        StartCoroutine(MoveStorePanel(true, false));

        M_ThirdPartyManager.Instance.ShowInterstitialAd();
    }

    private void OnGameOver()
    {
        StartCoroutine(GameOver());
    }



    /// <summary>
    /// Result panel in its game-over form: stops the in-game music, shows retry and title, and
    /// reports 'STAGE n' and the coins gathered. Every wait and tween runs on unscaled time
    /// (WaitForSecondsRealtime and SetUpdate(true)), so the sequence plays even while
    /// Time.timeScale is 0.
    /// </summary>
    public IEnumerator GameOver()
    {
        M_SoundManager.Instance.BGM_in_game.Stop();
        gameClearMiddleTitleButton.gameObject.SetActive(false);
        doubleCoinText.SetActive(isBuyDoubleCoin);

        gameOverRetryButton.gameObject.SetActive(true);
        gameClearNextButton.gameObject.SetActive(false);
        isPlaying = false;
        gameClearStageText.text = "STAGE " + stage.ToString();
        gameClearCoinText.text = nowStageGainCoin.ToString();
        gameClearBonusCoinText.text = nowStageGainCoin.ToString();
        yield return new WaitForSecondsRealtime(0.6f);
        gameClearPanel.gameObject.SetActive(true);
        gameClearPanel.DOFade(0.85f, 0.2f).SetUpdate(true);

        yield return new WaitForSecondsRealtime(0.2f);
        M_SoundManager.Instance.game_over.Play();
        gameClearClearText.sprite = gameOverSprite;
        gameClearClearText.SetNativeSize();
        gameClearClearText.transform.DOScale(1f, 0.2f).SetEase(Ease.OutBack).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.08f);
        gameClearStageText.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.08f);
        gameClearCoinText.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.15f);
        gameClearAdButton.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetUpdate(true).OnComplete(
            () => gameClearDoubleText.transform.DOScale(1.2f, 1f).SetUpdate(true).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear));
        yield return new WaitForSecondsRealtime(0.08f);
        gameClearTilteButton.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.08f);
        gameOverRetryButton.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetUpdate(true);
        yield return new WaitForSecondsRealtime(0.08f);
        gameClearTryThisText.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetUpdate(true);
        gameEndCreditButton.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetUpdate(true);
        gameEndLeaderbaordButton.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetUpdate(true);
        gameEndAchievementButton.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetUpdate(true);
        gameClearBadge.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack).SetUpdate(true).OnComplete(
            () => gameClearBadge.transform.DOScale(0.9f, 1f).SetUpdate(true).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear));

        M_ThirdPartyManager.Instance.ShowInterstitialAd();
    }

    /// <summary>
    /// Starts a run from the store. At least one seat must hold a hero; otherwise the no-one popup
    /// opens. Normal mode starts at wave 1 and hard mode at wave 21. Hard mode's bar position is
    /// offset by 20, so both modes fill the same bar.
    /// </summary>
    public void ClickStart()
    {
        M_SoundManager.Instance.click_general.Play();

        bool isAllNull = true;

        for (int i = 0; i < socketList.Length; i++)
        {
            if (!socketList[i].Equals(0))
            {
                isAllNull = false;
                break;
            }
        }

        if (isAllNull.Equals(false))
        {
            isBossAppear = false;

            StartCoroutine(MoveStorePanel(false, false));

            remainEnemyCount = 0;

            if (M_GameManager.Instance.isNormal)
            {
                stage = 1;

                // DOMoveX with duration 0 places the dot instantly. Example: hard-mode wave 21
                // uses bar position 1, the same as normal wave 1.
                waveDot.transform.DOMoveX(waveBarFrontLeft + (stage) * waveDotOneGap, 0);
                waveBarFront.fillAmount = waveGaugeOneGap * stage;
                waveDotRemainText.text = remainEnemyCount.ToString() + " / " + SettingVar.waveEndEnemyCount[1].ToString();
            }
            else
            {
                stage = 21;

                waveDot.transform.DOMoveX(waveBarFrontLeft + (stage - 20) * waveDotOneGap, 0);
                waveBarFront.fillAmount = waveGaugeOneGap * (stage - 20);
                waveDotRemainText.text = remainEnemyCount.ToString() + " / " + SettingVar.waveEndEnemyCount[21].ToString();

            }

            // Starting hard mode raises a lower best wave to 21 right away.
            if (stage > M_DataManager.Instance.dbUser.bestWave)
            {
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_BEST_WAVE, this, stage);
            }

            M_EventManager.Instance.PostNotification(EVENT_TYPE.STAGE_START, this, stage);

            // Endless yoyo fades make the wave label and the dot base pulse during play.
            waveDotWaveText.DOFade(0.7f, 0.7f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            waveDotBottom.DOFade(0.4f, 0.7f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);

            scoreText.text = "WAVE " + stage;
            waveDotWaveText.text = "WAVE " + stage;

            isPlaying = true;
        }
        else
        {
            ClickNoOneControl(true);
        }
    }

    #endregion

    #region Tutorial

    /// <summary>
    /// Advances the store tutorial one step per call through tutorialIndex. Step 1 follows the
    /// first store opening: it moves the seats, the first hero card and the drag image onto
    /// tutorialPanel and loops the hand from hero 1's card to seat 1. Step 2, after the first drop,
    /// moves the hand to the second card. Step 3, after the second drop, puts the seats back and
    /// points the hand at the upgrade toggle. Step 4, after switching to the dragon tab, pulses the
    /// upgrade panels. Step 5 closes the tutorial and saves completion.
    /// </summary>
    public void ClickTutorial()
    {
        tutorialIndex++;

        if (tutorialIndex.Equals(1))
        {
            // Reparenting under tutorialPanel draws these elements with that panel, and sibling
            // order sets their stacking, since uGUI draws later siblings on top.
            tutorialSeat1.parent = tutorialPanel;
            tutorialSeat2.parent = tutorialPanel;
            tutorialSeat3.parent = tutorialPanel;
            tutorialDragHero1.parent = tutorialPanel;

            tutorialTmpHeroPanel.parent = tutorialDragHeroParent;
            tutorialTmpHeroPanel.SetAsFirstSibling();

            nowPickObjTrans.parent = tutorialPanel;

            tutorialHand.position = tutorialDragHero1.GetChild(0).GetChild(0).position;
            tutorialHand.SetAsLastSibling();
            tutorialPanel.gameObject.SetActive(true);
            tutorialHand.DOMove(tutorialSeat1.GetChild(0).position, 2).SetLoops(-1, LoopType.Restart);
        }
        else if (tutorialIndex.Equals(2))
        {
            tutorialTmpHeroPanel.SetAsFirstSibling();

            tutorialDragHero1.parent = tutorialDragHeroParent;
            tutorialDragHero1.SetAsFirstSibling();

            tutorialDragHero2.parent = tutorialPanel;

            nowPickObjTrans.SetAsLastSibling();

            tutorialHand.position = tutorialDragHero2.GetChild(0).GetChild(0).position;
            tutorialHand.SetAsLastSibling();
            tutorialHand.DOKill();
            tutorialHand.DOMove(tutorialSeat1.GetChild(1).position, 2).SetLoops(-1, LoopType.Restart);
        }
        else if (tutorialIndex.Equals(3))
        {
            tutorialDragHero2.parent = tutorialDragHeroParent;
            tutorialDragHero2.SetAsFirstSibling();

            tutorialDragHero1.SetAsFirstSibling();

            tutorialTmpHeroPanel.parent = transform;
            tutorialTmpHeroPanel.gameObject.SetActive(false);

            tutorialSeat1.parent = tutorialSeatParent;
            tutorialSeat2.parent = tutorialSeatParent;
            tutorialSeat3.parent = tutorialSeatParent;

            nowPickObjTrans.parent = storeSelectPanel.transform;
            nowPickObjTrans.SetAsLastSibling();

            tutorialUpgradeTogglePanel.position = tutorialTogglePanel.position;
            tutorialUpgradeTogglePanel.gameObject.SetActive(true);

            tutorialHand.DOKill();
            tutorialHand.SetAsLastSibling();

            tutorialHand.position = tutorialToggleUpgradeButton.position;
            tutorialHand.DOMoveY(tutorialHand.transform.position.y - 10, 0.8f).SetLoops(-1, LoopType.Yoyo);
            tutorialHandText.text = "CLICK";
        }
        else if (tutorialIndex.Equals(4))
        {
            tutorialUpgradeTogglePanel.gameObject.SetActive(false);

            tutorialEndPanel.transform.SetAsLastSibling();
            tutorialEndPanel.SetActive(true);

            tutorialHand.DOKill();
            tutorialHand.gameObject.SetActive(false);

            tutorialDragonUpgradePanel.position = tutorialStorePanelDragonUpgradePanel.position;
            tutorialCastleUpgradePanel.position = tutorialStorePanelCastleUpgradePanel.position;

            tutorialDragonUpgradePanel.SetAsLastSibling();
            tutorialCastleUpgradePanel.SetAsLastSibling();

            tutorialDragonUpgradePanel.gameObject.SetActive(true);


            // The two pulses run in turn, each 4 yoyo loops of 0.2 s, so 1.6 s pass before the end
            // panel's Button component is enabled.
            tutorialDragonUpgradePanel.DOScale(1.1f, 0.2f).SetLoops(4, LoopType.Yoyo).OnComplete(() =>
            {
                tutorialCastleUpgradePanel.DOScale(1.1f, 0.2f).SetLoops(4, LoopType.Yoyo).OnComplete(() =>
                {
                    tutorialEndPanel.GetComponent<Button>().enabled = true;
                });

            });

            tutorialCastleUpgradePanel.gameObject.SetActive(true);
        }
        else if (tutorialIndex.Equals(5))
        {
            tutorialEndPanel.SetActive(false);
            tutorialPanel.gameObject.SetActive(false);
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_IS_COMPLETE_TUTORIAL, this, true);
            isTutorial = false;
        }
    }

    #endregion

    #region Sound
    /// <summary>
    /// Reads the saved mute flags and posts them, swaps the title music for the in-game music, and
    /// sets both toggle icons.
    /// </summary>
    private void InitSoundVar()
    {
        isBgmMute = M_DataManager.Instance.dbUser.isBGMMute;
        isSfxMute = M_DataManager.Instance.dbUser.isEffectMute;

        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_BGM_MUTE, this, isBgmMute);
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, isSfxMute);

        M_SoundManager.Instance.BGM_title.Stop();
        M_SoundManager.Instance.BGM_in_game.Play();

        if (isBgmMute)
        {
            bgmImage.sprite = bgmOffSprite;
        }
        else
        {
            bgmImage.sprite = bgmOnSprite;
        }

        if (isSfxMute)
        {
            sfxImage.sprite = sfxOffSprite;
        }
        else
        {
            sfxImage.sprite = sfxOnSprite;
        }
    }

    public void ClickSoundControl(bool isBgm)
    {
        if (isBgm)
        {
            SetBgm();
        }
        else
        {
            SetSfx();
        }

    }

    /// <summary>
    /// Flips the music mute flag, posts it and updates the icon; SetSfx does the same for sound
    /// effects.
    /// </summary>
    public void SetBgm()
    {
        if (isBgmMute.Equals(true))
        {
            isBgmMute = false;
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_BGM_MUTE, this, isBgmMute);
            bgmImage.sprite = bgmOnSprite;
        }
        else
        {
            isBgmMute = true;
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_BGM_MUTE, this, isBgmMute);
            bgmImage.sprite = bgmOffSprite;
        }
    }

    public void SetSfx()
    {
        if (isSfxMute.Equals(true))
        {
            isSfxMute = false;
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, isSfxMute);
            sfxImage.sprite = sfxOnSprite;
        }
        else
        {
            isSfxMute = true;
            M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, isSfxMute);
            sfxImage.sprite = sfxOffSprite;
        }
    }
    #endregion

    /// <summary>
    /// Reward for a watched video: adds this run's coins (nowStageGainCoin) a second time, saves
    /// the balance and reloads the in-game scene.
    /// </summary>
    public void OnVideoReward()
    {
        M_SoundManager.Instance.reward_ads.Play();
        nowCoin = nowCoin + nowStageGainCoin;

        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_NOW_COIN, this, nowCoin);
        coinText.text = nowCoin.ToString();

        M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, (int)GAME_STATE.IN_GAME);
    }

    #region Pause
    /// <summary>
    /// Toggles pause. Time stops at 0 while paused, so the popup tweens use unscaled time. Resuming
    /// sets the time scale to 1 and deactivates the panel after its fade.
    /// </summary>
    public void ClickPauseControl()
    {
        M_SoundManager.Instance.click_general.Play();
        if (isPause.Equals(false))
        {
            pausePanel.SetActive(true);
            pausePanel.GetComponent<Image>().DOFade(0.8f, 0.1f).SetUpdate(true);
            pausePopUp.transform.DOScale(1, 0.1f).SetUpdate(true);
            Time.timeScale = 0f;
            pausePanel.SetActive(true);
            isPause = true;
        }
        else
        {
            pausePopUp.transform.DOScale(0, 0.1f).SetUpdate(true);
            pausePanel.GetComponent<Image>().DOFade(0, 0.1f).SetUpdate(true).OnComplete(
                () => pausePanel.SetActive(false));
            Time.timeScale = 1;
            isPause = false;
        }
    }

    /// <summary>
    /// Fades the fade image in on unscaled time, which also runs while paused, then posts
    /// CHANGE_SCENE for the in-game state; ClickTitle does the same with scene value 1.
    /// </summary>
    public void ClickRestart()
    {
        M_SoundManager.Instance.click_general.Play();
        fadeImage.gameObject.SetActive(true);
        fadeImage.DOFade(1, 0.2f).SetUpdate(true).OnComplete(()
            => M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, (int)GAME_STATE.IN_GAME));
    }

    public void ClickTitle()
    {
        M_SoundManager.Instance.click_general.Play();
        fadeImage.gameObject.SetActive(true);
        fadeImage.DOFade(1, 0.2f).SetUpdate(true).OnComplete(()
            => M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_SCENE, this, 1));
    }

    public void ClickBuyNoAds()
    {
        M_SoundManager.Instance.click_general.Play();
    }

    public void ClickRestore()
    {
        M_SoundManager.Instance.click_general.Play();
    }

    public void ClickRate()
    {
        M_SoundManager.Instance.click_general.Play();
    }

    public void ClickFacebook()
    {
        M_SoundManager.Instance.click_general.Play();
    }

    public void ClickLeaderboard()
    {
        M_SoundManager.Instance.click_general.Play();
        M_ThirdPartyManager.Instance.ShowLeaderBoard();
    }

    public void ClickAchievement()
    {
        M_SoundManager.Instance.click_general.Play();
        M_ThirdPartyManager.Instance.ShowAchievement();
    }

    public void ClickQuit()
    {
        M_SoundManager.Instance.click_general.Play();
        Application.Quit();
    }

    public void ClickRewardAd()
    {
        M_SoundManager.Instance.click_general.Play();
        M_ThirdPartyManager.Instance.ShowRewardAd();
    }
    #endregion

    public void ActiveCredit(bool isActive)
    {
        M_SoundManager.Instance.click_general.Play();
        creditPanel.SetActive(isActive);
    }

    /// <summary>
    /// Adds tmp coins, posts hero 15's level as 3, refreshes both store tabs and saves the balance.
    /// </summary>
    public void TmpCoinUp(int tmp)
    {
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue(15, 3));

        nowCoin = nowCoin + tmp;
        coinText.text = nowCoin.ToString();
        RenewHero();
        RenewDragon();
        M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_NOW_COIN, this, nowCoin);
    }

    public Transform storeRestore;
    /// <summary>
    /// Hero images of the active dragon's seats, 0-based, so seat n uses entry n − 1.
    /// ActiveDragonPanel rebuilds the array from the panel's child 2 on every dragon change.
    /// </summary>
    [SerializeField]
    Image[] nowDragonHumanImage;
    public Image[] dragonHumanImage0;
    public Image[] dragonHumanImage1;
    public Image[] dragonHumanImage2;
    public Image[] dragonHumanImage3;
    public Image[] dragonHumanImage4;
    public Image[] dragonHumanImage5;
    public Image[] dragonHumanImage6;
    public Image[] dragonHumanImage7;

    /// <summary>
    /// Seat outlines of the active dragon, 0-based like nowDragonHumanImage and rebuilt from the
    /// panel's child 1.
    /// </summary>
    Image[] nowSeatImage;
    public Image[] seatImage0;
    public Image[] seatImage1;
    public Image[] seatImage2;
    public Image[] seatImage3;
    public Image[] seatImage4;
    public Image[] seatImage5;
    public Image[] seatImage6;
    public Image[] seatImage7;

    /// <summary>
    /// Hero being dragged, or 0 when none is. Update moves the drag image, and the seat enter and
    /// exit handlers act, only while it is nonzero.
    /// </summary>
    int nowPickHuman = 0;

    public Transform nowPickObjTrans;

    /// <summary>
    /// Seat under the pointer during a drag (1-based), or -1. A release places the hero only when
    /// this is set.
    /// </summary>
    int nowEnterDragonIndex = -1;
    /// <summary>
    /// Seat a drag started from through ClickHumanInDragon, or -1; PointUpDragon resets it on
    /// release.
    /// </summary>
    int firstClickDragonIndex = -1;

    bool isClickDragonInHero = false;

    GameObject[] newObject;
    bool isRestoreComplete;

    public GameObject[] respawnIconList;

    public Transform noAdsCoinTextPos;

    public GameObject[] dragonPanelList;

    public Sprite[] humanSpriteList;

    /// <summary>
    /// Seat contents of the current dragon. Index n is seat n, and each value is a hero index or 0
    /// for empty; slot 0 is not a seat. The length is dragonSize[dragonLevel] + 1.
    /// </summary>
    int[] socketList;

    int stage = 1;
    int bestWave = 1;

   
    public Image[] nowDragonBackImage;
    public Image toggleTopImage;

    Button[] upgradeHeroButton;
    Text[] upgradeHeroCoinText;
    Text[] heroLevelText;
    Text[] heroAttackText;
    Text[] heroHpText;

    Image[] heroSelectImage;

    GameObject[] lockImage;

    EventTrigger[] dragHeroPanelButton;

    /// <summary>
    /// Hero levels indexed by hero number, taken from dbUser in Start; 0 means not owned.
    /// </summary>
    int[] heroLevel;

    public Transform heroViewPanel;

    public Transform scoreTrans;
    public Text scoreText;

    public Transform topPauseButtonTrans;

    float firstPauseButtonY;

    bool isPlaying;

    float firstStageTextPosY = 0;

    public Text coinText;

    /// <summary>
    /// The real coin balance. appearCoin is the number on the coin label, which Update eases toward
    /// it.
    /// </summary>
    int nowCoin;

    int dragonLevel = 0;
    int castleLevel;

    public GameObject dragonSelectPanel;
    public GameObject humanSelectPanel;
    public GameObject inAppSelectPanel;

    public Sprite toggleHeroSprite;
    public Sprite toggleDragonSprite;
    public Sprite toggleCashSprite;

    public GameObject touchPanel;

    bool isViewInit = false;
    public Image fadeImage;

    int nowStageGainCoin = 0;

    bool isBuyDoubleCoin;
    bool isBuyNoAds;

    /// <summary>
    /// Ensures one boss request per wave; it is cleared when a wave starts.
    /// </summary>
    bool isBossAppear;

    /// <summary>
    /// Kills counted in the current wave, capped at waveEndEnemyCount[stage].
    /// </summary>
    int remainEnemyCount;

    public Transform waveImageObjectMoveTrans;
    public Transform waveImageObject;
    public Text waveDotWaveText;
    public Text waveDotText;
    public GameObject waveDotBossText;
    public Image waveDotBottom;
    public Text waveDotRemainText;

    public Transform waveDot;
    public Image waveBarFront;

    float waveGaugeOneGap;

    public GameObject noOnePanel;
    public GameObject noOnePopUp;

    float waveBarFrontLeft;
    float waveDotOneGap;

    public Transform waveBarPivot1;
    public Transform waveBarPivot2;

    /// <summary>
    /// isGameFinish stops kill counting once the wave-20 boss is requested. waveFinish stops it
    /// only between a boss death and the next wave's start.
    /// </summary>
    bool isGameFinish = false;
    bool waveFinish = false;

    public GameObject storeSelectPanel;
    public GameObject storeDragonPanel;
    public GameObject storePanel;
    float firstStorePanelLocalY;

    bool isTutorialToggleClick = false;

    bool isInAppSelectPanelActive = false;

    public GameObject inAppIcon;
    public GameObject coinIcon;

    public Text DragonUpgradeLevelText;

    public Text OneProductGoldSwordLevelText;
    public Text OneProductGoldArrowLevelText;
    public Text OneProductGoldMagicLevelText;
    public Text OneProductRedSwordLevelText;
    public Text OneProductRedArrowLevelText;
    public Text OneProductRedMagicLevelText;
    public Text OneProductPurpleSwordLevelText;
    public Text OneProductPurpleArrowLevelText;
    public Text OneProductPurpleMagicLevelText;

    public Text PackProductGoldSwordLevelText;
    public Text PackProductGoldArrowLevelText;
    public Text PackProductGoldMagicLevelText;
    public Text PackProductRedSwordLevelText;
    public Text PackProductRedArrowLevelText;
    public Text PackProductRedMagicLevelText;
    public Text PackProductPurpleSwordLevelText;
    public Text PackProductPurpleArrowLevelText;
    public Text PackProductPurpleMagicLevelText;

    public GameObject doubleCoinSoldOutPanel;
    public Button dragonInAppUpgradeButton;

    public Button castleUpgradeButton;
    public Text castleUpgradeCoinText;
    public Text castleLevelText;
    public Text castleHpText;

    public Button dragonUpgradeButton;
    public Text dragonUpgradeCoinText;

    public Text dragonLevelText;
	public Text dragonNameText;
	public Text dragonSocketText;


    public Image inGameTutorialPanel;
    public Transform inGameTutorialImage;

    public GameObject gameExitPanel;
    public Transform gameExitText;
    public Transform gameExitYes;
    public Transform gameExitNo;

    bool isExitPopUp;
    float timeScaleBeforeExit;

    int appearCoin;

    public Transform coinImagObject;

    Vector3 coinUIWorldPos;

    /// <summary>
    /// gameclearpanel
    /// </summary>
    public Transform gameClearMiddleTitleButton;
    public Image gameClearPanel;
    public Text gameClearStageText;
    public GameObject doubleCoinText;

    public Transform gameEndLeaderbaordButton;
    public Transform gameEndAchievementButton;
    public Transform gameEndCreditButton;

    public Transform gameOverRetryButton;
    public Image gameClearClearText;
    public Transform gameClearAdButton;
    public Transform gameClearTilteButton;
    public Transform gameClearNextButton;
    public Transform gameClearBadge;
    public Transform gameClearDoubleText;
    public Transform gameClearTryThisText;

    public Text gameClearCoinText;
    public Text gameClearBonusCoinText;
    public Sprite gameOverSprite;
    public Sprite gameClearSprite;

    bool isTutorial = false;

    /// <summary>
    /// Step counter for ClickTutorial, starting at 0 so the first call runs step 1.
    /// </summary>
    int tutorialIndex = 0;

    public Transform tutorialTmpHeroPanel;
    public Transform tutorialHand;
    public Text tutorialHandText;
    public Transform tutorialPanel;
    public Transform tutorialSeat1;
    public Transform tutorialSeat2;
    public Transform tutorialSeat3;
    public Transform tutorialSeatParent;
    public Transform tutorialDragHero1;
    public Transform tutorialDragHero2;
    public Transform tutorialDragHeroParent;
    public Transform tutorialToggleUpgradeButton;

    public Transform tutorialTogglePanel;
    public Transform tutorialUpgradeTogglePanel;
    public Transform tutorialStorePanelDragonUpgradePanel;
    public Transform tutorialStorePanelCastleUpgradePanel;


    public Transform tutorialDragonUpgradePanel;
    public Transform tutorialCastleUpgradePanel;

    public GameObject tutorialEndPanel;

    #region SoundVar
    bool isBgmMute;
    bool isSfxMute;

    public Image bgmImage;
    public Image sfxImage;

    public Sprite bgmOnSprite;
    public Sprite bgmOffSprite;
    public Sprite sfxOnSprite;
    public Sprite sfxOffSprite;
    #endregion

    bool isPause = false;
    public GameObject pausePanel;
    public GameObject pausePopUp;

    public GameObject creditPanel;


    
}
