/*
 * Drives the title screen: it fades in, shows the best wave, unlocks hard mode after a normal
 * clear, hides the no-ads and restore buttons for no-ads buyers, and loops animations on the eye
 * transforms and beldavoSpeak. Start requests the banner and cross-promotion from
 * M_ThirdPartyManager and subscribes to NO_ADS_BUTTON_INACTIVE, so a purchase made on this screen
 * hides those buttons. One frame later it switches to title music, counts the visit and posts the
 * saved mute flags as events. Button handlers play a click sound and forward to
 * M_ThirdPartyManager, M_DataManager or scene-change events, and Escape toggles an exit panel that
 * pauses time while it is open.
 */
using ZennoVia;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class M_TitleUIManager : MonoBehaviour
{
    public GameObject noAdsButton;
    public GameObject restoreButton;
    public Button hardStartButton;
    public GameObject lockImage;
    public Image fadeImage;
    public Text stageText;

    float firstCameraSize;
    Vector3 firstCameraPos;

    public Transform eye1;
    public Transform eye2;
    public Transform beldavoSpeak;

    /// <summary>
    /// Starting positions, saved so that EyeMove can return the eyes there on each cycle.
    /// </summary>
    Vector3 eye1FirstPos;
    Vector3 eye2FirstPos;

    public Transform eye1MovePos1;
    public Transform eye1MovePos2;

    public Transform eye2MovePos1;
    public Transform eye2MovePos2;

    /// <summary>
    /// Copies of the saved mute flags, filled in InitSoundVar.
    /// </summary>
    bool isBgmMute;
    bool isSfxMute;

    public GameObject gameExitPanel;
    public Transform gameExitText;
    public Transform gameExitYes;
    public Transform gameExitNo;
    /// <summary>
    /// Flipped on every ActiveGameExitControl call, so both Escape and the panel buttons toggle the
    /// panel open and shut.
    /// </summary>
    bool isExitPopUp = false;


    public GameObject rateUsPanel;
    public Transform rateUsText;
    public Transform rateUsYes;
    public Transform rateUsNo;

    void Start()
    {
        eye1FirstPos = eye1.transform.position;
        eye2FirstPos = eye2.transform.position;



        InitEventListener();

        // The exit panel sets timeScale to 0, so this ensures the title runs at normal speed even
        // if the previous scene was left paused.
        Time.timeScale = 1;
        FadeControl(true);

        // For example, a bestWave of 12 shows "BEST 12".
        stageText.text = "BEST " + M_DataManager.Instance.dbUser.bestWave.ToString();

        // Relies on M_ThirdPartyManager's Awake having already set Instance.
        M_ThirdPartyManager.Instance.BannerInit();

        M_ThirdPartyManager.Instance.ShowCrossMarketing();


        if (M_DataManager.Instance.dbUser.isNormalClear)
        {
            lockImage.SetActive(false);
            hardStartButton.interactable = true;
            
        }
        else
        {
            lockImage.SetActive(true);
            hardStartButton.interactable = false;
        }

        if (M_DataManager.Instance.dbUser.isBuyNoAds)
        {
            noAdsButton.SetActive(false);
            restoreButton.SetActive(false);
        }
        else
        {
            noAdsButton.SetActive(true);
            restoreButton.SetActive(true);
        }
  

        // Sound, visit-count and mute work is deferred by one frame inside this coroutine.
        StartCoroutine(TmpStartActiveStore());



        StartCoroutine(EyeMove());

        // Loops forever with Yoyo: the scale goes to 1.2 over 0.5 s and then back, so one full
        // pulse takes 1 s.
        beldavoSpeak.DOScale(1.2f, 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Endless loop. The eyes glide to the first targets over 0.8 s and hold until 2 s have passed,
    /// dart to the second targets in 0.4 s, then return to their start in 0.5 s, giving a 4.5 s
    /// cycle. Both the waits and the tweens use scaled time, so the loop freezes while the exit
    /// panel holds timeScale at 0.
    /// </summary>
    public IEnumerator EyeMove()
    {
        while(true)
        {
            eye1.DOMove(eye1MovePos1.position, 0.8f);
            eye2.DOMove(eye2MovePos1.position, 0.8f);
			
			yield return new WaitForSeconds(2f);


            eye1.DOMove(eye1MovePos2.position, .4f);
            eye2.DOMove(eye2MovePos2.position, .4f);
			
			yield return new WaitForSeconds(0.5f);


            eye1.DOMove(eye1FirstPos, 0.5f);
            eye2.DOMove(eye2FirstPos, 0.5f);
			
			yield return new WaitForSeconds(2f);
        }
    }



    public void ForceStart()
    {
        M_DataManager.Instance.StartForce();
    }

    /// <summary>
    /// Reads the saved mute flags and posts them as events so that listeners can apply them.
    /// </summary>
    void InitSoundVar()
    {
        isBgmMute = M_DataManager.Instance.dbUser.isBGMMute;
        isSfxMute = M_DataManager.Instance.dbUser.isEffectMute;

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_BGM_MUTE, this, isBgmMute);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_IS_EFFECT_MUTE, this, isSfxMute);

    }
    /// <summary>
    /// yield return null waits one frame, so this runs after the Start methods of objects loaded
    /// with the scene. The visit count is raised by one and sent as an event. The rate panel opens
    /// only when the new count exactly equals SettingVar.ratePopupVisitCount; with a value of 3,
    /// for example, it opens only when the count reaches 3.
    /// </summary>
    public IEnumerator TmpStartActiveStore()
    {
        yield return null;

        M_SoundManager.Instance.BGM_in_game.Stop();
        M_SoundManager.Instance.BGM_title.Play();

        int tmp = M_DataManager.Instance.dbUser.visitCount + 1;
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.UPDATE_DB_VISIT_COUNT, this, tmp);
        if (tmp == SettingVar.ratePopupVisitCount)
        {
            ActiveRateUsControl(true);
        }

        InitSoundVar();
    }

    /// <summary>
    /// Only NO_ADS_BUTTON_INACTIVE is handled; any other event type is ignored.
    /// </summary>
    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EnumList.EVENT_TYPE.NO_ADS_BUTTON_INACTIVE:
                OnNoAdsButtonInactive();
                break;
        }
    }

    void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.NO_ADS_BUTTON_INACTIVE, OnEvent);
    }

    /// <summary>
    /// true fades the overlay out and deactivates it when the fade finishes; false activates it and
    /// fades it to opaque.
    /// </summary>
    void FadeControl(bool isStart)
    {
        if (isStart)
        {
            fadeImage.DOFade(0f, 0.5f).OnComplete(() => fadeImage.gameObject.SetActive(false));
        }
        else
        {
            fadeImage.gameObject.SetActive(true);
            fadeImage.DOFade(1f, 0.5f);
        }
    }

    void OnNoAdsButtonInactive()
    {
        noAdsButton.SetActive(false);
        restoreButton.SetActive(false);
    }

    /// <summary>
    /// When opening, it sets timeScale to 0 and uses SetUpdate(true) so the pop-in tweens run on
    /// unscaled time. When closing, it restores timeScale to 1 first, so the scaled close tweens
    /// can play and deactivate the panel.
    /// </summary>
    public void ActiveGameExitControl()
    {
        if (!isExitPopUp)
        {
            Time.timeScale = 0;
            gameExitPanel.SetActive(true);
            gameExitPanel.GetComponent<Image>().DOFade(0.9f, 0.1f).SetUpdate(true).SetEase(Ease.OutBack);
            gameExitText.DOScale(1f, 0.1f).SetUpdate(true).SetEase(Ease.OutBack);
            gameExitYes.DOScale(1f, 0.1f).SetUpdate(true).SetEase(Ease.OutBack);
            gameExitNo.DOScale(1f, 0.1f).SetUpdate(true).SetEase(Ease.OutBack);
            isExitPopUp = true;
        }
        else
        {
            Time.timeScale = 1;
            gameExitText.DOScale(0f, 0.1f).SetEase(Ease.InBack);
            gameExitYes.DOScale(0f, 0.1f).SetEase(Ease.InBack);
            gameExitNo.DOScale(0f, 0.1f).SetEase(Ease.InBack);

            gameExitPanel.GetComponent<Image>().DOFade(0, 0.1f).SetEase(Ease.InBack).OnComplete(() => gameExitPanel.SetActive(false));

            isExitPopUp = false;


        }
    }

    /// <summary>
    /// Uses scaled-time tweens without pausing, and the panel object is deactivated only after its
    /// fade-out finishes.
    /// </summary>
    public void ActiveRateUsControl(bool isActive)
    {
        if (isActive)
        {
            rateUsPanel.SetActive(true);
            rateUsPanel.GetComponent<Image>().DOFade(0.9f, 0.1f).SetEase(Ease.OutBack);
            rateUsText.DOScale(1f, 0.1f).SetEase(Ease.OutBack);
            rateUsYes.DOScale(1f, 0.1f).SetEase(Ease.OutBack);
            rateUsNo.DOScale(1f, 0.1f).SetEase(Ease.OutBack);

        }
        else
        {
            rateUsText.DOScale(0f, 0.1f).SetEase(Ease.InBack);
            rateUsYes.DOScale(0f, 0.1f).SetEase(Ease.InBack);
            rateUsNo.DOScale(0f, 0.1f).SetEase(Ease.InBack);

            rateUsPanel.GetComponent<Image>().DOFade(0, 0.1f).SetEase(Ease.InBack).OnComplete(() => rateUsPanel.SetActive(false));

        }
    }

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

    /// <summary>
    /// Update keeps running while timeScale is 0, so Escape can also close the panel while the game
    /// is paused.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ActiveGameExitControl();
        }
    }

    /// <summary>
    /// The mode is stored on M_GameManager before the fade starts, and CHANGE_SCENE is posted only
    /// once the 0.5 s fade to black completes.
    /// </summary>
    public void ClickStart(bool isNormal)
    {
        M_SoundManager.Instance.click_general.Play();


        M_GameManager.Instance.isNormal = isNormal;
        fadeImage.gameObject.SetActive(true);
        fadeImage.DOFade(1f, 0.5f).OnComplete(() =>
        {
            M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, this, (int)EnumList.GAME_STATE.IN_GAME);

        });
    }

    void GoToInGame()
    {
        M_SoundManager.Instance.BGM_title.Stop();
        M_SoundManager.Instance.BGM_in_game.Play();
    }

    /// <summary>
    /// Posts the scene change at once, with no fade and without changing isNormal.
    /// </summary>
    public void ClickRestart()
    {
        M_SoundManager.Instance.click_general.Play();

        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, this, (int)EnumList.GAME_STATE.IN_GAME);

    }

    public IEnumerator ActiveControlLoading()
    {
        yield return new WaitForSeconds(10f);
    }

    public void ClickBuyNoAds()
    {
        M_SoundManager.Instance.click_general.Play();

        StartCoroutine(ActiveControlLoading());
    }

    /// <summary>
    /// Forwards to the store's restore flow through M_ThirdPartyManager.RestoreItem.
    /// </summary>
    public void ClickRestore()
    {
        M_SoundManager.Instance.click_general.Play();

        M_ThirdPartyManager.Instance.RestoreItem();
    }
    public void ClickRate()
    {
        M_SoundManager.Instance.click_general.Play();

        M_ThirdPartyManager.Instance.ClickRate();
    }

    public void ClickFacebook()
    {
        M_SoundManager.Instance.click_general.Play();

        M_ThirdPartyManager.Instance.ClickFacebook();
    }
    public void ClickUtube()
    {
        M_SoundManager.Instance.click_general.Play();

        M_ThirdPartyManager.Instance.ClickUtube();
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

    public void ClickMoreGame()
    {
        M_SoundManager.Instance.click_general.Play();

        M_ThirdPartyManager.Instance.ClickMoreGame();
    }

    public void ClickQuit()
    {
        M_SoundManager.Instance.click_general.Play();
        Application.Quit();
    }

    /// <summary>
    /// Passes the id unchanged to M_ThirdPartyManager.PurchaseItem and, unlike the other buttons,
    /// plays no click sound.
    /// </summary>
    public void ClickBuyProduct(string id)
    {
        M_ThirdPartyManager.Instance.PurchaseItem(id);
    }
}
