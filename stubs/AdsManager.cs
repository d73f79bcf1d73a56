// Stand-in of the ad service: no ad network can be reached here, so an interstitial is only reported.
using UnityEngine;

namespace AppAdvisory.Ads {
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour, new() {
		public static T instance => FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
	}

	public class AdsManager : Singleton<AdsManager> {
		/// <summary>Whether an interstitial is ready; the host turns it off.</summary>
		public static bool ready = true;

		public bool IsReadyInterstitial () => ready;

		public void ShowInterstitial () => System.Console.WriteLine("interstitial shown");
	}
}
