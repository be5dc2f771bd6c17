/*
 * Sends one GET request to the configured geo-IP address and turns the JSON reply into a
 * GeoIpResult. On success it stores that result in geoData and passes it to the success callback.
 */
using System;
using Newtonsoft.Json;
using UnityEngine.Networking;
using Zenject;

namespace zaltanix.coreserver.calls
{
    /// <summary>Gets the geo-IP service's answer from the address the settings give.</summary>
    public class CallGeoIp : ICallGeoIp
    {
        [Inject] private CoreServerSettings _settings;

        public GeoIpResult geoData { get; private set; }

        public void Localize(Action<GeoIpResult> success, Action failure)
        {
            UnityWebRequest request = new UnityWebRequest(_settings.geoIpUrl, "GET");
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SendWebRequest().completed += operation =>
            {
                // On a network or HTTP error, geoData keeps its previous value and only failure
                // runs.
                if (request.isNetworkError || request.isHttpError)
                {
                    failure();
                    return;
                }
                geoData = JsonConvert.DeserializeObject<GeoIpResult>(request.downloadHandler.text);
                success(geoData);
            };
        }
    }
}
