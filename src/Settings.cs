/*
 * Persists several strings, such as tokens and the current user id, in the cross-platform settings
 * store, each under its own fixed key. Reads return an empty-string default when nothing is
 * stored, and writes add or overwrite the stored value.
 */
using System.Collections.Generic;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace SymeVex
{
    public static class Settings
    {
        private static readonly string SettingsDefault = string.Empty;
        private static readonly string AccessTokenDefault = string.Empty;
        private static readonly string IdentityTokenDefault = string.Empty;
        private static readonly string CurrentUserIdDefault = string.Empty;
        private static readonly string CurrentAccountIdDefault = string.Empty;


        /// <summary>
        /// These keys name the stored entries, so renaming one leaves values saved under the old
        /// key unreachable.
        /// </summary>
        private const string SettingsKey = "settings_key";
        private const string AccessTokenKey = "accesstoken_key";
        private const string IdentityTokenKey = "identitytoken_key";
        private const string CurrentUserIdKey = "currentuserid_key";
        private const string CurrentAccountIdKey = "currentaccountid_key";


        /// <summary>
        /// This is resolved on every access rather than cached, so each read and write goes through
        /// CrossSettings.Current.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }


        /// <summary>
        /// Reading before any write yields SettingsDefault rather than null.
        /// </summary>
        public static string GeneralSettings
        {
            get
            {
                return AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault);
            }

            set
            {
                AppSettings.AddOrUpdateValue(SettingsKey, value);
            }
        }

        public static string AccessToken
        {
            get
            {
                return AppSettings.GetValueOrDefault(AccessTokenKey, AccessTokenDefault);
            }

            set
            {
                // A new token replaces the previous one, and the old value is not kept.
                AppSettings.AddOrUpdateValue(AccessTokenKey, value);
            }
        }

        public static string IdentityToken
        {
            get
            {
                return AppSettings.GetValueOrDefault(IdentityTokenKey, IdentityTokenDefault);
            }

            set
            {
                AppSettings.AddOrUpdateValue(IdentityTokenKey, value);
            }
        }

        /// <summary>
        /// This follows the same read and write pattern as the token properties, keyed by
        /// CurrentUserIdKey.
        /// </summary>
        public static string CurrentUserId
        {
            get
            {
                return AppSettings.GetValueOrDefault(CurrentUserIdKey, CurrentUserIdDefault);
            }

            set
            {
                AppSettings.AddOrUpdateValue(CurrentUserIdKey, value);
            }
        }



    }
}
