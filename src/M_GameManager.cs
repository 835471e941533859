/*
 * Keeps one manager alive across scenes; it sets device options when it wakes and handles scene
 * changes posted through M_EventManager. On CHANGE_SCENE it clears every listener except the
 * re-registration event and loads the scene by build index in the background. It then posts the
 * re-registration event, INIT_GAME and INIT_UI_PANEL in that order, so managers subscribe again
 * before the later events arrive.
 */
using UnityEngine;
using System.Collections.Generic;
using ZennoVia;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class M_GameManager : MonoBehaviour, IEventListener
{
    public static M_GameManager Instance
    {
        get { return instance; }
        set { }
    }
    private static M_GameManager instance = null;
    private StateManager M_gameManager;
    private State S_gameManager_Stage;
    private State S_gameManager_Title;
    private State S_gameManager_Store;
    public bool isNormal = true;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // Keeps this object, and the listeners it adds back, across scene loads.
            DontDestroyOnLoad(this.gameObject);
            AfterAwake();
        }
        else
        {
            DestroyImmediate(this.gameObject);
            DestroyImmediate(this);
        }
        AfterAwake();
    }

    private void AfterAwake()
    {
        // Keeps the screen from sleeping, caps the game at 60 frames per second and turns off
        // multi-touch.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;
        Input.multiTouchEnabled = false;
    }
    #region event
    private void InitEventListener()
    {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_GAME, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.CHANGE_SCENE, OnEvent);
    }
    void Start()
    {
        // Added apart from the other listeners so it survives the RemoveAllExceptEvent call in
        // OnChangeScene.
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, OnEvent);
        InitEventListener();
    }

    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null)
    {
        switch (eventType)
        {
            case EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER:
                OnInitEventListenerInManager();
                break;
            case EnumList.EVENT_TYPE.CHANGE_SCENE:
                // param must be a boxed int that gives the scene's build index.
                OnChangeScene((int)param);
                break;
            case EnumList.EVENT_TYPE.INIT_GAME:
                OnInitGame();
                break;
            default:
                break;
        }
    }

    private void OnInitEventListenerInManager()
    {
        InitEventListener();
    }

    public void OnInitGame()
    {

    }

    public void OnChangeScene(int sceneNum)
    {
        // Listeners are cleared before the load starts; the first post in SceneLoading lets each
        // manager add its own back.
        M_EventManager.Instance.RemoveAllExceptEvent(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER);
        StartCoroutine(SceneLoading(sceneNum));
    }

    public IEnumerator SceneLoading(int sceneNum)
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneNum);
        // Yields once per frame until the load has finished.
        while (!async.isDone)
        {
            yield return null;
        }
        // Posted first so that listeners cleared in OnChangeScene are back in place before
        // INIT_GAME and INIT_UI_PANEL are sent.
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER , this);
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_GAME, this);
        // INIT_UI_PANEL passes the scene index as its parameter.
        M_EventManager.Instance.PostNotification(EnumList.EVENT_TYPE.INIT_UI_PANEL, this, sceneNum);
    }
    #endregion
}
