// Stand-in for the Amplitude analytics SDK: logs what it is given.
using UnityEngine;

public class Amplitude
{
	static Amplitude instance;
	public static Amplitude Instance { get { if (instance == null) instance = new Amplitude(); return instance; } }

	/// <summary>
	/// Unread here, unlike Amplitude's SDK, where it switches on debug logging.
	/// </summary>
	public bool logging;

	public void init(string apiKey) { Debug.Log("Amplitude: init " + apiKey); }
	public void setUserId(string userId) { Debug.Log("Amplitude: user " + userId); }
	public void logEvent(string evt) { Debug.Log("Amplitude: event " + evt); }
	public void logRevenue(string productId, int quantity, double price) { Debug.Log("Amplitude: revenue " + productId + " x" + quantity + " at " + price); }
}
