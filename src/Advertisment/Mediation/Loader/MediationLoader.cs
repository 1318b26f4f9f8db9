/*
 * Fetches the mediation configuration as a coroutine and hands the callback a result through a
 * chain of fallbacks. It downloads JSON from MediationUtils.MediationUrl; on success it parses the
 * text and saves the raw JSON as a local cache. A network or HTTP error, or an exception while
 * parsing or saving, falls back to the cached file. A missing or unreadable cache falls back to
 * the copy bundled in Resources for the current platform.
 */
using System;
using System.Collections;
using Advertisment.Mediation.Data;
using Common.Utils;
using Newtonsoft.Json;
using UnityEngine.Networking;
using Zenject;

namespace Advertisment.Mediation.Loader
{
    public class MediationLoader
    {
        #region InjectFields

        [Inject] private readonly IDebugService _debugService;

        #endregion
        
        private const string MediationDataCachePath = "MediationData.json";

        /// <summary>
        /// Resources path of the bundled default: MediationData/ followed by
        /// MediationUtils.PlatformName.
        /// </summary>
        private string ResourcesPath =>
            string.Format("MediationData/{0}", MediationUtils.PlatformName);

        public IEnumerator LoadMediationData(Action<MediationData> callback)
        {
            using (var request = UnityWebRequest.Get(MediationUtils.MediationUrl))
            {
                request.timeout = MediationUtils.RequestTimeout;

                yield return request.SendWebRequest();

                if (request.isNetworkError || request.isHttpError)
                {
                    callback(LoadCachedData());
                }
                else
                {
                    MediationData mediationData;
                    try
                    {
                        var jsonData = request.downloadHandler.text;
                        mediationData = JsonConvert.DeserializeObject<MediationData>(jsonData);
                        // The cache is written only after parsing returns, so the cache is not
                        // overwritten when deserialization throws.
                        FileManager.Save(MediationDataCachePath, jsonData);
                        _debugService.Log("DEBUG_ADS", "MediationData loaded from net");
                    }
                    catch (Exception e)
                    {
                        mediationData = LoadCachedData();
                    }

                    // Outside the try, so a callback that throws is not run again with the cache.
                    callback(mediationData);
                }
            }
        }

        private MediationData LoadCachedData()
        {
            try
            {
                // A missing cache goes straight to the bundled default; read errors are caught
                // below and take the same fallback.
                if (!FileManager.IsFileExists(MediationDataCachePath))
                {
                    return LoadDefaultValue();
                }

                var mediationData = FileManager.Load<MediationData>(MediationDataCachePath);
                
                _debugService.Log("DEBUG_ADS", "MediationData loaded from cache");
                return mediationData;
            }
            catch(Exception e)
            {
                return LoadDefaultValue();
            }
        }
        
        private MediationData LoadDefaultValue()
        {
            _debugService.Log("DEBUG_ADS", "MediationData loaded from default");
            return FileManager.LoadFromResources<MediationData>(ResourcesPath);
        }
    }
}
