/*
 * Moves and shakes the camera in response to events it registers for in Start. STAGE_START slides
 * it to y 0. STAGE_CLEAR waits SettingVar.gameClearShowTime and slides it back to the y it had at
 * Start. The two shake events jiggle it briefly or for a second.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using ZennoVia;

public class O_Camera : MonoBehaviour {
    Camera mainCamera;
    Vector3 firstPos;//섰을때 위치
    public Transform eggTrans;
    Vector3 gameStartPos;
    private void InitEventListener() {
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.SHAKE_CAMERA, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.STAGE_START, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.STAGE_CLEAR, OnEvent);
        M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.SHAKE_CAMERA_BOSS, OnEvent);
    }
    public void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null) {
        switch (eventType) {
            case EnumList.EVENT_TYPE.SHAKE_CAMERA:
                // SHAKE_CAMERA and SHAKE_CAMERA_BOSS payloads must be boxed floats giving the
                // shake strength in x and y.
                OnShakeCamera((float)param);
                break;
            case EnumList.EVENT_TYPE.STAGE_START:
                OnStageStart();
                break;
            case EnumList.EVENT_TYPE.STAGE_CLEAR:
                OnStageClear();
                break;
            case EnumList.EVENT_TYPE.SHAKE_CAMERA_BOSS:
                OnShakeCameraBoss((float)param);
                break;
        }
    }
    void OnStageStart() {
        transform.DOMoveY(gameStartPos.y, 0.8f);
    }
    void OnStageClear() {
        StartCoroutine(StageClear());
    }
    public IEnumerator StageClear() {
        yield return new WaitForSeconds(SettingVar.gameClearShowTime);
        transform.DOMoveY(firstPos.y, 0.8f);
    }

    // Use this for initialization
    void Start() {
        gameStartPos = new Vector3(0f, 0f, -5f);
        firstPos = transform.position;
        mainCamera = GetComponent<Camera>();
        InitEventListener();
    }
    void OnShakeCamera(float shakePower) {
        // Killing the camera's running shake and snapping to gameStartPos before shaking keeps
        // overlapping shakes from leaving the camera offset, so each shake jitters around the same
        // point.
        DOTween.Kill(mainCamera);
        transform.position = gameStartPos;
        // This shake lasts 0.1 s with 3 vibrations; the boss version below uses 1 s and 30.
        mainCamera.DOShakePosition(0.1f, new Vector3(shakePower, shakePower, 0f), 3, 30f);
    }
    void OnShakeCameraBoss(float shakePower) {
        DOTween.Kill(mainCamera);
        transform.position = gameStartPos;
        mainCamera.DOShakePosition(1f, new Vector3(shakePower, shakePower, 0f), 30, 30f);
    }
}
