/*
 * Per-user application settings holding three strings, each defaulting to empty, reached through
 * one shared synchronized instance.
 */
using System.Configuration;

namespace CopyProtectSoftware.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized returns a thread-synchronized wrapper, so all callers share this one
        /// instance through Default.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// User-scoped values set at run time persist per user only once Save is called on the
        /// settings.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string fullname
        {
            get { return (string)this["fullname"]; }
            set { this["fullname"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string licid
        {
            get { return (string)this["licid"]; }
            set { this["licid"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string regcode
        {
            get { return (string)this["regcode"]; }
            set { this["regcode"] = value; }
        }
    }
}
