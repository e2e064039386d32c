// A plain stand-in for the AdMob ad service (namespace admob), with no network: a load makes an ad
// ready and a show opens it. Its events reach the game on the engine's next frame, as the service's
// callbacks do. A rewarded video stays open until the host finishes it; an interstitial opens and
// closes; a banner shown is recorded for the host to show.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace admob
{
	public delegate void AdmobEventHandler(string eventName, string msg);

	public static class AdmobEvent
	{
		public const string onAdOpened = "onAdOpened";
		public const string onAdClosed = "onAdClosed";
		public const string onRewarded = "onRewarded";
	}

	public enum AdSize { Banner }

	public static class AdPosition
	{
		public const int BOTTOM_CENTER = 2;
	}

	public class Admob
	{
		static Admob instance;

		public event AdmobEventHandler rewardedVideoEventHandler;
		public event AdmobEventHandler interstitialEventHandler;

		readonly List<Action> pending = new List<Action>();
		bool interstitialReady, videoReady;

		/// <summary>What the host shows: an open rewarded video, interstitials shown, the banner.</summary>
		public bool videoOpen { get; private set; }
		public int interstitialsShown { get; private set; }
		public string banner { get; private set; }

		static Admob()
		{
			Engine.Ticked += () =>
			{
				List<Action> events = instance?.pending.ToList();
				instance?.pending.Clear();
				events?.ForEach(e => e());
			};
			Engine.Cleared += () => instance = null;
		}

		public static Admob Instance() => instance ??= new Admob();

		void Later(bool video, string eventName) =>
			pending.Add(() => (video ? rewardedVideoEventHandler : interstitialEventHandler)?.Invoke(eventName, ""));

		public void setIsDesignedForFamilies(bool designedForFamilies) { }

		public void initAdmob(string bannerID, string fullID) { }

		public void loadInterstitial() => interstitialReady = true;

		public bool isInterstitialReady() => interstitialReady;

		public void showInterstitial()
		{
			if (!interstitialReady)
				return;
			interstitialReady = false;
			interstitialsShown++;
			Later(false, AdmobEvent.onAdOpened);
			Later(false, AdmobEvent.onAdClosed);
		}

		public void loadRewardedVideo(string rewardedVideoID) => videoReady = true;

		public bool isRewardedVideoReady() => videoReady;

		public void showRewardedVideo()
		{
			if (!videoReady)
				return;
			videoReady = false;
			videoOpen = true;
			Later(true, AdmobEvent.onAdOpened);
		}

		/// <summary>The host: the open video is watched to its end, or closed early.</summary>
		public bool FinishRewardedVideo(bool watched)
		{
			if (!videoOpen)
				return false;
			videoOpen = false;
			if (watched)
				Later(true, AdmobEvent.onRewarded);
			Later(true, AdmobEvent.onAdClosed);
			return true;
		}

		public void showBannerRelative(AdSize size, int position, int marginY, string instanceName) => banner = instanceName;
	}
}
