// Stand-in for FontAwesome.WPF (the Font Awesome icon set for WPF), which can't be had here:
// the icon names the program uses.
namespace FontAwesome.WPF
{
    public enum FontAwesomeIcon
    {
        None,
        InternetExplorer,
        Chrome,
        Opera,
        EdgeBrowser,
        Firefox
    }
}
