using System;
using System.Globalization;
using UserMessage;

namespace UserMessageExample
{
    /// <summary>
    /// Shows one licence message: UserMessageExample.exe KIND BRAND CULTURE, for example
    /// "DongleNotConnected DELPHI sv-SE".
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("Usage: UserMessageExample.exe DongleNotConnected|ExpirationWarning|LicenseError BRAND CULTURE");
                return 2;
            }
            var errorType = (LicenseErrorType)Enum.Parse(typeof(LicenseErrorType), args[0], true);
            var brand = (UserMessageBrand)Enum.Parse(typeof(UserMessageBrand), args[1], true);

            UserMessageMethods.SetBrand(brand);
            UserMessageMethods.SetLanguage(new CultureInfo(args[2]));

            Console.WriteLine("Dongle: " + Utils.GetDongleConnectionStatus());
            foreach (var product in Utils.GetProductsFromDongle())
            {
                Console.WriteLine("Product: " + product.ProductName + " expires " + product.ExpirationDate);
            }

            UserMessageMethods.ShowLicenseMessage(errorType);
            return 0;
        }
    }
}
