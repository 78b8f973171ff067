// Stand-in for Google Mobile Ads: no ad service, an interstitial loads at once, shows once and
// is then used up. Each request and each show is logged.
using UnityEngine;

namespace GoogleMobileAds.Api {

	public class AdRequest {

		public class Builder {

			public Builder AddTestDevice (string deviceId) {
				return this;
			}

			public AdRequest Build () {
				return new AdRequest();
			}
		}
	}

	public class InterstitialAd {

		string adUnitId;
		bool loaded;

		public InterstitialAd (string adUnitId) {
			this.adUnitId = adUnitId;
		}

		public void LoadAd (AdRequest request) {
			loaded = true;
			Engine.log.Add("ad " + adUnitId + " requested");
		}

		public bool IsLoaded () {
			return loaded;
		}

		public void Show () {
			if (loaded) {
				loaded = false;
				Engine.log.Add("ad " + adUnitId + " shown");
			}
		}
	}
}
