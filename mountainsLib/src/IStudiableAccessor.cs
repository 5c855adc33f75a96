/*
 * Declares two IUnknown-based COM interfaces with the same five members in the same order. They
 * differ only in the integer width of the studiable value passed through AttachStudiable,
 * GetStudiable and DetachStudiable: 32 bits in IStudiableAccessor32 and 64 bits in
 * IStudiableAccessor64. Because they derive only from IUnknown and have no DispIds, calls go by
 * vtable slot alone, so member order must match the native interface.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mountainsLib
{
    [Guid("10F48991-18B5-4A32-BE46-D699CFEC7AD7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType(TypeLibTypeFlags.FOleAutomation), ComImport()]
    public interface IStudiableAccessor32
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void DeleteStudiable();
        /// <summary>
        /// The value is passed as a plain integer rather than a marshalled interface, so the
        /// interop layer does no reference counting on it. The bOwn flag travels alongside it as a
        /// separate argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void AttachStudiable([In()] int __MIDL__IStudiableAccessor320000, [In()] bool bOwn);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetStudiable(out int ppStudiable);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void DetachStudiable(out int ppStudiable);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetOwnStudiable([In()] bool bOwn);
    }

    [Guid("4474165F-2A73-4B1E-955E-12CBE4B520F2"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeLibType(TypeLibTypeFlags.FOleAutomation), ComImport()]
    public interface IStudiableAccessor64
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void DeleteStudiable();
        /// <summary>
        /// Same member as the 32-bit AttachStudiable, but with an Int64, so a 64-bit value is
        /// carried whole instead of being narrowed to 32 bits.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void AttachStudiable([In()] Int64 __MIDL__IStudiableAccessor640000, [In()] bool bOwn);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetStudiable(out Int64 ppStudiable);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void DetachStudiable(out Int64 ppStudiable);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetOwnStudiable([In()] bool bOwn);
    }
}
