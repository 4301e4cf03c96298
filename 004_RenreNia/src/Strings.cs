namespace RenreNia
{
    /// <summary>
    /// The guide's texts: its messages and the operating system names that classOperatingSystem
    /// gives.
    /// </summary>
    internal static class Strings
    {
        public const string FileDoesNotExist = "File does not exist in:";
        public const string ErrorInApplicationPath = "Error in application path";

        public const string WindowsXP = "Windows XP";
        public const string WindowsVista = "Windows Vista";
        public const string Windows7 = "Windows 7";
        public const string Windows8 = "Windows 8";
        public const string UnknownOS = "Unknown";
    }
}
