/*
 * Declares COM interop views of three DirectShow interfaces so managed code can list a filter's
 * pins and ask each pin its direction and connection. A filter's EnumPins yields an enumerator
 * whose Next fills an array of pins, and each pin then answers QueryDirection and ConnectedTo.
 * PreserveSig makes every method return its HRESULT as an int instead of throwing.
 */
using System;
using System.Runtime.InteropServices;

namespace MITANIA.FrontEnd.ViewModel.CatenaLogic.Windows.Presentation.WebcamPlayer
{
    // The DirectShow COM interfaces CapHelper walks (Windows' quartz). Each declares the methods up to the
    // last one called, in their COM order; the ones not called take plain pointers.

    internal enum PinDirection
    {
        /// <summary>
        /// Input is 0 and Output is 1, matching the native values QueryDirection writes.
        /// </summary>
        Input,
        Output
    }

    [ComImport, Guid("56a86891-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IPin
    {
        [PreserveSig] int Connect(IntPtr receivePin, IntPtr mediaType);
        [PreserveSig] int ReceiveConnection(IntPtr connector, IntPtr mediaType);
        [PreserveSig] int Disconnect();
        /// <summary>
        /// By COM rules, the returned pointer carries a reference that the caller must release.
        /// </summary>
        [PreserveSig] int ConnectedTo(out IntPtr pin);
        [PreserveSig] int ConnectionMediaType(IntPtr mediaType);
        [PreserveSig] int QueryPinInfo(IntPtr pinInfo);
        [PreserveSig] int QueryDirection(out PinDirection direction);
    }

    [ComImport, Guid("56a86892-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IEnumPins
    {
        /// <summary>
        /// The array must hold at least count slots. fetched reports how many were filled, and a
        /// result of 1 means fewer than count remained.
        /// </summary>
        [PreserveSig] int Next(int count, [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IPin[] pins, out int fetched);
    }

    [ComImport, Guid("56a86895-0ad4-11ce-b03a-0020af0ba770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IBaseFilter
    {
        /// <summary>
        /// Every earlier slot must stay declared, so EnumPins lines up with its native vtable
        /// position.
        /// </summary>
        [PreserveSig] int GetClassID(out Guid classId);
        [PreserveSig] int Stop();
        [PreserveSig] int Pause();
        [PreserveSig] int Run(long start);
        [PreserveSig] int GetState(int milliSecsTimeout, out int state);
        [PreserveSig] int SetSyncSource(IntPtr clock);
        [PreserveSig] int GetSyncSource(out IntPtr clock);
        [PreserveSig] int EnumPins(out IEnumPins enumPins);
    }
}
