/*
 * Fetches cross-promotion data and images over HTTP and stores them with FileManager.
 * LoadCrosspromoData reports either network data with flag true, which is also written to the JSON
 * cache, or, when allowed, cached data with flag false; if the request or parsing fails and the
 * cache is not allowed, the callback is not invoked. LoadImages downloads each zone image in turn,
 * skipping failures, and LoadAdsSprite turns a saved file into a sprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Advertisment.Mediation.Crosspromo
{
    public class CrosspromoLoadManager
    {
        private const string CrosspromoDataCachePath = "CrosspromoData.json";
       
        public IEnumerator LoadCrosspromoData(Action<CrosspromoData, bool> callback, bool loadFromCacheIfNeeded)
        {
            using (UnityWebRequest www = UnityWebRequest.Get(MediationUtils.CrosspromoUrl))
            {
                www.timeout = MediationUtils.RequestTimeout;
                
                // Yields until the request finishes or the MediationUtils timeout elapses.
                yield return www.SendWebRequest();

                if (www.isNetworkError || www.isHttpError)
                {
                    if (loadFromCacheIfNeeded)
                    {
                        callback.Invoke(LoadCachedData(), false);
                    }
                }
                else
                {
                    try
                    {
                        string resultText = www.downloadHandler.text;
                        // Parsing happens before saving, so text that fails to deserialize does
                        // not overwrite the last cached copy.
                        var result = Newtonsoft.Json.JsonConvert.DeserializeObject<CrosspromoData>(resultText);
                        FileManager.Save(CrosspromoDataCachePath, resultText);
                        callback.Invoke(result, true);
                    }
                    catch (Exception)
                    {
                        if (loadFromCacheIfNeeded)
                        {
                            callback.Invoke(LoadCachedData(), false);
                        }
                    }
                }
            }
        }

        private CrosspromoData LoadCachedData()
        {
            try
            {
                // A missing file and unreadable contents both give null, which the controller
                // treats as having no zones.
                if (!FileManager.IsFileExists(CrosspromoDataCachePath))
                    return null;
                
                return FileManager.Load<CrosspromoData>(CrosspromoDataCachePath);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public IEnumerator LoadImages(CrosspromoData crosspromoData)
        {
            if (crosspromoData == null)
                yield break;
            
            foreach (var adTypeData in crosspromoData.AdTypes)
            {
                // Custom zones plus the default zone; a null default is skipped by the check
                // below.
                var list = new List<CrosspromoZoneData>(adTypeData.CustomZones) { adTypeData.DefaultZone };

                foreach (var zoneData in list)
                {
                    if (string.IsNullOrEmpty(zoneData?.ImageUrl))
                        continue;
                    
                    using (UnityWebRequest www = UnityWebRequest.Get(zoneData.ImageUrl))
                    {
                        www.timeout = MediationUtils.RequestTimeout;
                        
                        // Downloads run one after another; a failed request moves on to the next
                        // zone.
                        yield return www.SendWebRequest();

                        if (www.isNetworkError || www.isHttpError)
                        {
                            continue;
                        }

                        try
                        {
                            // Saved under the name CrosspromoContoller reads, which is what makes
                            // IsBannerLoaded and IsInterstitialLoaded true.
                            FileManager.SaveBytes(CrosspromoContoller.GetImageFileName(adTypeData.AdType, zoneData), www.downloadHandler.data);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                }
            }
        }

        public Sprite LoadAdsSprite(string imageFileName)
        {
            byte[] bytes = FileManager.LoadBytes(imageFileName);
                    
            // The 2x2 size is only a starting value; LoadImage resizes the texture to the decoded
            // image.
            Texture2D tex = new Texture2D(2, 2);
            tex.LoadImage(bytes);
                        
            // The rect covers the whole texture and the pivot sits at its center.
            return Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }
    }
}
