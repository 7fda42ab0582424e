// Stand-in for the Facebook SDK (Facebook.Unity): sign-in, friends, app requests, payments and invites, without a network.
// Login succeeds as FB.UserId (cancelled when none), friends are FB.FriendIds, Canvas.Pay answers unpaid unless a test
// sets FB.Canvas.PayCompleted. Callbacks run synchronously.
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum HttpMethod { GET }

	public interface IResult
	{
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		string Error { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IAppRequestResult : IResult { }
	public interface IPayResult : IResult { }

	public class FBResult : ILoginResult, IGraphResult, IAppRequestResult, IPayResult
	{
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }
		public string Error { get; private set; }
		public FBResult(Dictionary<string, object> dict) { ResultDictionary = dict; RawResult = Json.Serialize(dict); }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
		public AccessToken(string userId, IEnumerable<string> permissions) { UserId = userId; Permissions = permissions; }
	}

	public static class FB
	{
		public static string UserId { get; set; } = Environment.GetEnvironmentVariable("SHEEP_FB_USER");
		public static List<string> FriendIds { get; set; } =
			new List<string>((Environment.GetEnvironmentVariable("SHEEP_FB_FRIENDS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		static FBResult Cancelled() { return new FBResult(new Dictionary<string, object> { { "cancelled", true } }); }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() { UnityEngine.Debug.Log("FB: app activated"); }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			if (string.IsNullOrEmpty(UserId)) {
				AccessToken.CurrentAccessToken = null;
				callback(Cancelled());
				return;
			}
			// Every requested permission is recorded as granted, whereas Facebook's login grants
			// only those the user accepts.
			AccessToken.CurrentAccessToken = new AccessToken(UserId, new List<string>(permissions));
			callback(new FBResult(new Dictionary<string, object> { { "user_id", UserId }, { "access_token", "token-" + UserId } }));
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
		{
			// Query and method are ignored: every call answers with the friend list, whereas
			// FB.API runs the given Graph API query.
			List<object> data = new List<object>();
			foreach (string id in FriendIds)
				data.Add(new Dictionary<string, object> { { "id", id }, { "name", "Friend " + id }, { "first_name", "Friend" } });
			if (callback != null) callback(new FBResult(new Dictionary<string, object> { { "data", data } }));
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
			int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			// Without a to list all friends are addressed, where Facebook shows a friend picker;
			// filters, exclusions, the recipient cap and the title go unused here.
			List<string> recipients = new List<string>(to ?? FriendIds);
			UnityEngine.Debug.Log("FB: app request \"" + message + "\" to " + string.Join(",", recipients) + " data " + data);
			if (callback == null) return;
			if (!IsLoggedIn || recipients.Count == 0) { callback(Cancelled()); return; }
			callback(new FBResult(new Dictionary<string, object> { { "request", Guid.NewGuid().ToString("N") }, { "to", new List<object>(recipients) } }));
		}

		public static class Canvas
		{
			public static bool PayCompleted = false;   // only a test switches billing on

			public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null,
				string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
			{
				UnityEngine.Debug.Log("FB: pay " + product + " x" + quantity);
				Dictionary<string, object> r = new Dictionary<string, object> { { "status", PayCompleted ? "completed" : "initiated" },
					{ "product", product }, { "quantity", quantity } };
				if (PayCompleted) r["payment_id"] = Guid.NewGuid().ToString("N");
				if (callback != null) callback(new FBResult(r));
			}
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null)
			{
				// Only logs, while the SDK's AppInvite opens an invite dialog.
				UnityEngine.Debug.Log("FB: app invite " + appLinkUrl + " image " + previewImageUrl);
			}
		}
	}
}
