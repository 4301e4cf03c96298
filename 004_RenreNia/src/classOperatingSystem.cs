using System;
using System.Globalization;

namespace RenreNia
{
    /// <summary>
    /// The operating system the guide runs on, as the codes FreeTouch uses (1 XP, 2 Vista,
    /// 3 Windows 7, 4 Windows 8, 0xFF any other), and whether the system locale is Chinese.
    /// </summary>
    public class classOperatingSystem
    {
        public const byte isWinXP = 1;
        public const byte isWinVista = 2;
        public const byte isWin7 = 3;
        public const byte isWin8 = 4;
        public const byte isOther = 0xFF;

        public byte CurrentOS
        {
            get { return GetOSCode(Environment.OSVersion); }
        }

        public string OSName
        {
            get { return GetOSName(CurrentOS); }
        }

        public bool SystemLocaleIsChinese
        {
            get { return CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "zh"; }
        }

        /// <summary>
        /// Windows versions 5.x give XP, 6.0 Vista, 6.1 Windows 7 and 6.2 Windows 8; any other
        /// version or system is other.
        /// </summary>
        internal static byte GetOSCode(OperatingSystem os)
        {
            if (os.Platform != PlatformID.Win32NT)
            {
                return isOther;
            }
            if (os.Version.Major == 5)
            {
                return isWinXP;
            }
            if (os.Version.Major == 6 && os.Version.Minor <= 2)
            {
                return (byte)(isWinVista + os.Version.Minor);
            }
            return isOther;
        }

        internal static string GetOSName(byte os)
        {
            switch (os)
            {
                case isWinXP: return Strings.WindowsXP;
                case isWinVista: return Strings.WindowsVista;
                case isWin7: return Strings.Windows7;
                case isWin8: return Strings.Windows8;
                default: return Strings.UnknownOS;
            }
        }
    }
}
