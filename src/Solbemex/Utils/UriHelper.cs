namespace Solbemex.Utils
{
    public static class UriHelper
    {
        /// <summary>
        /// Adds the scheme to a URL that has none; a URL with its own scheme is kept as it is.
        /// For example "server:8443" with "https" gives "https://server:8443".
        /// </summary>
        public static string SafeGetUrl(string url, string scheme)
        {
            url = url.Trim();
            return url.Contains("://") ? url : string.Format("{0}://{1}", scheme, url);
        }
    }
}
