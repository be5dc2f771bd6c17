namespace zaltanix.coreserver.calls
{
    /// <summary>The geo-IP service's answer, in its own field names.</summary>
    public class GeoIpResult
    {
        public string geoplugin_request;
        public string geoplugin_countryCode = "ND";
        public string geoplugin_countryName;
    }
}
