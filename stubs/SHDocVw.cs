// Stand-in for the SHDocVw interop assembly (Microsoft Internet Explorer's COM automation), which
// can't be had here. The browser itself is a host program and is not rebuilt: this only declares the
// InternetExplorer automation interface the program calls, dispatched by name through IDispatch.
using System.Runtime.InteropServices;

namespace SHDocVw
{
    [ComImport]
    [Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface InternetExplorer
    {
        [DispId(500)]
        void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers);

        [DispId(402)]
        bool Visible { get; set; }
    }
}
