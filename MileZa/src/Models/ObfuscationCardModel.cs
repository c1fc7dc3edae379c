using FontAwesome.WPF;
using System.ComponentModel;

namespace MileZa.Models
{
    /// <summary>
    /// One browser card on the Browsers tab. IsProtected changes while the card is shown, so it
    /// notifies its binding.
    /// </summary>
    public class ObfuscationCardModel : INotifyPropertyChanged
    {
        private bool isProtected;

        public event PropertyChangedEventHandler PropertyChanged;

        public FontAwesomeIcon Icon { get; set; }

        public string Name { get; set; }

        public bool Installed { get; set; }

        public string Version { get; set; }

        public AllowedBrowsers Type { get; set; }

        public bool IsProtected
        {
            get { return isProtected; }
            set
            {
                isProtected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsProtected)));
            }
        }
    }
}
