// Stand-in for the DirectShowLib package (DirectShow interop for .NET), which NuGet does not serve here.
// It holds only the members that Capture2's Form1 calls, as COM interop: the classes are created by
// CoCreateInstance (on Linux the ole32 stand-in in stubs/ole32 answers), and the interfaces' methods
// stand in the order of that stand-in's vtables. The Guids are DirectShow's documented values.
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DirectShowLib
{
    [ComImport, Guid("e436ebb3-524f-11ce-9f53-0020af0ba770")]
    public class FilterGraph
    {
    }

    [ComImport, Guid("BF87B6E1-8C27-11d0-B3F0-00AA003761C5")]
    public class CaptureGraphBuilder2
    {
    }

    [ComImport, Guid("62BE5D10-60EB-11d0-BD3B-00A0C911CE86")]
    public class CreateDevEnum
    {
    }

    [ComImport, Guid("56a86895-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IBaseFilter
    {
    }

    [ComImport, Guid("56a868a9-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IGraphBuilder
    {
        [PreserveSig]
        int AddFilter([In] IBaseFilter pFilter, [In, MarshalAs(UnmanagedType.LPWStr)] string pName);
    }

    [ComImport, Guid("93E5A4E0-2D50-11d2-ABFA-00A0C9C6E38D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICaptureGraphBuilder2
    {
        [PreserveSig]
        int SetFiltergraph([In] IGraphBuilder pfg);

        [PreserveSig]
        int RenderStream([In, MarshalAs(UnmanagedType.LPStruct)] Guid PinCategory, [In, MarshalAs(UnmanagedType.LPStruct)] Guid MediaType,
            [In, MarshalAs(UnmanagedType.IUnknown)] object pSource, [In] IBaseFilter pfCompressor, [In] IBaseFilter pfRenderer);
    }

    [ComImport, Guid("56a868b1-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaControl
    {
        [PreserveSig]
        int Run();

        [PreserveSig]
        int StopWhenReady();
    }

    [ComImport, Guid("56a868b4-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVideoWindow
    {
        [PreserveSig]
        int put_WindowStyle([In] WindowStyle WindowStyle);

        [PreserveSig]
        int put_Visible([In] OABool Visible);

        [PreserveSig]
        int put_Owner([In] IntPtr Owner);

        [PreserveSig]
        int NotifyOwnerMessage([In] IntPtr hwnd, [In] int uMsg, [In] IntPtr wParam, [In] IntPtr lParam);

        [PreserveSig]
        int SetWindowPosition([In] int Left, [In] int Top, [In] int Width, [In] int Height);
    }

    [ComImport, Guid("56a868c0-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaEventEx
    {
        [PreserveSig]
        int GetEvent(out EventCode lEventCode, out IntPtr lParam1, out IntPtr lParam2, [In] int msTimeout);

        [PreserveSig]
        int FreeEventParams([In] EventCode lEvCode, [In] IntPtr lParam1, [In] IntPtr lParam2);

        [PreserveSig]
        int SetNotifyWindow([In] IntPtr hwnd, [In] int lMsg, [In] IntPtr lInstanceData);
    }

    [ComImport, Guid("29840822-5B84-11D0-BD3B-00A0C911CE86"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICreateDevEnum
    {
        [PreserveSig]
        int CreateClassEnumerator([In, MarshalAs(UnmanagedType.LPStruct)] Guid pType, out IEnumMoniker ppEnumMoniker, [In] CDef dwFlags);
    }

    /// <summary>Keeps the graph while it is shown to graph tools; Dispose lets it go.</summary>
    public class DsROTEntry : IDisposable
    {
        private IGraphBuilder graph;

        /// <summary>
        /// The real DsROTEntry registers the graph in the running object table here so graph tools
        /// can attach to it; this stub only keeps the reference and registers nothing.
        /// </summary>
        public DsROTEntry(IGraphBuilder graph)
        {
            this.graph = graph;
        }

        /// <summary>
        /// The real Dispose revokes that table entry, while this one only drops the stored
        /// reference.
        /// </summary>
        public void Dispose()
        {
            graph = null;
        }
    }

    public static class PinCategory
    {
        public static readonly Guid Preview = new Guid("fb6c4282-0353-11d1-905f-0000c0cc16ba");
    }

    public static class MediaType
    {
        public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00AA00389B71");
    }

    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");
    }

    [Flags]
    public enum CDef
    {
        None = 0,
    }

    [Flags]
    public enum WindowStyle
    {
        ClipChildren = 0x02000000,
        Child = 0x40000000,
    }

    public enum OABool
    {
        False = 0,
        True = -1,
    }

    public enum EventCode
    {
    }
}
