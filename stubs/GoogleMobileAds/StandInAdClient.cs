// Stand-in for the Google Mobile Ads native client behind BannerView and InterstitialAd: nothing is
// fetched or drawn. A load succeeds on a later frame, a shown interstitial opens on a later frame
// and closes on the frame after, and each step is logged. Events reach the listener through
// StandInAdEventPump, so none is raised from inside the call that caused it.
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;

namespace GoogleMobileAds.Common
{
    internal class StandInAdClient : IGoogleMobileAdsBannerClient, IGoogleMobileAdsInterstitialClient
    {
        private IAdListener listener;
        private string description;
        private bool isLoaded;
        private bool isDestroyed;
        // A banner shows itself once loaded, unless hidden.
        private bool isBannerVisible;

        public StandInAdClient(IAdListener listener)
        {
            this.listener = listener;
        }

        public void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            description = "banner " + adUnitId + " (" + adSize + ", " + position + ")";
            isBannerVisible = true;
            Debug.Log("Ads stand-in: created " + description);
        }

        public void CreateInterstitialAd(string adUnitId)
        {
            description = "interstitial " + adUnitId;
            Debug.Log("Ads stand-in: created " + description);
        }

        public void LoadAd(AdRequest request)
        {
            List<string> extras = new List<string>();
            foreach (KeyValuePair<string, string> extra in request.Extras)
            {
                extras.Add(extra.Key + "=" + extra.Value);
            }
            Debug.Log("Ads stand-in: loading " + description + " with extras " + string.Join(", ", extras.ToArray()));

            Post(delegate
            {
                isLoaded = true;
                Debug.Log("Ads stand-in: loaded " + description);
                if (isBannerVisible)
                {
                    Debug.Log("Ads stand-in: showing " + description);
                }
                listener.FireAdLoaded();
            });
        }

        public void ShowBannerView()
        {
            isBannerVisible = true;
            if (isLoaded)
            {
                Debug.Log("Ads stand-in: showing " + description);
            }
        }

        public void HideBannerView()
        {
            isBannerVisible = false;
            Debug.Log("Ads stand-in: hiding " + description);
        }

        public void DestroyBannerView()
        {
            Destroy();
        }

        public bool IsLoaded()
        {
            return isLoaded && !isDestroyed;
        }

        public void ShowInterstitial()
        {
            if (!IsLoaded())
            {
                Debug.Log("Ads stand-in: " + description + " is not loaded, nothing shown");
                return;
            }

            // A loaded interstitial is shown once.
            isLoaded = false;
            Debug.Log("Ads stand-in: showing " + description);
            Post(delegate
            {
                Debug.Log("Ads stand-in: opened " + description);
                listener.FireAdOpened();
                Post(delegate
                {
                    Debug.Log("Ads stand-in: closed " + description);
                    listener.FireAdClosing();
                    if (!isDestroyed)
                    {
                        listener.FireAdClosed();
                    }
                });
            });
        }

        public void DestroyInterstitial()
        {
            Destroy();
        }

        private void Destroy()
        {
            isDestroyed = true;
            isLoaded = false;
            Debug.Log("Ads stand-in: destroyed " + description);
        }

        /// <summary>
        /// Queues a step of this client for a later frame; steps of a destroyed client are dropped.
        /// </summary>
        private void Post(Action step)
        {
            StandInAdEventPump.Post(delegate
            {
                if (!isDestroyed)
                {
                    step();
                }
            });
        }
    }

    /// <summary>
    /// Hidden object kept across scene loads whose Update runs the steps queued before the
    /// previous frame's Update, so a step always runs on a later frame than the one queuing it.
    /// </summary>
    internal class StandInAdEventPump : MonoBehaviour
    {
        private static StandInAdEventPump instance;

        private List<Action> pendingSteps = new List<Action>();
        private List<Action> readySteps = new List<Action>();

        public static void Post(Action step)
        {
            if (instance == null)
            {
                GameObject pumpGameObject = new GameObject("GoogleMobileAdsStandIn");
                DontDestroyOnLoad(pumpGameObject);
                instance = pumpGameObject.AddComponent<StandInAdEventPump>();
            }
            instance.pendingSteps.Add(step);
        }

        void Update()
        {
            List<Action> steps = readySteps;
            readySteps = pendingSteps;
            pendingSteps = new List<Action>();

            for (int i = 0; i < steps.Count; i++)
            {
                steps[i]();
            }
        }
    }
}
