// Stand-in for the Ultimate Mobile plug-in: in-app billing (UM_InAppPurchaseManager) and game services (UM_GameServiceManager).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UM_InAppPurchaseManager
{
    public static UM_BillingClient Client { get; } = new UM_BillingClient();
}

/// <summary>
/// The store is not rebuilt: it connects, every purchase ends unpaid and nothing is owned,
/// unless a test marks a product paid or owned.
/// </summary>
public class UM_BillingClient
{
    readonly HashSet<string> paid = new HashSet<string>();
    readonly HashSet<string> owned = new HashSet<string>();

    public event Action<UM_BillingConnectionResult> OnServiceConnected;
    public event Action<UM_PurchaseResult> OnPurchaseFinished;

    public bool IsConnected { get; private set; }

    public void Connect()
    {
        Debug.Log("UM_InAppPurchaseManager: connect");
        IsConnected = true;
        OnServiceConnected?.Invoke(new UM_BillingConnectionResult(true));
    }

    public void Purchase(string productId)
    {
        bool success = paid.Remove(productId);
        Debug.Log("UM_InAppPurchaseManager: purchase " + productId + (success ? " (paid)" : " (unpaid)"));
        UM_GooglePurchaseInfo info = success
            ? new UM_GooglePurchaseInfo("com.example.game", productId, Guid.NewGuid().ToString())
            : new UM_GooglePurchaseInfo("", "", "");
        OnPurchaseFinished?.Invoke(new UM_PurchaseResult(success, new UM_Product(productId), info));
    }

    public bool IsProductPurchased(string productId) => owned.Contains(productId);

    /// <summary>Test hook: the next Purchase of this product succeeds.</summary>
    public void MarkPaid(string productId) { paid.Add(productId); }

    /// <summary>Test hook: IsProductPurchased answers true for this product.</summary>
    public void MarkOwned(string productId) { owned.Add(productId); }

    /// <summary>Test hook: forgets the paid and owned marks and every event handler.</summary>
    public void Reset()
    {
        paid.Clear();
        owned.Clear();
        OnServiceConnected = null;
        OnPurchaseFinished = null;
    }
}

public class UM_BaseResult
{
    public UM_BaseResult(bool succeeded) { IsSucceeded = succeeded; }
    public bool IsSucceeded { get; }
}

public class UM_BillingConnectionResult : UM_BaseResult
{
    public UM_BillingConnectionResult(bool success) : base(success) { }
    public bool isSuccess => IsSucceeded;
}

public class UM_PurchaseResult : UM_BaseResult
{
    public UM_PurchaseResult(bool success, UM_Product product, UM_GooglePurchaseInfo info) : base(success)
    {
        this.product = product;
        Google_PurchaseInfo = info;
    }
    public bool isSuccess => IsSucceeded;
    public UM_Product product { get; }
    public UM_GooglePurchaseInfo Google_PurchaseInfo { get; }
}

public class UM_Product
{
    public UM_Product(string id) { this.id = id; }
    public string id { get; }
}

public class UM_GooglePurchaseInfo
{
    public UM_GooglePurchaseInfo(string packageName, string sku, string token)
    {
        PackageName = packageName;
        SKU = sku;
        Token = token;
    }
    public string PackageName { get; }
    public string SKU { get; }
    public string Token { get; }
}

/// <summary>Leaderboards and achievements are not rebuilt: each call prints what it was given.</summary>
public class UM_GameServiceManager
{
    public static UM_GameServiceManager Instance { get; } = new UM_GameServiceManager();

    public void Connect() { Debug.Log("UM_GameServiceManager: connect"); }
    public void SubmitScore(string leaderboardId, long score) { Debug.Log("UM_GameServiceManager: submit score " + score + " to " + leaderboardId); }
    public void UnlockAchievement(string achievementId) { Debug.Log("UM_GameServiceManager: unlock achievement " + achievementId); }
    public void ShowLeaderBoardsUI() { Debug.Log("UM_GameServiceManager: show leaderboards"); }
    public void ShowAchievementsUI() { Debug.Log("UM_GameServiceManager: show achievements"); }
}
