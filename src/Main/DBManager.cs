namespace Main
{
    /// <summary>
    /// Process-wide static state for the signed-in clinician, device licence and app version. It
    /// lasts until the app exits or LogOut clears it.
    /// </summary>
    public static class DBManager
    {
        public enum AppLicenseStatus
        {
            Unchecked,                  // Not checked yet
            Checking,                   // License check in progress
            Valid,                      // License valid
            Valid_NearingExpiry,        // License valid, but nearing expiry
            Invalid_Expired,            // License expired, within grace period
            Invalid_FullyExpired,       // License fully expired
            Error_NoConnection,         // Could not connect to check license status
            Error_LicenseCheckFailed,   // API/DB call failed for license check
            Error_DeviceNotFound        // Specific error when device MAC is not recognized by backend
        }
        public static string username;
    
        public static string clinicianID;
        
        public static string name;
        
        public static string surname;
        
        public static string institutionID;
        
        public static string institution;
        
        public static string MacAddressForPopup;
        
        public static string DeviceMacAddress;

        public static Institution completeInstitutionData;

        public static bool IsOfflineModeActive { get; set; } = false;
        public static bool HasInternetConnection { get; set; } = true; // Assume online initially
        /// <summary>
        /// Depends only on username, so clearing username is what logs out.
        /// </summary>
        public static bool loggedIn
        {
            get { return username != null; }
        }
        
        public static bool isServiceRequested { get; set; } = false;
        public static AppLicenseStatus CurrentLicenseStatus { get; set; } = AppLicenseStatus.Unchecked;


        
        public enum AppVersionStatus
        {
            Unchecked,
            Checking,
            UpToDate,
            UpdateAvailable,
            Error_VersionCheckFailed
        }
        public static AppVersionStatus CurrentVersionStatus { get; set; } = AppVersionStatus.Unchecked;
        public static string DeviceVersionFromDB { get; set; } // Version stored in DB for this MAC
        public static string LatestVersionOnline { get; set; } // Latest version available online
        public static string DownloadLink { get; set; }        // Download URL
        /// <summary>
        /// Read once, when the class is first used.
        /// </summary>
        public static string AppCurrentVersion = UnityEngine.Application.version; // From Project Settings
        /// <summary>
        /// Resets licence and version status to Unchecked so both are checked again. Device MAC
        /// addresses, institution data, the offline and connection flags and AppCurrentVersion are
        /// kept.
        /// </summary>
        public static void LogOut()
        {
            username = null;
            clinicianID = null;
            name = null;
            surname = null;
            institutionID = null;
            institution = null;
            isServiceRequested = false; // Reset our flag
            CurrentLicenseStatus = AppLicenseStatus.Unchecked;
            CurrentVersionStatus = AppVersionStatus.Unchecked;
            DeviceVersionFromDB = null;
            LatestVersionOnline = null;
            DownloadLink = null;
        }
    }
}
