/*
 * Holds the api key, user and device info given at construction, which the three
 * IContextInfoProvider getters return unchanged, next to settable session fields such as roles,
 * account, supplier and server.
 */
using System;
using ObnoRo.Common;

namespace ObnoRo.Android.Screens.Helper
{
    /// <summary>
    /// Context handed to the services (api key, user, device) and, once signed in, the session of
    /// the user that the screens read.
    /// </summary>
    public class AppContext : IContextInfoProvider
    {
        private string apiKey;
        private string user;
        private string deviceInfo;

        public AppContext(string apiKey, string user, string deviceInfo)
        {
            this.apiKey = apiKey;
            this.user = user;
            this.deviceInfo = deviceInfo;
        }

        public bool IsAdmin { get; set; }
        public bool IsParent { get; set; }
        /// <summary>
        /// Computed on each read from the two flags, so setting either IsAdmin or IsParent to true
        /// makes it true; it has no setter of its own.
        /// </summary>
        public bool IsAdminOrParent
        {
            get { return IsAdmin || IsParent; }
        }
        public string UserId { get; set; }
        public string UserAccountId { get; set; }
        public string UserAccountName { get; set; }
        public string UserFullname { get; set; }
        public string SupplierName { get; set; }
        public string SupplierLogoUrl { get; set; }
        public string Server { get; set; }
        public DateTime LoggedInTime { get; set; }

        public string GetApiKey()
        {
            return apiKey;
        }

        public string GetUser()
        {
            return user;
        }

        public string GetDeviceInfo()
        {
            return deviceInfo;
        }
    }
}
