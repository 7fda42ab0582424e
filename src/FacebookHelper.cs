/*
 * Wraps the Facebook SDK for login, the friends list, gift requests, canvas payments and invites,
 * keeping results in static fields shared by every caller. Awake initialises the SDK once, or only
 * activates the app when it is already initialised. Login asks for read permissions and, on
 * success, stores the user id, sets loggedIn, starts a friends fetch and reports the outcome to an
 * optional callback. Because the friends list arrives asynchronously, FindFriendWithID returns
 * null until it has loaded. Gift requests and payments hand their results to NetworkManager, and a
 * completed payment also shows a message, may award a special sheep and logs revenue.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Facebook.Unity;
using Facebook.MiniJSON;

public class FacebookHelper : MonoBehaviour {

    public delegate void FBLoggedInDelegate();
    /// <summary>
    /// These events are raised only from AuthCallback; Login reports through its own callback
    /// argument instead.
    /// </summary>
    public static event FBLoggedInDelegate OnFBLogin;

    public delegate void FBLoginFailedDelegate();
    public static event FBLoginFailedDelegate OnFBLoginFail;

    /// <summary>
    /// Static state shared by all callers and kept for the whole session: login flag, user id and
    /// the last friends list fetched.
    /// </summary>
    public static bool loggedIn = false;
    static public string fbID = string.Empty;
    public static List<object> friendsList;

    void Awake() {
        // Init completes asynchronously, so ActivateApp runs from InitCallback. When the SDK is
        // already initialised, ActivateApp runs directly.
        if(!FB.IsInitialized ) {
            FB.Init(InitCallback, null);
        } else {
            FB.ActivateApp();
        }
    }

    void InitCallback() {
        if (FB.IsInitialized) {
            FB.ActivateApp();
        } else  {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// The outcome is judged from FB.IsLoggedIn after the dialog, not from the result object. The
    /// optional callback gets true when logged in, and every other outcome, errors included, is
    /// logged as a cancel and gets false.
    /// </summary>
    public static void Login(System.Action<bool> callback = null) {
        var perms = new List<string>(){"public_profile", "email", "user_friends"};
        FB.LogInWithReadPermissions(perms, (ILoginResult result) => {

                if (FB.IsLoggedIn)
                    {
                        loggedIn = true;

                        // AccessToken class will have session details
                        var aToken = Facebook.Unity.AccessToken.CurrentAccessToken;

                        fbID = aToken.UserId;

                        Debug.Log("FB Logged in: " + aToken.UserId);

                        // Print current access token's granted permissions
                        foreach (string perm in aToken.Permissions) {
                            Debug.Log(perm);
                        }

                        // Get Friends List
                        UpdateFriendsList();

                        if (null != callback) callback(true);
                    }
                    else
                    {  
                        Debug.Log("User cancelled login");
                        loggedIn = false;
                        if (null != callback) callback(false);
                    }
                });    
    }

    /// <summary>
    /// Does the same work as Login's inline handler, but reports through the static OnFBLogin and
    /// OnFBLoginFail events.
    /// </summary>
    private static void AuthCallback(ILoginResult result) {
        if (FB.IsLoggedIn)
        {
            loggedIn = true;

            // AccessToken class will have session details
            var aToken = Facebook.Unity.AccessToken.CurrentAccessToken;

            fbID = aToken.UserId;

            Debug.Log("FB Logged in: " + aToken.UserId);

            // Print current access token's granted permissions
            foreach (string perm in aToken.Permissions) {
                Debug.Log(perm);
            }

            // Get Friends List
            UpdateFriendsList();

            if (OnFBLogin != null)
            {
                OnFBLogin();
            }
        }
        else
        {  
            Debug.Log("User cancelled login");
            loggedIn = false;
            if (OnFBLoginFail != null)
            {
                OnFBLoginFail();
            }
        }
    }

    public static void UpdateFriendsList() {
        // Without a login, no request is sent and friendsList keeps its previous value.
        if (!FB.IsLoggedIn) {
            Debug.Log("Not logged into facebook");
            return;
        }

        // friendsList is replaced from the "data" entry of the reply. A reply with no dictionary or
        // no "data" entry leaves it unchanged.
        FB.API("/me/friends?fields=first_name,name,picture", HttpMethod.GET, (IGraphResult result) => {
                if (result.ResultDictionary != null) {

                    foreach(string key in result.ResultDictionary.Keys) {
                        Debug.Log(key + " : " + result.ResultDictionary[key]);
                        if (key != "data") continue;

                        // The "data" entry is cast directly to List<object>, and every key of the
                        // reply is logged along the way.
                        friendsList = (List<object>)result.ResultDictionary["data"];
                        Debug.Log("Found " + friendsList.Count + " friends");
                    }
                }
            });
    }

    /// <summary>
    /// Searches linearly by comparing each entry's "id" as a string. Returns null before the list
    /// has loaded or when nothing matches.
    /// </summary>
    public static Dictionary<string, object> FindFriendWithID(string friendID) {
        if (null == friendsList) {
            return null;
        }
        foreach(Dictionary<string,object> dictionaryEntry in friendsList) {
            if (dictionaryEntry["id"].ToString() == friendID) {
                return dictionaryEntry;
            }
        }
        return null;
    }

    public static void SendGiftRequest(Dictionary<string, object> giftInfo) {

        // The gift info travels as JSON in the request's data field, and the recipients are chosen
        // by the player in the dialog.
        string data = Json.Serialize(giftInfo);

        FB.AppRequest(
            message: "Here is a gift",
            to: null,                          //a list of user the request will be sent to
            filters: null,                          //an enum with the filters used to obtain the suggested friends list
            excludeIds: null,
            maxRecipients: null,
            data: data,                     //An additional data string to be used
            title: "Select friends", 
            callback: delegate(IAppRequestResult result){
                Debug.Log(result.RawResult);

                if (result.ResultDictionary != null && result.ResultDictionary.ContainsKey("request")) {

                    // Note: This request ID is a UID but is distinct from the request action id, ie each friend that accepts the request 
                    // will generate a different request action ID.

                    string requestID = result.ResultDictionary["request"].ToString();
                    Debug.Log("Request ID: " + requestID);

                    // Recipient ids under "to" are converted to strings and forwarded with the
                    // gift info. A post office use is recorded only when the request id is
                    // non-empty.
                    if (result.ResultDictionary.ContainsKey("to")) {
                        object friendsStuff;
                        if(result.ResultDictionary.TryGetValue("to", out friendsStuff)) {
                            var friendIDs = ((List<object>) friendsStuff).ConvertAll(friendID => friendID.ToString());
                            NetworkManager.Instance.RequestUserSendGift (giftInfo, friendIDs, "facebook");
                            if (requestID != null && requestID.Length > 0) {
                                TownInfo.Instance.UsePostOffice();
                            }
                        }
                    }
                }
            }
        );
    }

    public static void BuyIAP(Dictionary<string, object> iapInfo) {

        // iapInfo must hold "productid", "url", "desc" and "cost", otherwise the indexer throws.
        // Cost is read as a double for revenue logging.
        var productID = iapInfo["productid"].ToString();
        string url = iapInfo["url"].ToString();
        var productName = iapInfo["desc"].ToString();
        var productPrice = syUtils.GetAsDouble(iapInfo["cost"]);

        Debug.Log(url);

        // Pays with the action "purchaseitem" and quantity 1, leaving the other optional arguments
        // null.
        FB.Canvas.Pay(
                            url,
                            "purchaseitem",
                            1,
                            null,
                            null,
                            null,
                            null,
                            null,
                            delegate(IPayResult result) {
                                Debug.Log(result.RawResult);
                                if (result.Error != null) {
                                    Debug.Log(result.Error);
                                }

                                // Only a "completed" status goes on to NetworkManager; errors and
                                // other statuses end after logging. The server's success callback
                                // thanks the player, may award a special sheep and logs revenue,
                                // and its failure callback shows a connection message.
                                if (result.ResultDictionary != null && result.ResultDictionary.ContainsKey("status")
                                    && result.ResultDictionary["status"].ToString() == "completed") {
                                    NetworkManager.Instance.FBBuyCrystals(productID, result.ResultDictionary, () => {
                                            GameManager.ShowCustomMessage("Thank you, " + productName + " purchased.", null, null);
                                            Debug.Log(productID);

                                            if (productID == "hk.garmeno.item.crystal6" || productID == "hk.garmeno.item.crystal6") {
                                                Game.Instance.AwardSpecialSheep();
                                            }

                                            Amplitude.Instance.logRevenue (productID, 1, productPrice);
                                    },
                                    () => {
                                            GameManager.ShowCustomMessage("Purchase failed, please check your Internet connection and try again later.", null, null);
                                    }
                                );
                                }
                            }
                   );


    }

    public static void InviteFriends() {
        // Opens the mobile app invite dialog with a fixed app link and preview image.
        FB.Mobile.AppInvite(new Uri("https://www.facebook.com/examplegame/"), new Uri("https://cdn.example/invite.png"));
    }

}
