namespace torriVan.Properties
{
    /// <summary>
    /// Paramètres de l'utilisateur (valeurs par défaut dans App.config), enregistrés par Save().
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one shared instance so that reads and writes from several threads
        /// go through a lock.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>Enregistré chiffré pour l'utilisateur de Windows (DPAPI) ; une valeur enregistrée en clair auparavant est lue telle quelle.</summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string pwdTorecall
        {
            // Reads give clear text only under the Windows account that wrote the value. A value
            // that is not Base64 (FormatException) or that DPAPI cannot unprotect
            // (CryptographicException) comes back exactly as stored. This covers both old
            // clear-text values and values written by another account.
            get
            {
                string value = ((string)(this["pwdTorecall"]));
                try
                {
                    return global::System.Text.Encoding.UTF8.GetString(global::System.Security.Cryptography.ProtectedData.Unprotect(global::System.Convert.FromBase64String(value), null, global::System.Security.Cryptography.DataProtectionScope.CurrentUser));
                }
                catch (global::System.Exception ex) when (ex is global::System.FormatException || ex is global::System.Security.Cryptography.CryptographicException)
                {
                    return value;
                }
            }
            // The value must not be null, since its Length is read. An empty value is stored as
            // is, without DPAPI, so clearing it leaves an empty setting.
            set
            {
                this["pwdTorecall"] = value.Length > 0 ? global::System.Convert.ToBase64String(global::System.Security.Cryptography.ProtectedData.Protect(global::System.Text.Encoding.UTF8.GetBytes(value), null, global::System.Security.Cryptography.DataProtectionScope.CurrentUser)) : value;
            }
        }

        /// <summary>
        /// The indexer key must equal the property name, since ApplicationSettingsBase finds each
        /// setting by that name. The cast throws if a stored value has another type.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool archivesIsVisible
        {
            get
            {
                return ((bool)(this["archivesIsVisible"]));
            }
            set
            {
                this["archivesIsVisible"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool aspasiaIsVisible
        {
            get
            {
                return ((bool)(this["aspasiaIsVisible"]));
            }
            set
            {
                this["aspasiaIsVisible"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool aspasiaTOIsVisible
        {
            get
            {
                return ((bool)(this["aspasiaTOIsVisible"]));
            }
            set
            {
                this["aspasiaTOIsVisible"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool indicatageIsVisible
        {
            get
            {
                return ((bool)(this["indicatageIsVisible"]));
            }
            set
            {
                this["indicatageIsVisible"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool newsletterIsVisible
        {
            get
            {
                return ((bool)(this["newsletterIsVisible"]));
            }
            set
            {
                this["newsletterIsVisible"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool adressesIsVisible
        {
            get
            {
                return ((bool)(this["adressesIsVisible"]));
            }
            set
            {
                this["adressesIsVisible"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool isadgIsVisible
        {
            get
            {
                return ((bool)(this["isadgIsVisible"]));
            }
            set
            {
                this["isadgIsVisible"] = value;
            }
        }

        /// <summary>
        /// This default is true, unlike the other visibility flags, so this item shows on first
        /// run.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool sdlIsVisible
        {
            get
            {
                return ((bool)(this["sdlIsVisible"]));
            }
            set
            {
                this["sdlIsVisible"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string folderIndicatage
        {
            get
            {
                return ((string)(this["folderIndicatage"]));
            }
            set
            {
                this["folderIndicatage"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string folderArchives
        {
            get
            {
                return ((string)(this["folderArchives"]));
            }
            set
            {
                this["folderArchives"] = value;
            }
        }

        /// <summary>
        /// User-scoped settings are kept per Windows user. Changes last only after Save() is
        /// called.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool SyncActivated
        {
            get
            {
                return ((bool)(this["SyncActivated"]));
            }
            set
            {
                this["SyncActivated"] = value;
            }
        }

        /// <summary>
        /// The color is kept as a plain string, so it is never checked as a color here.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("#FFEDF3F9")]
        public string BackGroundColor
        {
            get
            {
                return ((string)(this["BackGroundColor"]));
            }
            set
            {
                this["BackGroundColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ongletsMasques
        {
            get
            {
                return ((string)(this["ongletsMasques"]));
            }
            set
            {
                this["ongletsMasques"] = value;
            }
        }

        /// <summary>
        /// The default text is turned into the enum when first read, so renaming that enum member
        /// breaks the default.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Horizontal")]
        public global::WPFCustomControls.FlipAxis flipAxis
        {
            get
            {
                return ((global::WPFCustomControls.FlipAxis)(this["flipAxis"]));
            }
            set
            {
                this["flipAxis"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int flipedShowTime
        {
            get
            {
                return ((int)(this["flipedShowTime"]));
            }
            set
            {
                this["flipedShowTime"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string previousTabItem
        {
            get
            {
                return ((string)(this["previousTabItem"]));
            }
            set
            {
                this["previousTabItem"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost:8089")]
        public string webServerName
        {
            get
            {
                return ((string)(this["webServerName"]));
            }
            set
            {
                this["webServerName"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("localhost")]
        public string smtpServer
        {
            get
            {
                return ((string)(this["smtpServer"]));
            }
            set
            {
                this["smtpServer"] = value;
            }
        }

        /// <summary>
        /// The default text converts to an int; a value that is not a number fails when the setting
        /// is first loaded.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("25")]
        public int smtpPort
        {
            get
            {
                return ((int)(this["smtpPort"]));
            }
            set
            {
                this["smtpPort"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string smtpUser
        {
            get
            {
                return ((string)(this["smtpUser"]));
            }
            set
            {
                this["smtpUser"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string smtpPassword
        {
            get
            {
                return ((string)(this["smtpPassword"]));
            }
            set
            {
                this["smtpPassword"] = value;
            }
        }
    }
}
