using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace UserMessage
{
    /// <summary>
    /// Kinds of licence message that can be shown to the user.
    /// </summary>
    public enum LicenseErrorType
    {
        DongleNotConnected,
        ExpirationWarning,
        LicenseError
    }

    public enum UserMessageBrand
    {
        TALSANIX,
        DELPHI,
        IXREFEN,
        OPUS,
        ECLIPSE,
        /// <summary>
        /// GetBrand returns this when no brand is stored.
        /// </summary>
        NOBRAND,
        VALDERIA
    }

    /// <summary>
    /// The calls a host program makes to show licence messages. On first use the library is set
    /// going from UserMessage.ini in its own folder, whose [Files] section names the user settings
    /// file, the text database and the log file.
    /// </summary>
    public static class UserMessageMethods
    {
        private static readonly object InitializeLock = new object();
        private static IUserSettings _userSettings;
        private static TranslationService _translationService;

        private static void Initialize()
        {
            lock (InitializeLock)
            {
                if (_userSettings != null)
                    return;

                // CodeBase names the library's own folder even when the host shadow-copies it.
                var folder = Path.GetDirectoryName(new Uri(typeof(UserMessageMethods).Assembly.CodeBase).LocalPath);
                var iniFileName = Path.Combine(folder, "UserMessage.ini");
                var iniFile = new IniFile(iniFileName);
                if (!iniFile.Read())
                    throw new FileNotFoundException("Cannot read UserMessage.ini", iniFileName);

                Log4NetLogger.Initialize(Path.Combine(folder, iniFile.Find("Files", "LogFile")));
                Trace.Listeners.Add(new Log4netTraceListener());
                _translationService = new TranslationService(Path.Combine(folder, iniFile.Find("Files", "TextDatabase")));
                _userSettings = ConfigUserSettings.Create(Path.Combine(folder, iniFile.Find("Files", "UserSettings")));
            }
        }

        /// <summary>
        /// Shows the message modally in the stored brand and language until the user closes it.
        /// The expiration warning lists the products on the dongle and is shown at most once a day.
        /// </summary>
        public static void ShowLicenseMessage(LicenseErrorType errorType)
        {
            Initialize();
            IEnumerable<Utils.ProductInformation> products = null;
            if (errorType == LicenseErrorType.ExpirationWarning)
            {
                if (_userSettings.GetExpirationWarningDate() == DateTime.Today)
                    return;
                products = Utils.GetProductsFromDongle();
            }

            _translationService.LanguageId = _userSettings.GetLanguageId();
            var brand = _userSettings.GetBrand();
            Log4NetLogger.GetLogger().InfoFormat("Showing {0} message, brand {1}, language {2}", errorType, brand, _translationService.LanguageId);
            using (var dialog = new UserMessage(errorType, brand, _translationService, products))
            {
                dialog.ShowDialog();
            }

            if (errorType == LicenseErrorType.ExpirationWarning)
                _userSettings.SetExpirationWarningToTodaysDate();
        }

        public static void SetBrand(UserMessageBrand brand)
        {
            Initialize();
            _userSettings.SetBrand(brand);
        }

        /// <summary>
        /// A culture that the text database does not map leaves the stored language as it is.
        /// </summary>
        public static void SetLanguage(CultureInfo culture)
        {
            Initialize();
            var languageId = _translationService.GetLanguageIdFromCulture(culture);
            if (languageId.HasValue)
                _userSettings.SetLanguageId(languageId.Value);
        }
    }
}
