/*
 * Connects to the in-app billing client on wake, starts purchases and restores, and grants
 * purchase rewards only after a remote server accepts the receipt. BuyProduct subscribes
 * OnPurchaseFinished, records the user id and calls Purchase. The billing client then calls
 * OnPurchaseFlowFinishedAction, which unsubscribes and, on success, starts the PostReceipt
 * coroutine. PostReceipt posts the receipt fields to the validation endpoint and, if the reply is
 * exactly "true", calls inappResult, which posts reward events through M_EventManager. The uuid
 * field is shared: BuyProduct writes it and PostReceipt reads it later, so it holds the id from
 * the latest BuyProduct call. Restore does not use this path; it reads ownership flags straight
 * from the client.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using System.Net.NetworkInformation;
using ZennoVia.EnumList;

public class Percent_UltimateIAP : MonoBehaviour
{
    /// <summary>
    /// PostReceipt sends here whenever Debug.isDebugBuild is false.
    /// </summary>
    private string Url = "https://api.receipts.example/v3/receipt/validation";              // 운영서버 주소
    private string DevUrl = "https://dev.receipts.example/v3/receipt/validation";           // 검증서버 주소
    /// <summary>
    /// Sent as the gameId form field with every receipt.
    /// </summary>
    private string gameID = "eggon";                                                        // 게임 ID
    /// <summary>
    /// Empty until BuyProduct sets it; PostReceipt sends it as the uuid form field.
    /// </summary>
    private string uuid = string.Empty;                                                     // 유저 ID

    private void Awake() {
        // The handler is attached before Connect, so a result raised during Connect still reaches
        // it. The handler removes itself, so it runs once per Awake.
        UM_InAppPurchaseManager.Client.OnServiceConnected += OnBillingConnectFinishedAction;
        UM_InAppPurchaseManager.Client.Connect();
    }

    // Use this for initialization
    void Start () {
    }

    /// <summary>
    /// 구매내역 복원
    /// </summary>
    public void Restore() {
        // No server check happens here; ownership comes only from the billing client's local
        // purchase state for the two product ids below.
        MNP.ShowPreloader("SYSTEM", "LOADING");

        bool IS_NO_ADS_BUY = UM_InAppPurchaseManager.Client.IsProductPurchased("eggon_noads");          // 광고 제거 구매 여부 확인.
        bool IS_DOUBLE_BUY = UM_InAppPurchaseManager.Client.IsProductPurchased("eggon_doublecoin");     // 동전 2배 획득 구매 여부 확인.

        // If either product is owned, a success popup appears; otherwise an informational popup
        // appears and nothing is granted.
        if (IS_NO_ADS_BUY || IS_DOUBLE_BUY) {
            MNP.HidePreloader();
            MNPopup _popup = new MNPopup("SYSTEM", "Restore Complete");
            _popup.AddAction("Ok", () =>
            {
                // Rewards are posted only from the Ok action; the dismiss listener only logs. Only
                // the products that are owned are reapplied.
                if (IS_NO_ADS_BUY) {
                    IronSource.Agent.destroyBanner();
                    M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS, this, true);
                    M_EventManager.Instance.PostNotification(EVENT_TYPE.NO_ADS_BUTTON_INACTIVE, this, null);
                }
                if (IS_DOUBLE_BUY) {
                    // Unlike the purchase path in inappResult, restore posts only the DB flag for
                    // double coin, not BUY_DOUBLE_COIN_APPLY or RENEW_IN_APP_PANEL.
                    M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_IS_BUY_DOUBLE_COIN, this, true);
                }

                Debug.Log("Get Item");
            });
            _popup.AddDismissListener(() => {
                Debug.Log("dismiss listener");
            });
            _popup.Show();
        }
        else {
            MNP.HidePreloader();
            MNPopup _popup = new MNPopup("SYSTEM", "You don't have Restore Items");
            _popup.AddAction("Ok", () =>
            {
                Debug.Log("Ok action callback");
            });
            _popup.AddDismissListener(() => {
                Debug.Log("dismiss listener");
            });
            _popup.Show();
        }
    }
    
    /// <summary>
    /// 상품 구매하기.
    /// </summary>
    /// <param name="product"></param>
    public void BuyProduct(string product) {
        // Each call adds the handler; OnPurchaseFlowFinishedAction removes it when it runs.
        UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFlowFinishedAction;
        // "0000" is the value sent with the receipt when no stored UUID exists.
        uuid = "0000";
        if (Percent.UUIDLoader.hasUUID()) {
            uuid = Percent.UUIDLoader.tryGetUUID();
        }

        MNP.ShowPreloader("SYSTEM", "LOADING");

        // When the client is not connected, nothing is purchased and no popup appears; only a log
        // line is written.
        if (UM_InAppPurchaseManager.Client.IsConnected)
        {
            UM_InAppPurchaseManager.Client.Purchase(product);
            Debug.Log("구매 시작 : " + product);
        }
        else {
            Debug.Log("Not Connected");
        }

        // Runs as soon as this method returns, whether or not Purchase was called.
        MNP.HidePreloader();
    }

    /// <summary>
    /// Maps a verified product id to reward events. Hero products post UPDATE_DB_HERO_LEVEL with a
    /// KeyValue of slot index and the current level plus SettingVar.inAppLevelUpgradeAmount. For
    /// example, with heroLevel[4] = 10 and an amount of 5, the event carries KeyValue(4, 15). Sword
    /// products use indices 4 to 6, arrow products 10 to 12 and magic products 16 to 18. An id that
    /// matches no case posts no event but still shows the success popup.
    /// </summary>
    private void inappResult(string product) {
        Debug.Log("보상 지급");
        switch (product) {
            case "eggon_noads":
                IronSource.Agent.destroyBanner();
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_IS_BUY_NO_ADS, this, true);
                M_EventManager.Instance.PostNotification(EVENT_TYPE.NO_ADS_BUTTON_INACTIVE, this, null);
                break;
            case "eggon_doublecoin":
                M_EventManager.Instance.PostNotification(EVENT_TYPE.BUY_DOUBLE_COIN_APPLY, this, null);
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_IS_BUY_DOUBLE_COIN, this, true);
                M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                break;
            case "eggon_upgrade_dragon":
                // CHANGE_DRAGON rereads dragonLevel. It carries the incremented level only if the
                // DB update event has been applied before PostNotification returns.
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_DRAGON_LEVEL, this, M_DataManager.Instance.dbUser.dragonLevel + 1);
                M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_DRAGON, this, M_DataManager.Instance.dbUser.dragonLevel);
                M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                break;
            case "eggon_upgrade_4grade_sword":
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue(4, M_DataManager.Instance.dbUser.heroLevel[4] + SettingVar.inAppLevelUpgradeAmount));
                M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                break;
            case "eggon_upgrade_5grade_sword":
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue(5, M_DataManager.Instance.dbUser.heroLevel[5] + SettingVar.inAppLevelUpgradeAmount));
                M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                break;
            case "eggon_upgrade_6grade_sword":
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue(6, M_DataManager.Instance.dbUser.heroLevel[6] + SettingVar.inAppLevelUpgradeAmount));
                M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                break;
            case "eggon_upgrade_4grade_arrow":
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue(10, M_DataManager.Instance.dbUser.heroLevel[10] + SettingVar.inAppLevelUpgradeAmount));
                M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                break;
            case "eggon_upgrade_5grade_arrow":
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue(11, M_DataManager.Instance.dbUser.heroLevel[11] + SettingVar.inAppLevelUpgradeAmount));
                M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                break;
            case "eggon_upgrade_6grade_arrow":
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue(12, M_DataManager.Instance.dbUser.heroLevel[12] + SettingVar.inAppLevelUpgradeAmount));
                M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                break;
            case "eggon_upgrade_4grade_magic":
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue(16, M_DataManager.Instance.dbUser.heroLevel[16] + SettingVar.inAppLevelUpgradeAmount));
                M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                break;
            case "eggon_upgrade_5grade_magic":
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue(17, M_DataManager.Instance.dbUser.heroLevel[17] + SettingVar.inAppLevelUpgradeAmount));
                M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                break;
            case "eggon_upgrade_6grade_magic":
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue(18, M_DataManager.Instance.dbUser.heroLevel[18] + SettingVar.inAppLevelUpgradeAmount));
                M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                break;
            case "eggon_package_4grade":
                // Each package posts three separate level events for three different indices. Each
                // value is computed from that index's current level, so the events do not depend
                // on each other.
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue(4, M_DataManager.Instance.dbUser.heroLevel[4] + SettingVar.inAppLevelUpgradeAmount));
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue(5, M_DataManager.Instance.dbUser.heroLevel[5] + SettingVar.inAppLevelUpgradeAmount));
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue(6, M_DataManager.Instance.dbUser.heroLevel[6] + SettingVar.inAppLevelUpgradeAmount));
                M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                break;
            case "eggon_package_5grade":
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue(10, M_DataManager.Instance.dbUser.heroLevel[10] + SettingVar.inAppLevelUpgradeAmount));
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue(11, M_DataManager.Instance.dbUser.heroLevel[11] + SettingVar.inAppLevelUpgradeAmount));
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue(12, M_DataManager.Instance.dbUser.heroLevel[12] + SettingVar.inAppLevelUpgradeAmount));
                M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                break;
            case "eggon_package_6grade":
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue(16, M_DataManager.Instance.dbUser.heroLevel[16] + SettingVar.inAppLevelUpgradeAmount));
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue(17, M_DataManager.Instance.dbUser.heroLevel[17] + SettingVar.inAppLevelUpgradeAmount));
                M_EventManager.Instance.PostNotification(EVENT_TYPE.UPDATE_DB_HERO_LEVEL, this, new KeyValue(18, M_DataManager.Instance.dbUser.heroLevel[18] + SettingVar.inAppLevelUpgradeAmount));
                M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_IN_APP_PANEL, this, null);
                break;
        }

        // Reached after every case, including unknown ids.
        MNP.HidePreloader();
        MNPopup _popup = new MNPopup("SYSTEM", "Purchase Success");
        _popup.AddAction("Ok", () =>
        {
            Debug.Log("Ok action callback");
        });
        _popup.AddDismissListener(() => {
            Debug.Log("dismiss listener");
        });
        _popup.Show();
    }

    private void OnPurchaseFlowFinishedAction(UM_PurchaseResult result)
    {
        Debug.Log("구매 종료");
        // 리스너 해제
        UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFlowFinishedAction;
        if (result.isSuccess)
        {
            StartCoroutine(PostReceipt(result));
        }
        else
        {
            // On a failed or cancelled purchase, nothing is granted and no popup is shown; only a
            // log line is written.
            MNP.HidePreloader();
            Debug.Log("제품 : " + result.product.id + "구매 실패 또는 취소");
        }
    }

    /// <summary>
    /// Builds a JSON object string holding packageName, productId and token from the store purchase
    /// info. It sends that string as the payload form field, together with os, gameId and uuid. The
    /// os value is fixed as "android".
    /// </summary>
    private IEnumerator PostReceipt(UM_PurchaseResult result) {
        Debug.Log("영수증 검증 시작");
        // 데이터 정의
        string os = "android";
        StringBuilder sb = new StringBuilder();
        sb.Append("{\"packageName\":\"");
        sb.Append(result.Google_PurchaseInfo.PackageName);
        sb.Append("\",\"productId\":\"");
        sb.Append(result.Google_PurchaseInfo.SKU);
        sb.Append("\",\"token\":\"");
        sb.Append(result.Google_PurchaseInfo.Token);
        sb.Append("\"}");

        string payload = sb.ToString();

        WWWForm data = new WWWForm();
        data.AddField("os", os);
        data.AddField("gameId", gameID);
        data.AddField("uuid", uuid);
        data.AddField("payload", payload);

        string url = Url;
        // 개발 모드일 경우, 검증서버로 전송.
        if (Debug.isDebugBuild) {
            url = DevUrl;
        }

        // The request is sent as a POST because form data is supplied.
        WWW www = new WWW(url, data);

        // timer adds Time.deltaTime each frame. Time.deltaTime follows Time.timeScale, so the wait
        // is measured in scaled game time. Once more than 10 seconds have built up, the loop stops
        // and the request counts as failed. At 60 fps that is about 600 frames.
        float timer = 0f;
        bool timedOut = false;
        while (!www.isDone) {
            if (timer > 10f) {
                Debug.Log("시간 초과");
                timedOut = true;
                break;
            }
            timer += Time.deltaTime;
            yield return null;
        }
        // A grant needs all three conditions: no timeout, no error string, and a body equal to
        // "true" exactly. The comparison is case-sensitive and allows no surrounding whitespace.
        if (!timedOut && string.IsNullOrEmpty(www.error) && www.text.Equals("true")) {
            Debug.Log("영수증 일치");
            inappResult(result.product.id);
            www.Dispose();
            yield break;
        }

        // Timeouts, network errors and any other response body all reach this branch and show the
        // same popup.
        Debug.Log("영수증 비일치");
        www.Dispose();
        MNP.HidePreloader();
        MNPopup _popup = new MNPopup("SYSTEM", "Unverified Order");
        _popup.AddAction("Ok", () =>
        {
            Debug.Log("Ok action callback");
        });
        _popup.AddDismissListener(() => {
            Debug.Log("dismiss listener");
        });
        _popup.Show();
    }
    
    private void OnBillingConnectFinishedAction(UM_BillingConnectionResult result)
    {
        // The handler removes itself so it runs once. It only logs the outcome; BuyProduct later
        // checks IsConnected to decide whether a purchase can start.
        UM_InAppPurchaseManager.Client.OnServiceConnected -= OnBillingConnectFinishedAction;
        if (result.isSuccess)
        {
            // 연결 성공
            Debug.Log("Connected");
        }
        else
        {
            // 실패
            Debug.Log("연결 안됨");
        }
    }
}
