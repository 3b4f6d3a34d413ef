// Stand-in for the CodeMeter API, the dongle and licence server that the product is protected by.
// No package serves it and it is not rebuilt here: this is a licence server that always refuses.
// Every access returns null (no handle) and CmGetLastErrorText tells why; no key, setting or call
// makes it grant a licence. It holds only the types and members that UserMessage.Utils calls.
using System;

namespace CodeMeter
{
    /// <summary>
    /// A handle to an access granted by the licence server; this stand-in never hands one out.
    /// </summary>
    public sealed class CmHandle
    {
        private CmHandle()
        {
        }
    }

    public enum CmAccessOption
    {
        None = 0
    }

    public enum CmGetBoxesOption
    {
        AllPorts = 0
    }

    public enum CmGetInfoOption
    {
        GetProductText = 1,
        GetBoxInfoCmBox2 = 2
    }

    [Flags]
    public enum GlobalEntryOption : uint
    {
        TimeLimitSet = 0x1,
        UsagePeriodSet = 0x2,
        All = 0xFF
    }

    [Flags]
    public enum GlobalEntryOption2 : uint
    {
        MaintenancePeriodSet = 0x100
    }

    public static class CmConvert
    {
        public static uint Cast(GlobalEntryOption option)
        {
            return (uint)option;
        }

        public static uint Cast(GlobalEntryOption2 option)
        {
            return (uint)option;
        }

        public static GlobalEntryOption ToGlobalEntryOption(uint value)
        {
            return (GlobalEntryOption)value;
        }
    }

    /// <summary>
    /// What is asked for: the firm and product code, and how the licence is looked for.
    /// </summary>
    public class CmAccess
    {
        [Flags]
        public enum Option : uint
        {
            OneBoxContainingFirmCode = 0x1,
            UseLocalCmDesktopOnLocalComputerOnly = 0x2,
            AccessBasedOnProductCode = 0x4
        }

        public uint FirmCode;
        public uint ProductCode;
        public Option Ctrl;
    }

    public class CmAccess2 : CmAccess
    {
    }

    /// <summary>
    /// A point in time, counted in seconds since 2000-01-01 00:00:00.
    /// </summary>
    public class CmTime
    {
        private static readonly DateTime Epoch = new DateTime(2000, 1, 1);

        public uint SecondsSince01_01_2000;

        private DateTime Value
        {
            get { return Epoch.AddSeconds(SecondsSince01_01_2000); }
        }

        public int Year { get { return Value.Year; } }
        public int Month { get { return Value.Month; } }
        public int Day { get { return Value.Day; } }
        public int Hours { get { return Value.Hour; } }
        public int Minutes { get { return Value.Minute; } }
        public int Seconds { get { return Value.Second; } }
    }

    public class CmEntryData
    {
        public uint Ctrl;
        public uint DataLen;
        public byte[] Data;
    }

    public class CmBoxEntry2
    {
        public uint ProductCode;
        public uint SetPios;
        public CmTime ExpirationTime = new CmTime();
        public CmTime MaintenancePeriodStart = new CmTime();
        public CmTime MaintenancePeriodEnd = new CmTime();
    }

    /// <summary>
    /// A usage period: its length in seconds and its start, read from an entry's data as two
    /// little-endian 32-bit numbers.
    /// </summary>
    public class CmUsagePeriod
    {
        public uint Period;
        public CmTime StartTime = new CmTime();

        public void ReadFrom(CmEntryData entryData)
        {
            Period = BitConverter.ToUInt32(entryData.Data, 0);
            StartTime.SecondsSince01_01_2000 = BitConverter.ToUInt32(entryData.Data, 4);
        }
    }

    /// <summary>
    /// The licence server's calls. It holds no licence and no dongle is ever found, so every
    /// access is refused.
    /// </summary>
    public class Api
    {
        private string _lastErrorText = "";

        public CmHandle CmAccess(CmAccessOption option, CmAccess access)
        {
            return Refuse(access);
        }

        public CmHandle CmAccess2(CmAccessOption option, CmAccess2 access)
        {
            return Refuse(access);
        }

        private CmHandle Refuse(CmAccess access)
        {
            _lastErrorText = string.Format(
                "No licence for firm code {0}, product code {1}: this licence server stand-in grants none.",
                access.FirmCode, access.ProductCode);
            return null;
        }

        public CmBoxInfo[] CmGetBoxes(CmHandle handle, CmGetBoxesOption option)
        {
            return new CmBoxInfo[0];
        }

        public object CmGetInfo(CmHandle handle, CmGetInfoOption option)
        {
            return null;
        }

        public void CmRelease(CmHandle handle)
        {
        }

        public string CmGetLastErrorText()
        {
            return _lastErrorText;
        }
    }

    /// <summary>
    /// A dongle found on a port; CmGetBoxes finds none.
    /// </summary>
    public class CmBoxInfo
    {
    }
}
