namespace BraveRel.Tools
{
    public static class NetworkUtil
    {
        /// <summary>
        /// True when any network connection is up (the add-city wizard needs one to search).
        /// </summary>
        public static bool IsNetworkConnected()
        {
            return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
