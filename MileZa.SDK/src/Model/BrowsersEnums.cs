namespace MileZa.Models
{
    /// <summary>
    /// Represents the flags that Internet Explorer uses when calling the Navigate2 method to open new tabs / windows.
    /// </summary>
    public enum BrowserNavConstants
    {
        /// <summary>
        /// Each value is a single bit, so flags can be combined with bitwise OR. For example,
        /// navOpenInNewTab | navNoHistory gives 0x800 | 0x2 = 0x802.
        /// </summary>
        navOpenInNewWindow = 0x1,
        navNoHistory = 0x2,
        navNoReadFromCache = 0x4,
        navNoWriteToCache = 0x8,
        navAllowAutosearch = 0x10,
        navBrowserBar = 0x20,
        navHyperlink = 0x40,
        navEnforceRestricted = 0x80,
        navNewWindowsManaged = 0x0100,
        navUntrustedForDownload = 0x0200,
        navTrustedForActiveX = 0x0400,
        navOpenInNewTab = 0x0800,
        navOpenInBackgroundTab = 0x1000,
        navKeepWordWheelText = 0x2000
    }

    /// <summary>
    /// The supported browsers.
    /// </summary>
    public enum AllowedBrowsers
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no browser.
        /// </summary>
        GoogleChrome = 1,
        MozillaFirefox = 2,
        Opera = 3,
        InternetExplorer = 4,
        MicrosoftEdge = 5
    }

    /// <summary>
    /// The tonality of a notification.
    /// </summary>
    public enum NotificationsType
    {
        Info,
        Warning,
        Error
    }
}
