/*
 * Queries the CodeMeter runtime for the dongle state and for licence details of three fixed
 * product codes under one firm code. GetProductsFromDongle checks each product in turn and builds
 * a ProductInformation for each one available, from its product text and an expiration string. The
 * expiration string depends on the box entry's set options: a time limit, a usage period or a
 * maintenance period is read, checked in that order, and formatted as yyyy-MM-dd or as a day
 * count. Each helper creates its own Api object and access, and no state is kept between calls.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace UserMessage
{
    public static class Utils
    {
        /// <summary>
        /// Undeterminable is returned when a CodeMeter call throws.
        /// </summary>
        public enum DongleConnectedStatus
        {
            NotConnected = 0,
            Connected = 1,
            MultipleConnected = 2,
            Undeterminable = 3
        }

        public static DongleConnectedStatus GetDongleConnectionStatus()
        {
            try
            {
                var cmApi = new CodeMeter.Api();
               
                var ac = new CodeMeter.CmAccess2
                {
                    FirmCode = 102329,
                    Ctrl = CodeMeter.CmAccess.Option.OneBoxContainingFirmCode
                };

                // A null handle counts as no dongle; otherwise the box count is mapped: 1 gives
                // Connected, 2 or more give MultipleConnected, 0 gives NotConnected.
                var cmStick = cmApi.CmAccess2(CodeMeter.CmAccessOption.None, ac);
                if (cmStick != null)
                {
                    var cmBoxes = cmApi.CmGetBoxes(cmStick, CodeMeter.CmGetBoxesOption.AllPorts);
                    var nrBoxes = cmBoxes.Length;
                    if (nrBoxes == 1)
                        return DongleConnectedStatus.Connected;
                    if (nrBoxes > 1)
                        return DongleConnectedStatus.MultipleConnected;
                    return DongleConnectedStatus.NotConnected; //nrBoxes == 0
                }
                else //cmStick == null
                {
                    return DongleConnectedStatus.NotConnected;
                }
            }
            catch (Exception)
            {
                // Any exception from the API calls is reported as Undeterminable instead of being
                // passed on.
                return DongleConnectedStatus.Undeterminable;
            }
        }

        public struct ProductInformation
        {
            /// <summary>
            /// Internal setters mean only this assembly fills these values.
            /// </summary>
            public string ProductName { get; internal set; }
            /// <summary>
            /// Holds a yyyy-MM-dd date, a whole number of days, "N/A" when the product's box could
            /// not be accessed, or null when no expiration type was recognised.
            /// </summary>
            public string ExpirationDate { get; internal set; }
        }

        public static IEnumerable<ProductInformation> GetProductsFromDongle()
        {
            uint dExProducCode = 11;
            uint dMobileProductCode = 12;
            uint csProductCode = 13;

            // Products are added in the fixed order 11, 12, 13; an empty list means none of them
            // is available.
            var productInformations = new List<ProductInformation>();

            if(IsLicenseAvailable(dExProducCode))
            {
                productInformations.Add(GetProductInformation(dExProducCode));
            }
            if (IsLicenseAvailable(dMobileProductCode))
            {
                productInformations.Add(GetProductInformation(dMobileProductCode));
            }
            if (IsLicenseAvailable(csProductCode))
            {
                productInformations.Add(GetProductInformation(csProductCode));
            }
            return productInformations;
        }

        private static ProductInformation GetProductInformation(uint productCode)
        {
            return new ProductInformation()
            {
                ProductName = GetProductText(productCode),
                ExpirationDate = GetExpirationDate(productCode),
            };
        }

        internal static bool IsLicenseAvailable(uint productCode)
        {
            var cmApi = new CodeMeter.Api();

            var ac = new CodeMeter.CmAccess2();
            // Access goes through the local runtime only, and a non-null handle alone decides
            // availability.
            ac.Ctrl = CodeMeter.CmAccess.Option.UseLocalCmDesktopOnLocalComputerOnly;
            ac.FirmCode = 102329;
            ac.ProductCode = productCode;

            var cmStick = cmApi.CmAccess2(CodeMeter.CmAccessOption.None, ac);
            return cmStick != null;
        }

        private static string GetProductText(uint productCode)
        {
            string productText = null;
            var cmApi = new CodeMeter.Api();

            var ac = new CodeMeter.CmAccess();
            ac.Ctrl = CodeMeter.CmAccess.Option.UseLocalCmDesktopOnLocalComputerOnly | CodeMeter.CmAccess.Option.AccessBasedOnProductCode;
            ac.FirmCode = 102329;
            ac.ProductCode = productCode;

            var cmStick = cmApi.CmAccess(CodeMeter.CmAccessOption.None, ac);
            if (cmStick != null)
            {
                var cmEntryDataArray = cmApi.CmGetInfo(cmStick, CodeMeter.CmGetInfoOption.GetProductText) as CodeMeter.CmEntryData[];

                if (cmEntryDataArray != null && cmEntryDataArray.Length > 0)
                {
                    // The first entry's data is decoded as UTF-16 and cut to its first DataLen
                    // characters; a DataLen longer than the decoded string makes Substring throw.
                    productText = Encoding.Unicode.GetString(cmEntryDataArray[0].Data).Substring(0, (int)cmEntryDataArray[0].DataLen);
                }
            }

            cmApi.CmRelease(cmStick);
            return productText;
        }

        private static bool TryGetBox(uint productCode, out CodeMeter.CmBoxEntry2 boxEntry)
        {
            boxEntry = null;
            var cmApi = new CodeMeter.Api();

            var ac = new CodeMeter.CmAccess2();
            ac.Ctrl = CodeMeter.CmAccess.Option.UseLocalCmDesktopOnLocalComputerOnly | CodeMeter.CmAccess.Option.AccessBasedOnProductCode;
            ac.FirmCode = 102329;
            ac.ProductCode = productCode;

            var cmStick = cmApi.CmAccess2(CodeMeter.CmAccessOption.None, ac);
            if (cmStick == null)
            {
                // On failure the runtime's last error text is logged and boxEntry stays null, so
                // callers must check the return value before using it.
                Log4NetLogger.GetLogger().ErrorFormat("Failed to read out CmBoxEntry2 for product code {0}. Last Error: {1}", productCode, cmApi.CmGetLastErrorText());
                return false;
            }
            boxEntry = cmApi.CmGetInfo(cmStick, CodeMeter.CmGetInfoOption.GetBoxInfoCmBox2) as CodeMeter.CmBoxEntry2;
            return true;
        }


        private static string GetExpirationDate(uint productCode)
        {
            string expirationDate = null;
            CodeMeter.CmBoxEntry2 boxEntry;
            if (TryGetBox(productCode, out boxEntry))
            {
                // Flags are checked in order: a time limit wins over a usage period, which wins
                // over a maintenance period, so SetPios with both TimeLimitSet and UsagePeriodSet
                // yields the expiration time.
                if ((boxEntry.SetPios & CodeMeter.CmConvert.Cast(CodeMeter.GlobalEntryOption.TimeLimitSet)) == CodeMeter.CmConvert.Cast(CodeMeter.GlobalEntryOption.TimeLimitSet))
                {
                    expirationDate = GetExpirationTime(boxEntry);
                }
                else if ((boxEntry.SetPios & CodeMeter.CmConvert.Cast(CodeMeter.GlobalEntryOption.UsagePeriodSet)) == CodeMeter.CmConvert.Cast(CodeMeter.GlobalEntryOption.UsagePeriodSet))
                {
                    // Only the product code is passed; GetUsagePeriod opens its own access to read
                    // the entry data.
                    expirationDate = GetUsagePeriod(boxEntry.ProductCode);
                }
                else if((boxEntry.SetPios & CodeMeter.CmConvert.Cast(CodeMeter.GlobalEntryOption2.MaintenancePeriodSet)) == CodeMeter.CmConvert.Cast(CodeMeter.GlobalEntryOption2.MaintenancePeriodSet))
                {
                    expirationDate = GetMaintenancePeriod(boxEntry);
                }
                else
                {
                    Log4NetLogger.GetLogger().ErrorFormat("Failed to determine license expiration type. pios: {0}", boxEntry.SetPios);
                }
            }
            else
            {
                // "N/A" marks a box that could not be accessed, unlike null, which means no known
                // expiration type.
                return "N/A";
            }

            return expirationDate;
        }

        private static string GetExpirationTime(CodeMeter.CmBoxEntry2 cmBoxEntry)
        {
            // Time fields go into the DateTime but the yyyy-MM-dd format drops them; out-of-range
            // fields make the constructor throw.
            DateTime date = new DateTime(cmBoxEntry.ExpirationTime.Year, cmBoxEntry.ExpirationTime.Month, cmBoxEntry.ExpirationTime.Day, cmBoxEntry.ExpirationTime.Hours, cmBoxEntry.ExpirationTime.Minutes, cmBoxEntry.ExpirationTime.Seconds);
            return date.ToString("yyyy-MM-dd");
        }

        private static string GetUsagePeriod(uint productCode)
        {
            CodeMeter.Api cmApi = new CodeMeter.Api();
            string expirationDate = null;

            var ac = new CodeMeter.CmAccess();
            ac.Ctrl = CodeMeter.CmAccess.Option.UseLocalCmDesktopOnLocalComputerOnly | CodeMeter.CmAccess.Option.AccessBasedOnProductCode;
            ac.FirmCode = 102329;
            ac.ProductCode = productCode;

            var cmStick = cmApi.CmAccess(CodeMeter.CmAccessOption.None, ac);
            if (cmStick != null)
            {
                var cmEntryDataArray = cmApi.CmGetInfo(cmStick, CodeMeter.CmGetInfoOption.GetProductText) as CodeMeter.CmEntryData[];

                if (cmEntryDataArray != null && cmEntryDataArray.Length > 0)
                {
                    for(int i = 0; i < cmEntryDataArray.Length; i++)
                    {
                        // Each entry's Ctrl is masked to the global option bits and compared with
                        // UsagePeriodSet; the loop does not break, so when several entries match,
                        // the last one sets the result.
                        if (CodeMeter.CmConvert.ToGlobalEntryOption(cmEntryDataArray[i].Ctrl & CodeMeter.CmConvert.Cast(CodeMeter.GlobalEntryOption.All)) == CodeMeter.GlobalEntryOption.UsagePeriodSet)
                        {
                            var usagePeriod = new CodeMeter.CmUsagePeriod();
                            usagePeriod.ReadFrom(cmEntryDataArray[i]);
                            // A zero start time selects the day-count branch instead of a date.
                            if (Convert.ToInt32(usagePeriod.StartTime.SecondsSince01_01_2000) != 0) //If term start is set, the full expiration date should be retrieved
                            {
                                var dateExpiration = new DateTime(usagePeriod.StartTime.Year, usagePeriod.StartTime.Month, usagePeriod.StartTime.Day, usagePeriod.StartTime.Hours, usagePeriod.StartTime.Minutes, usagePeriod.StartTime.Seconds);
                                expirationDate = dateExpiration.ToString("yyyy-MM-dd");
                            }
                            else //if not only the amount of days is displayed
                            {
                                // Period is divided as seconds: 2592000 / 86400 gives "30", and
                                // integer division drops partial days, so 100000 gives "1".
                                expirationDate = ((Convert.ToUInt32(usagePeriod.Period) / 86400)).ToString();
                            }
                        }
                    }
                }
            }
            cmApi.CmRelease(cmStick);
            return expirationDate;
        }

        private static string GetMaintenancePeriod(CodeMeter.CmBoxEntry2 cmBoxEntry2)
        {
            string expirationDate = null;

            // A null box entry throws before any field is read.
            if (cmBoxEntry2 == null)
            {
                throw new ArgumentNullException("cmBoxEntry2");
            }

            DateTime startTime = new DateTime(cmBoxEntry2.MaintenancePeriodStart.Year, cmBoxEntry2.MaintenancePeriodStart.Month, cmBoxEntry2.MaintenancePeriodStart.Day, cmBoxEntry2.MaintenancePeriodStart.Hours, cmBoxEntry2.MaintenancePeriodStart.Minutes, cmBoxEntry2.MaintenancePeriodStart.Seconds);
            DateTime endTime = new DateTime(cmBoxEntry2.MaintenancePeriodEnd.Year, cmBoxEntry2.MaintenancePeriodEnd.Month, cmBoxEntry2.MaintenancePeriodEnd.Day, cmBoxEntry2.MaintenancePeriodEnd.Hours, cmBoxEntry2.MaintenancePeriodEnd.Minutes, cmBoxEntry2.MaintenancePeriodEnd.Seconds);
            
            // Only the end of the maintenance period is returned, formatted as yyyy-MM-dd.
            expirationDate = endTime.ToString("yyyy-MM-dd");
            
            return expirationDate;
        }
    }
}
