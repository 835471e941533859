/*
 * Runs the egg-select title screen: it fades the scene in, lets the player pick one of the eggs by
 * clicking, zooms the camera onto that egg, and fades out to request the in-game scene. Clicks are
 * read each frame in Update and turned into an egg index by CastRay, which passes it to ClickEgg.
 * ClickEggBack undoes a selection using the camera size and position saved in Start. The Escape
 * key and the exit buttons toggle a pause popup that freezes time. While the popup is open, clicks
 * and the decorative rotation stop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ZennoVia;

public class M_SelectUIManager : MonoBehaviour {

    public Image fadeImage;
    public Text stageText;
    public GameObject selectText;
    public GameObject titleBottomUI;
    public GameObject backButton;
    public GameObject mulObject;
    public Transform magicLine2;
    /// <summary>
    /// Camera zoom and position captured in Start, so that ClickEggBack can return the camera to
    /// the overview.
    /// </summary>
    float firstCameraSize;
    Vector3 firstCameraPos;

    // --- 알 선택 --- 
    public GameObject[] eggList;
    /// <summary>
    /// Filled at the end of Start, index for index with eggList, and used to fade eggs in and out.
    /// </summary>
    SpriteRenderer[] eggImageList;
    public Sprite[] dragonImageList;
    public Camera mainCamera;
    int nowEgg = -1; // -1: 알 미선택 0~ 알 선택

    //게임 종료 
    public GameObject gameExitPanel;
    public Transform gameExitText;
    public Transform gameExitYes;
    public Transform gameExitNo;
    /// <summary>
    /// True while the exit popup is shown; ActiveGameExitControl flips it on each call.
    /// </summary>
    bool isExitPopUp = false;


    /// <summary>
    /// True fades the overlay to transparent and then deactivates it so it no longer covers the
    /// scene; false reactivates it and fades it back to opaque over 0.5 s.
    /// </summary>
    void FadeControl(bool isStart)
    {
        if(isStart == true)
        {
            fadeImage.DOFade(0, 0.5f).OnComplete(() => { fadeImage.gameObject.SetActive(false);   });
        }
        else
        {
            fadeImage.gameObject.SetActive(true);
            fadeImage.DOFade(1, 0.5f);
        }
        
    }

    /// <summary>
    /// Waits 0.4 s, then reselects nowEgg with isFirstSelect false, so the back button stays
    /// hidden.
    /// </summary>
    public IEnumerator StartEgg()
    {
        yield return new WaitForSeconds(0.4f);
        ClickEgg(nowEgg, false);
    }
    
  

    void Start()
    {
        // Zero-duration tweens hide the bottom UI and the back button at once, until an egg is
        // picked.
        titleBottomUI.transform.DOScale(0,0);
        backButton.transform.DOScale(0, 0);

        eggImageList = new SpriteRenderer[eggList.Length];


        if (nowEgg == -1)
        {
            backButton.transform.DOScale(0, 0);
            selectText.transform.localScale = Vector3.one;
            selectText.transform.DOScale(1.1f, 1.0f).SetLoops(-1, LoopType.Yoyo);  
        }
        else
        {
            selectText.transform.localScale = Vector3.zero;
            for (int i = 0; i < eggImageList.Length; i++)
            {
                eggList[i].GetComponent<CircleCollider2D>().enabled = false;
            }
            StartCoroutine(StartEgg());
        }
 
        FadeControl(true);

        // The saved values are what ClickEggBack tweens back to.
        firstCameraSize = mainCamera.orthographicSize;
        firstCameraPos = mainCamera.transform.position;

        for (int i = 0; i < eggImageList.Length; i++)
        {
            eggImageList[i] = eggList[i].GetComponent<SpriteRenderer>();
        }
    }

    public void ClickExit(bool isYes)
    {
        if(isYes == true)
        {
            ActiveGameExitControl();
        }
        else
        {
            Application.Quit();
        }
    }

    void Update () {
        magicLine2.Rotate(0, 0, Time.deltaTime * 5);

        // A click lasts one frame, so it is read here and not in FixedUpdate; frozen time (the
        // exit prompt) still ignores it.
        if (Input.GetMouseButtonDown(0) && Time.timeScale > 0)
        {
            CastRay();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ActiveGameExitControl();
        }
    }



    /// <summary>
    /// Acts as a toggle. Opening sets timeScale to 0, so its tweens use SetUpdate(true) to run on
    /// unscaled time. Closing restores timeScale to 1 first, so normal tweens are enough. The panel
    /// is deactivated only once its fade reaches 0.
    /// </summary>
    public void ActiveGameExitControl()
    {
        if (isExitPopUp == false)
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
            gameExitPanel.GetComponent<Image>().DOFade(0f, 0.1f).SetEase(Ease.InBack).OnComplete(() => { gameExitPanel.SetActive(false); });
            isExitPopUp = false;
        }
    }


    // --- 알 선택 ---- 
    void CastRay() 
    {
        //Create a Vector2 to store mouse position
        Vector2 mousePosition = UnityEngine.Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // Cast a ray at the mouse position.
        RaycastHit2D hit = Physics2D.Raycast(mousePosition, Vector2.zero, 0f);
        

        //Raycast will not hit any objects if collider is null
        if (hit.collider != null)
        {
            // Tags map to indices 0 to 5, which must match the order of eggList and eggImageList,
            // or the camera will zoom to the wrong egg.
            if (hit.collider.tag.Equals("Title0EggRed"))
            {
                ClickEgg(0, true);
            }
            else if (hit.collider.tag.Equals("Title1EggPurple"))
            {
                ClickEgg(1, true);
            }
            else if (hit.collider.tag.Equals("Title2EggYellow"))
            {
                ClickEgg(2, true);
            }
            else if (hit.collider.tag.Equals("Title3EggGreen"))
            {
                ClickEgg(3, true);
            }
            else if (hit.collider.tag.Equals("Title4EggBlue"))
            {
                ClickEgg(4, true);
            }
            else if (hit.collider.tag.Equals("Title5EggBlack"))
            {
                ClickEgg(5, true);
            }
        }
    }

    /// <summary>
    /// Reverses ClickEgg. It clears the selection, shrinks the bottom UI and back button, and
    /// tweens the camera back to its saved size and position. It also re-enables and fades in every
    /// egg.
    /// </summary>
    public void ClickEggBack()
    {
        nowEgg = -1;
        titleBottomUI.transform.DOScale(0, 0.3f).SetEase(Ease.InExpo);
        backButton.transform.DOScale(0, 0.3f).SetEase(Ease.InExpo);

        mainCamera.DOOrthoSize(firstCameraSize, 0.3f).SetEase(Ease.InExpo);
        selectText.SetActive(true);
        
        // The yoyo pulse restarts only after the text has grown back to full size, so the two
        // tweens do not overlap.
        selectText.transform.DOScale(1.0f, 0.3f).OnComplete(() => { selectText.transform.DOScale(1.1f, 1.0f).SetLoops(-1,LoopType.Yoyo);

        }).SetEase(Ease.InExpo);

        mainCamera.transform.DOMove(firstCameraPos,0.3f).SetEase(Ease.InExpo);

        for (int i = 0; i < eggImageList.Length; i++)
        {
            eggList[i].SetActive(true);
            eggImageList[i].DOFade(1f, 0.3f);
        }

        mulObject.SetActive(true);
    }


    /// <summary>
    /// eggIndex must be a valid index into eggList. The camera centres 0.85 units below the egg and
    /// keeps its own z. For example, an egg at (2, 3) moves the camera to (2, 2.15), zoomed to an
    /// orthographic size of 5.
    /// </summary>
    public void ClickEgg(int eggIndex, bool isFirstSelect)
    {

        nowEgg = eggIndex;

        titleBottomUI.transform.DOScale(1, 0.3f).SetEase(Ease.InExpo);

        // Kills the endless yoyo pulse first; otherwise it would keep fighting the shrink tween.
        selectText.transform.DOKill();
        selectText.transform.DOScale(0, 0.3f).OnComplete(() => { selectText.gameObject.SetActive(false); }).SetEase(Ease.InExpo);

        if (isFirstSelect == true)
        {
            backButton.transform.DOScale(1, 0.3f).SetEase(Ease.InExpo);
        }


        mainCamera.transform.DOMove(new Vector3(eggList[eggIndex].transform.position.x, eggList[eggIndex].transform.position.y - 0.85f, mainCamera.transform.position.z), 0.3f).SetEase(Ease.InExpo);
        mainCamera.DOOrthoSize(5f, 0.3f).SetEase(Ease.InExpo);

        for (int i = 0; i < eggImageList.Length; i++)
        {
            if (i != eggIndex)
            {
                // Every other egg fades out and is deactivated, so only the chosen one remains
                // visible and clickable.
                StartCoroutine(InactiveEgg(i));
            }
        }

        mulObject.SetActive(false);
    }

    /// <summary>
    /// The fade and the wait both last 0.3 s, so the egg is deactivated just as it becomes fully
    /// transparent. WaitForSeconds uses scaled time, so the wait pauses while timeScale is 0.
    /// </summary>
    public IEnumerator InactiveEgg(int tmpIndex)
    {
        eggImageList[tmpIndex].DOFade(0f, 0.3f);
        yield return new WaitForSeconds(0.3f);
        eggList[tmpIndex].SetActive(false);
    }


    /// <summary>
    /// The scene-change request is posted only after the 0.5 s fade to opaque finishes, with the
    /// IN_GAME state passed as an int.
    /// </summary>
    public void ClickStart()
    {
        fadeImage.gameObject.SetActive(true);
        fadeImage.DOFade(1, 0.5f).OnComplete(() => { M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.CHANGE_SCENE, this, (int)EnumList.GAME_STATE.IN_GAME); });
    }


    

}
