using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace UserMessage.Tests
{
    public class UserMessageDialogTests
    {
        [Theory]
        [InlineData(LicenseErrorType.DongleNotConnected, "Dongeln är inte ansluten", "Ingen dongel är ansluten.")]
        [InlineData(LicenseErrorType.ExpirationWarning, "Licensen går ut", "Din licens går snart ut.")]
        [InlineData(LicenseErrorType.LicenseError, "Licensfel", "Ingen giltig licens hittades.")]
        public void ShowsTheTranslatedMessageWithTheBrandsArt(LicenseErrorType errorType, string caption, string message)
        {
            var texts = new TranslationService(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Texts.xml")) { LanguageId = 1 };
            var products = new List<Utils.ProductInformation> { new Utils.ProductInformation { ProductName = "Product A", ExpirationDate = "2027-01-31" } };

            foreach (var brand in new[] { UserMessageBrand.DELPHI, UserMessageBrand.VALDERIA })
            {
                using (var dialog = new UserMessage(errorType, brand, texts, products))
                {
                    var ownArt = brand == UserMessageBrand.DELPHI;
                    Assert.Equal(caption, dialog.Text);
                    Assert.StartsWith(message, dialog.MessageLabel.Text);
                    Assert.Equal("OK", dialog.OkButton.Text);
                    Assert.Equal(ProjectImages.dialogknapp_flat.Size, dialog.OkButton.BackgroundImage.Size);
                    Assert.Equal((ownArt ? ProjectImages.delphi_dongle : ProjectImages.nobrand_77).Size, dialog.BrandPicture.Image.Size);
                    Assert.Equal((ownArt ? ProjectIcons.delphi_dongle_sec : ProjectIcons.nobrand_dongle_sec).Size, dialog.Icon.Size);

                    if (errorType == LicenseErrorType.DongleNotConnected)
                        Assert.Equal((ownArt ? ProjectImages.usb_illustration_delphi : ProjectImages.usb_illustration_gray).Size, dialog.UsbPicture.Image.Size);
                    else
                        Assert.Null(dialog.UsbPicture.Image);

                    if (errorType == LicenseErrorType.ExpirationWarning)
                        Assert.Equal("Produkter:\nProduct A  2027-01-31", dialog.ProductsLabel.Text.Replace("\r", ""));
                    else
                        Assert.Equal("", dialog.ProductsLabel.Text);
                }
            }
        }

        [Fact]
        public void TheOkButtonIsHighlightedWhileThePointerIsOverIt()
        {
            var texts = new TranslationService(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Texts.xml"));
            using (var dialog = new UserMessage(LicenseErrorType.LicenseError, UserMessageBrand.NOBRAND, texts, null))
            {
                var raise = typeof(Control).GetMethod("OnMouseEnter", BindingFlags.Instance | BindingFlags.NonPublic);
                raise.Invoke(dialog.OkButton, new object[] { EventArgs.Empty });
                Assert.Equal(ProjectImages.dialogknapp_flat_higlight.Size, dialog.OkButton.BackgroundImage.Size);

                raise = typeof(Control).GetMethod("OnMouseLeave", BindingFlags.Instance | BindingFlags.NonPublic);
                raise.Invoke(dialog.OkButton, new object[] { EventArgs.Empty });
                Assert.Equal(ProjectImages.dialogknapp_flat.Size, dialog.OkButton.BackgroundImage.Size);
                Assert.Equal(DialogResult.OK, dialog.OkButton.DialogResult);
            }
        }
    }
}
