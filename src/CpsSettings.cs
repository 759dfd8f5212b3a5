/*
 * Process-wide configuration the host application sets before using the library: the server
 * address and software code read by CpsService, plus display strings for activation, validation
 * and deactivation.
 */
namespace CopyProtectSoftware
{
    public static class CpsSettings
    {
        /// <summary>
        /// Base address that CpsService appends its activate, deactivate and validate queries to.
        /// </summary>
        public static string LicenseUrl { get; set; }
        public static string SoftwareCode { get; set; }

        public static string ActivateFullNameText { get; set; } 
        public static string ActivateEmailText { get; set; }
        public static string ActivateCodeText { get; set; }
        public static string ActivateMessageText { get; set; }
        public static string ActivateButtonRequestActivationText { get; set; }
        public static string ActivateButtonCloseText { get; set; }
        public static string ActivateContentText { get; set; }
        public static string ValidatingLicenseKeyText { get; set; }
        public static string DeactivateContentText { get; set; }
    }
}
