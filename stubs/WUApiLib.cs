// Windows Update Agent (WUA) COM types, declared by hand.
// Stand-in for the interop assembly that a COM reference to the wuapi.dll type library would
// generate (a Windows-only build step). Only the types and members the program calls are
// declared. GUIDs are the documented IIDs/CLSID of the Windows SDK (wuapi.h). The interfaces are
// used through IDispatch, so each member is bound by its name (GetIDsOfNames) and the other
// members of the real interfaces need not be listed.
using System.Runtime.InteropServices;

namespace WUApiLib
{
    // IUpdateSession; "new UpdateSession()" creates the UpdateSession coclass
    [ComImport]
    [Guid("816858A4-260D-4260-933A-2585F1ABC76B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [CoClass(typeof(UpdateSessionClass))]
    public interface UpdateSession
    {
        IUpdateSearcher CreateUpdateSearcher();
    }

    // CLSID_UpdateSession (ProgID Microsoft.Update.Session)
    [ComImport]
    [Guid("4CB43D7F-7EEE-4906-8698-60DA1C38F2FE")]
    [ClassInterface(ClassInterfaceType.None)]
    public class UpdateSessionClass
    {
    }

    [ComImport]
    [Guid("8F45ABF1-F9AE-4B95-A933-F0F66E5056EA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUpdateSearcher
    {
        ISearchResult Search([MarshalAs(UnmanagedType.BStr)] string criteria);
    }

    [ComImport]
    [Guid("D40CFF62-E08C-4498-941A-01E25F0FD33C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISearchResult
    {
        IUpdateCollection Updates { get; }
    }

    [ComImport]
    [Guid("07F7438C-7709-4CA5-B518-91279288134E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUpdateCollection
    {
        // Item is the default member (DISPID_VALUE)
        IUpdate this[int index] { get; }

        int Count { get; }
    }

    [ComImport]
    [Guid("6A92B07A-D821-4682-B423-5C805022CC4D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUpdate
    {
        string Title { get; }
    }
}
