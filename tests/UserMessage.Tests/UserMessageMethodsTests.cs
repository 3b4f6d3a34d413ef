/*
 * Drives the library only through UserMessageMethods and checks what the user sees: the dialog's
 * caption, the size of its brand picture and the lines added to UserMessage.log. Each test first
 * stores brand and language, then shows a message through Show, which closes the dialog by itself
 * so the test does not wait for a user. xUnit builds a new instance for every test, so each test
 * reads the settings file in the constructor and writes it back in Dispose.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace UserMessage.Tests
{
    /// <summary>
    /// Shows the messages through the library's public calls, from the data files beside it; each
    /// test puts back the settings file it changes.
    /// </summary>
    public class UserMessageMethodsTests : IDisposable
    {
        /// <summary>
        /// The data files, the settings file and the log are all looked for in the test run's base
        /// folder.
        /// </summary>
        private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string _settingsFile = Path.Combine(Folder, "UserSettings.config");
        private readonly string _settings;

        public UserMessageMethodsTests()
        {
            _settings = File.ReadAllText(_settingsFile);
        }

        public void Dispose()
        {
            File.WriteAllText(_settingsFile, _settings);
        }

        /// <summary>
        /// Shows the message, closes the dialog with its OK button and gives back its caption and
        /// the size of its brand picture; null when no dialog was shown.
        /// </summary>
        private static Tuple<string, System.Drawing.Size> Show(LicenseErrorType errorType)
        {
            Tuple<string, System.Drawing.Size> shown = null;
            // A Windows Forms timer ticks only while a message loop runs, so its ticks come while
            // ShowLicenseMessage is showing its dialog.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    var dialog = Application.OpenForms.OfType<UserMessage>().FirstOrDefault();
                    // Ticks that come before the dialog is open do nothing and wait 50 ms for the
                    // next one.
                    if (dialog == null)
                        return;
                    // Stopped before the click so that no later tick reads or clicks a second
                    // time.
                    timer.Stop();
                    shown = Tuple.Create(dialog.Text, dialog.BrandPicture.Image.Size);
                    dialog.OkButton.PerformClick();
                };
                timer.Start();
                // If no dialog opens, this returns without any tick finding one, and shown stays
                // null.
                UserMessageMethods.ShowLicenseMessage(errorType);
            }
            return shown;
        }

        private static string ReadLog()
        {
            // Opened with FileShare.ReadWrite so that reading does not fail if the log is still
            // open for writing.
            using (var stream = new FileStream(Path.Combine(Folder, "UserMessage.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        [Theory]
        [InlineData(LicenseErrorType.DongleNotConnected, "Dongeln är inte ansluten")]
        [InlineData(LicenseErrorType.LicenseError, "Licensfel")]
        public void EachKindIsShownInTheStoredBrandAndLanguageAndLogged(LicenseErrorType errorType, string caption)
        {
            UserMessageMethods.SetBrand(UserMessageBrand.ECLIPSE);
            UserMessageMethods.SetLanguage(new CultureInfo("sv-SE"));
            // The length before showing lets the later Substring check only the lines this test
            // added.
            var logLength = ReadLog().Length;

            var shown = Show(errorType);

            Assert.Equal(caption, shown.Item1);
            Assert.Equal(ProjectImages.eclipse_dongle.Size, shown.Item2);
            Assert.Contains("Showing " + errorType + " message, brand ECLIPSE, language 1", ReadLog().Substring(logLength));
        }

        /// <summary>
        /// The settings held in memory are saved whole by the next setter, so the date stored here
        /// outlives the file put back after it: no other test shows the expiration warning.
        /// </summary>
        [Fact]
        public void TheExpirationWarningIsShownOnceADay()
        {
            UserMessageMethods.SetBrand(UserMessageBrand.ECLIPSE);
            UserMessageMethods.SetLanguage(new CultureInfo("sv-SE"));
            var logLength = ReadLog().Length;

            Assert.Equal(Tuple.Create("Licensen går ut", ProjectImages.eclipse_dongle.Size), Show(LicenseErrorType.ExpirationWarning));
            Assert.Contains("Showing ExpirationWarning message, brand ECLIPSE, language 1", ReadLog().Substring(logLength));
            // A second warning on the same day shows no dialog, so Show gives back null.
            Assert.Null(Show(LicenseErrorType.ExpirationWarning));
            // LicenseError still appears right after, so only the warning is limited to once a
            // day.
            Assert.NotNull(Show(LicenseErrorType.LicenseError));
        }

        [Fact]
        public void SetBrandAndSetLanguageChangeTheNextDialog()
        {
            UserMessageMethods.SetBrand(UserMessageBrand.OPUS);
            UserMessageMethods.SetLanguage(new CultureInfo("sv-SE"));
            Assert.Equal(Tuple.Create("Licensfel", ProjectImages.opus_dongle.Size), Show(LicenseErrorType.LicenseError));

            UserMessageMethods.SetLanguage(new CultureInfo("fr-FR"));
            // After fr-FR is stored, the caption is still the Swedish one.
            Assert.Equal("Licensfel", Show(LicenseErrorType.LicenseError).Item1);

            UserMessageMethods.SetBrand(UserMessageBrand.NOBRAND);
            UserMessageMethods.SetLanguage(new CultureInfo("en-GB"));
            // With NOBRAND the dialog shows the nobrand_77 picture instead of a dongle picture.
            Assert.Equal(Tuple.Create("Licence error", ProjectImages.nobrand_77.Size), Show(LicenseErrorType.LicenseError));
        }

        [Fact]
        public void TraceLinesReachTheLogFile()
        {
            UserMessageMethods.SetLanguage(new CultureInfo("en-GB"));
            var line = "Trace line " + Guid.NewGuid();

            Trace.WriteLine(line);

            Assert.Contains(line, ReadLog());
        }
    }
}
