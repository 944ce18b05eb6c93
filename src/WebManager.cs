using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

public class WebManager : Singleton<WebManager> {

    /// <summary>
    /// Read once when the class initializes: the WEB_SERVICES_URL environment variable if set,
    /// otherwise the built-in default. Operation names are appended after a slash.
    /// </summary>
    public static readonly string WebServicesUrl = Environment.GetEnvironmentVariable("WEB_SERVICES_URL") ?? "http://game-service.example/SupremacyServiceAndroid/AndroidService.svc";

    public void SaveUserData() {
        StartCoroutine(SaveUserDataAsync());
    }

    private IEnumerator SaveUserDataAsync() {
        // Numeric hardware values are turned into strings to match the string properties, a null
        // or empty user name becomes an empty string, and CoolingLevel is filled from
        // TemperatureReductionLevel.
        var user = new UserAndroid {
            DeviceId = SystemInfo.deviceUniqueIdentifier,
            DeviceModel = SystemInfo.deviceModel,
            GraphicsDeviceName = SystemInfo.graphicsDeviceName,
            GraphicsMemorySize = SystemInfo.graphicsMemorySize.ToString(),
            Language = Application.systemLanguage.ToString(),
            OperatingSystem = SystemInfo.operatingSystem,
            ProcessorCount = SystemInfo.processorCount.ToString(),
            SystemMemorySize = SystemInfo.systemMemorySize.ToString(),
            Name = !string.IsNullOrEmpty(Singleton<GameState>.Instance.UserName) ? Singleton<GameState>.Instance.UserName : string.Empty,
            ShieldLevel = Singleton<Improvements>.Instance.ShieldLevel,
            CoolingLevel = Singleton<Improvements>.Instance.TemperatureReductionLevel,
            ReloadTimeLevel = Singleton<Improvements>.Instance.ReloadTimeLevel,
            ShotSpeedLevel = Singleton<Improvements>.Instance.ShotSpeedLevel,
            Points = Singleton<GameState>.Instance.Points,
            Gold = Singleton<GameState>.Instance.Money,
            AsteroidsLevel = Singleton<GameState>.Instance.AsteroidsLevel,
            MineLevel = Singleton<GameState>.Instance.MineLevel,
            VolcanoLevel = Singleton<GameState>.Instance.VolcanoLevel,
            DoublePoints = Singleton<Improvements>.Instance.DoublePoints
        };

        WWW www = new WWW(string.Format("{0}/{1}", WebServicesUrl, "AddUser"), 
                          Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(user)), 
                          new Dictionary<string, string> { { "Content-Type", "application/json" } });
        // Neither the error nor the reply is read, so a failed save goes unnoticed.
        yield return www;
    }

    public void AsRemoteUserData(Action<bool> responseCallback) {
        StartCoroutine(AsRemoteUserDataAsync(responseCallback));
    }

    /// <summary>
    /// The callback runs only after a successful parse. On a network error, an empty body or a
    /// parse failure it is never called, so callers must not wait on it. An exception thrown by the
    /// callback itself is also caught here.
    /// </summary>
    private IEnumerator AsRemoteUserDataAsync(Action<bool> responseCallback) {
        var request = new ExistUserDataRequest { DeviceId = SystemInfo.deviceUniqueIdentifier };
        var www = new WWW(string.Format("{0}/{1}", WebServicesUrl, "ExistUser"),
                          Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request)),
                          new Dictionary<string, string> { { "Content-Type", "application/json" } });
        yield return www;

        try {
            if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text)) {
                var response = JsonConvert.DeserializeObject<ExistUserDataResponse>(www.text);
                responseCallback(response.Exist);
            }
        } catch (Exception) {
        }

    }

    public void GetRemoteUserData(Action<UserAndroid> responseCallback) {
        StartCoroutine(GetRemoteUserDataAsync(responseCallback));
    }

    private IEnumerator GetRemoteUserDataAsync(Action<UserAndroid> responseCallback) {
        var request = new ExistUserDataRequest { DeviceId = SystemInfo.deviceUniqueIdentifier };
        var www = new WWW(string.Format("{0}/{1}", WebServicesUrl, "GetUser"),
                          Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request)), 
                          new Dictionary<string, string> { { "Content-Type", "application/json" } });
        yield return www;

        // A failed request or an answer that does not parse reaches the caller as null.
        UserAndroid response = null;
        try {
            if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text)) {
                response = JsonConvert.DeserializeObject<UserAndroid>(www.text);
            }
        } catch (Exception) {
        }
        // Called exactly once per request. Because the call is outside the try, exceptions thrown
        // by the callback are not caught here.
        responseCallback(response);
    }

    public void GetRanking(Action<RankingData> responseCallback) {
        StartCoroutine(GetRankingAsync(responseCallback));
    }


    private IEnumerator GetRankingAsync(Action<RankingData> responseCallback) {
        // The ranking query reuses the device-id request type.
        var request = new ExistUserDataRequest { DeviceId = SystemInfo.deviceUniqueIdentifier };
        var www = new WWW(string.Format("{0}/{1}", WebServicesUrl, "GetRanking"),
                          Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request)),
                          new Dictionary<string, string> { { "Content-Type", "application/json" } });
        yield return www;

        // A failed request or an answer that does not parse reaches the caller as null.
        RankingData response = null;
        try {
            if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text)) {
                response = JsonConvert.DeserializeObject<RankingData>(www.text);
            }
        } catch (Exception) {
        }
        // A reply without an Items list is also handed on as null, so a non-null result always has
        // Items.
        responseCallback(response != null && response.Items != null ?  response : null);
    }

    public void SavePurchase(GooglePurchase purchase, string price) {
        StartCoroutine(SavePurchaseAsync(purchase, price));
    }

    private IEnumerator SavePurchaseAsync(GooglePurchase purchase, string price) {
        // The caller supplies the price separately. The purchase state and time are sent as
        // strings.
        var req = new AndroidPurchase {
            DeviceID = SystemInfo.deviceUniqueIdentifier,
            OrderId = purchase.orderId,
            Price = price,
            ProductId = purchase.productId,
            PurchaseState = purchase.purchaseState.ToString(),
            PurchaseTime = purchase.purchaseTime.ToString(),
            PurchaseToken = purchase.purchaseToken,
            Signature = purchase.signature
        };

        WWW www = new WWW(string.Format("{0}/{1}", WebServicesUrl, "SavePurchase"),
                          Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req)),
                          new Dictionary<string, string> { { "Content-Type", "application/json" } });
        // The reply is not read, so a failed save goes unnoticed.
        yield return www;
    }
}

/// <summary>
/// One user record as exchanged with the service: SaveUserDataAsync fills it before sending and
/// GetRemoteUserDataAsync parses it from replies. CreationDate, LastUpdate and Connections are
/// never set in this code, so they carry values only from parsed replies.
/// </summary>
public class UserAndroid {
    public string Name { get; set; }
    public string DeviceId { get; set; }
    public DateTime CreationDate { get; set; }
    public DateTime LastUpdate { get; set; }
    public int Connections { get; set; }
    public string Language { get; set; }
    public string OperatingSystem { get; set; }
    public string DeviceModel { get; set; }
    public string ProcessorCount { get; set; }
    public string SystemMemorySize { get; set; }
    public string GraphicsDeviceName { get; set; }
    public string GraphicsMemorySize { get; set; }
    public int AsteroidsLevel { get; set; }
    public int MineLevel { get; set; }
    public int VolcanoLevel { get; set; }
    public int ShieldLevel { get; set; }
    public int CoolingLevel { get; set; }
    public int ReloadTimeLevel { get; set; }
    public int ShotSpeedLevel { get; set; }
    public int Gold { get; set; }
    public int Points { get; set; }
    public bool DoublePoints { get; set; }
}

/// <summary>
/// A ranking reply: the device's own position plus the listed entries. Each entry keeps its points
/// as text.
/// </summary>
public class RankingData {

    public int UserPosition { get; set; }
    public List<RankingItem> Items { get; set; }
	
}

public class RankingItem {

    public int Position { get; set; }
    public string Name { get; set; }
    public string Points { get; set; }

}

/// <summary>
/// Request body for the ExistUser, GetUser and GetRanking calls; it carries only the device id.
/// </summary>
public class ExistUserDataRequest {
    public string DeviceId { get; set; }
}

public class ExistUserDataResponse {
    public bool Exist { get; set; }
}

/// <summary>
/// Id and Date are not set by SavePurchaseAsync, so they are sent at their default values.
/// </summary>
public class AndroidPurchase {

    public int Id { get; set; }
    public DateTime Date { get; set; }
    public string ProductId { get; set; }
    public string Price { get; set; }
    public string DeviceID { get; set; }
    public string OrderId { get; set; }
    public string PurchaseState { get; set; }
    public string PurchaseTime { get; set; }
    public string PurchaseToken { get; set; }
    public string Signature { get; set; }

}
