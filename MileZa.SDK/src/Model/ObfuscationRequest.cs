namespace MileZa.SDK.Model
{
    /// <summary>
    /// A browser whose fingerprint is to be masked, with the ID of the program's extension in it
    /// (empty for browsers masked without one).
    /// </summary>
    public class ObfuscationRequest
    {
        public Browsers Browser { get; set; }
        public string ExtensionID { get; set; }
    }

    /// <summary>
    /// The browsers an ObfuscationRequest names. Chrome and GoogleChrome are the same browser.
    /// </summary>
    public enum Browsers
    {
        InternetExplorer,
        MicrosoftEdge,
        GoogleChrome,
        Chrome,
        Firefox,
        Opera
    }

    /// <summary>
    /// The kinds of stored browser data that can be cleared. The first eight are the names used
    /// for Internet Explorer and Edge, the rest those used for Chrome, Firefox and Opera; Cookies
    /// is shared.
    /// </summary>
    public enum BrowserAttribute
    {
        Cache,
        HistoryDownloads,
        HistorySearchTerms,
        HistoryUrls,
        Cookies,
        Passwords,
        SavedFormEntries,
        SavedSiteSettings,
        SavedFormInformation,
        SavedPasswords,
        CachedImages,
        DownloadHistory,
        BrowserHistorys,
        SearchHistory,
        SaveCachedFiles
    }
}
