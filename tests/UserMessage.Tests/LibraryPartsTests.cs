using System;
using System.Globalization;
using System.IO;
using Xunit;

// The dialogs and the library's settings file are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UserMessage.Tests
{
    public class LibraryPartsTests : IDisposable
    {
        private readonly string _file = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(_file);
        }

        [Fact]
        public void TheStandInLicenceServerFindsNoDongleAndNoProducts()
        {
            Assert.Equal(Utils.DongleConnectedStatus.NotConnected, Utils.GetDongleConnectionStatus());
            Assert.Empty(Utils.GetProductsFromDongle());
        }

        [Fact]
        public void IniFileReadsCategoriesKeysAndComments()
        {
            File.WriteAllText(_file, "lost=before any category\n[Files]\nLog = a.log ; the log\nEmpty=\n=no key\n[Other]\nLog=b.log\n");
            var iniFile = new IniFile(_file);

            Assert.True(iniFile.Read());
            Assert.Equal("a.log", iniFile.Find("files", "LOG"));
            Assert.Null(iniFile.Find("files", "LOG", true));
            Assert.Equal("a.log", iniFile.Find("Files", "Log", true));
            Assert.Equal("", iniFile.Find("Files", "Empty"));
            Assert.Equal(2, iniFile.Find("Files").Count);
            Assert.Equal("b.log", iniFile.Find("Other", "Log"));
            Assert.Null(iniFile.Find("Missing", "Log"));
            Assert.Equal(2, iniFile.GetAll().Count);
            Assert.False(new IniFile(_file + ".missing").Read());
        }

        [Fact]
        public void TranslationServiceMapsCulturesAndFallsBackToTheDefaultLanguage()
        {
            File.WriteAllText(_file,
                "<TextDatabase defaultLangId='4'><Mappings>" +
                "<Mapping culture='en' comment='English' langId='4'/><Mapping culture='de-AT' comment='Austrian' langId='7'/>" +
                "</Mappings><Languages>" +
                "<Language id='4'><Translations><Translation textId='1' value='One'/><Translation textId='2' value='Two'/></Translations></Language>" +
                "<Language id='7'><Translations><Translation textId='1' value='Eins'/></Translations></Language>" +
                "</Languages></TextDatabase>");
            var texts = new TranslationService(_file);

            Assert.Equal(7, texts.GetLanguageIdFromCulture(new CultureInfo("de-AT")));
            Assert.Equal(4, texts.GetLanguageIdFromCulture(new CultureInfo("en-GB")));
            Assert.Null(texts.GetLanguageIdFromCulture(new CultureInfo("de-DE")));

            texts.LanguageId = 7;
            Assert.Equal("Eins", texts.GetTranslation(1, "default"));
            Assert.Equal("Two", texts.GetTranslation(2, "default"));
            Assert.Equal("default", texts.GetTranslation(3, "default"));
            texts.LanguageId = 9;
            Assert.Equal("One", texts.GetTranslation(1));
        }

        [Fact]
        public void UserSettingsAreKeptInTheFile()
        {
            File.WriteAllText(_file, "<configuration><userSettings><UserMessage.Settings1>" +
                "<setting name='LanguageId' serializeAs='String'><value>4</value></setting>" +
                "</UserMessage.Settings1></userSettings></configuration>");
            var settings = ConfigUserSettings.Create(_file);
            Assert.Equal(UserMessageBrand.NOBRAND, settings.GetBrand());
            Assert.Null(settings.GetExpirationWarningDate());

            settings.SetBrand(UserMessageBrand.OPUS);
            settings.SetLanguageId(1);
            settings.SetExpirationWarningToTodaysDate();

            var reread = ConfigUserSettings.Create(_file);
            Assert.Equal(UserMessageBrand.OPUS, reread.GetBrand());
            Assert.Equal(1, reread.GetLanguageId());
            Assert.Equal(DateTime.Today, reread.GetExpirationWarningDate());

            File.WriteAllText(_file, "<configuration><userSettings><UserMessage.Settings1/></userSettings></configuration>");
            Assert.Throws<InvalidOperationException>(() => ConfigUserSettings.Create(_file).GetLanguageId());
        }

        [Fact]
        public void ImageAndIconGettersReturnTheEmbeddedArt()
        {
            Assert.Equal(77, ProjectImages.nobrand_77.Width);
            Assert.Equal(32, ProjectIcons.nobrand_dongle_sec.Width);
        }
    }
}
