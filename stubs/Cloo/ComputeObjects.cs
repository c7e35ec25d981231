// Stand-in for the Cloo OpenCL binding, which NuGet does not serve: only the members that Javu2D
// calls, handing the real work on to the machine's OpenCL through Silk.NET.OpenCL.
using System;
using System.Runtime.InteropServices;
using Silk.NET.OpenCL;

namespace Cloo {
  public delegate void ComputeContextNotifier ( string errorInfo, IntPtr privateInfo, IntPtr privateInfoSize, IntPtr userData );
  [Flags]
  public enum ComputeMemoryFlags : ulong { ReadWrite = 1, AllocateHostPointer = 16, CopyHostPointer = 32 }
  unsafe static class Native {
    public static readonly CL Api = CL.GetApi ();
    /// <summary>
    /// Any nonzero status throws InvalidOperationException carrying the number in this stub, unlike
    /// Cloo, which throws a ComputeException subclass picked by the error code.
    /// </summary>
    public static void Check ( int err ) {
      if ( err != 0 ) throw new InvalidOperationException ( "OpenCL error " + err );
    }
  }
  public unsafe class ComputePlatform {
    public static readonly ComputePlatform[] Platforms = GetPlatforms ();
    public readonly IntPtr Handle;
    public readonly ComputeDevice[] Devices;
    ComputePlatform ( IntPtr handle ) {
      Handle = handle;
      uint n;
      Native.Check ( Native.Api.GetDeviceIDs ( handle, DeviceType.All, 0, null, &n ) );
      IntPtr[] ids = new IntPtr[n];
      fixed ( IntPtr* p = ids ) Native.Check ( Native.Api.GetDeviceIDs ( handle, DeviceType.All, n, p, null ) );
      Devices = Array.ConvertAll ( ids, id => new ComputeDevice ( id ) );
    }
    static ComputePlatform[] GetPlatforms () {
      uint n;
      Native.Check ( Native.Api.GetPlatformIDs ( 0, null, &n ) );
      IntPtr[] ids = new IntPtr[n];
      fixed ( IntPtr* p = ids ) Native.Check ( Native.Api.GetPlatformIDs ( n, p, null ) );
      return Array.ConvertAll ( ids, id => new ComputePlatform ( id ) );
    }
  }
  public unsafe class ComputeDevice {
    public readonly IntPtr Handle;
    public readonly DeviceType Type;
    internal ComputeDevice ( IntPtr handle ) {
      Handle = handle;
      DeviceType type;
      Native.Check ( Native.Api.GetDeviceInfo ( handle, DeviceInfo.Type, ( UIntPtr ) sizeof ( DeviceType ), &type, null ) );
      Type = type;
    }
  }
  public class ComputeContextPropertyList {
    internal readonly IntPtr[] Properties;
    public ComputeContextPropertyList ( ComputePlatform platform ) {
      Properties = new IntPtr[] { ( IntPtr ) ContextProperties.Platform, platform.Handle, IntPtr.Zero };
    }
  }
  public unsafe class ComputeContext {
    public readonly IntPtr Handle;
    public readonly ComputeDevice[] Devices;
    // Kept here so that it lives as long as the driver may call it.
    readonly NotifyCallback callback;
    public ComputeContext ( DeviceType type, ComputeContextPropertyList properties, ComputeContextNotifier notify, IntPtr userData ) {
      if ( notify != null )
        callback = ( info, priv, size, data ) => notify ( Marshal.PtrToStringAnsi ( ( IntPtr ) info ), ( IntPtr ) priv, ( IntPtr ) ( long ) ( ulong ) size, ( IntPtr ) data );
      int err;
      fixed ( IntPtr* p = properties.Properties ) Handle = Native.Api.CreateContextFromType ( p, type, callback, ( void* ) userData, &err );
      Native.Check ( err );
      uint n;
      Native.Check ( Native.Api.GetContextInfo ( Handle, ContextInfo.NumDevices, ( UIntPtr ) sizeof ( uint ), &n, null ) );
      IntPtr[] ids = new IntPtr[n];
      fixed ( IntPtr* p = ids ) Native.Check ( Native.Api.GetContextInfo ( Handle, ContextInfo.Devices, ( UIntPtr ) ( n * IntPtr.Size ), p, null ) );
      Devices = Array.ConvertAll ( ids, id => new ComputeDevice ( id ) );
    }
  }
  public unsafe class ComputeBuffer<T> where T : struct {
    public readonly IntPtr Handle;
    public readonly long Count;
    public ComputeBuffer ( ComputeContext context, ComputeMemoryFlags flags, T[] data ) {
      Count = data.Length;
      GCHandle pin = GCHandle.Alloc ( data, GCHandleType.Pinned );
      int err;
      Handle = Native.Api.CreateBuffer ( context.Handle, ( MemFlags ) flags, ( UIntPtr ) ( ulong ) ( Count * Marshal.SizeOf ( typeof ( T ) ) ), ( void* ) pin.AddrOfPinnedObject (), &err );
      pin.Free ();
      Native.Check ( err );
    }
  }
  public unsafe class ComputeProgram {
    public readonly IntPtr Handle;
    // Kept here so that it lives as long as the driver may call it.
    ObjectNotifyCallback callback;
    public ComputeProgram ( ComputeContext context, string source ) {
      int err;
      Handle = Native.Api.CreateProgramWithSource ( context.Handle, 1, new[] { source }, null, &err );
      Native.Check ( err );
    }
    public void Build ( ComputeDevice[] devices, string options, Bindings.ComputeProgramBuildNotifier notify, IntPtr userData ) {
      IntPtr[] ids = Array.ConvertAll ( devices, d => d.Handle );
      if ( notify != null ) callback = ( program, data ) => notify ( new Bindings.CLProgramHandle ( program ), ( IntPtr ) data );
      fixed ( IntPtr* p = ids ) Native.Check ( Native.Api.BuildProgram ( Handle, ( uint ) ids.Length, p, options, callback, ( void* ) userData ) );
    }
    public string GetBuildLog ( ComputeDevice device ) {
      UIntPtr size;
      Native.Check ( Native.Api.GetProgramBuildInfo ( Handle, device.Handle, ProgramBuildInfo.BuildLog, UIntPtr.Zero, null, &size ) );
      byte[] log = new byte[( ulong ) size];
      fixed ( byte* p = log ) Native.Check ( Native.Api.GetProgramBuildInfo ( Handle, device.Handle, ProgramBuildInfo.BuildLog, size, p, null ) );
      return System.Text.Encoding.ASCII.GetString ( log ).TrimEnd ( '\0' );
    }
    public ComputeKernel CreateKernel ( string name ) {
      return new ComputeKernel ( this, name );
    }
  }
  public unsafe class ComputeKernel {
    public readonly IntPtr Handle;
    internal ComputeKernel ( ComputeProgram program, string name ) {
      int err;
      Handle = Native.Api.CreateKernel ( program.Handle, name, &err );
      Native.Check ( err );
    }
    public void SetMemoryArgument<T> ( int index, ComputeBuffer<T> memory ) where T : struct {
      IntPtr mem = memory.Handle;
      Native.Check ( Native.Api.SetKernelArg ( Handle, ( uint ) index, ( UIntPtr ) IntPtr.Size, &mem ) );
    }
    public void SetValueArgument<T> ( int index, T value ) where T : struct {
      int size = Marshal.SizeOf ( typeof ( T ) );
      byte* arg = stackalloc byte[size];
      Marshal.StructureToPtr ( value, ( IntPtr ) arg, false );
      Native.Check ( Native.Api.SetKernelArg ( Handle, ( uint ) index, ( UIntPtr ) size, arg ) );
    }
  }
}
namespace Cloo.Bindings {
  public struct CLProgramHandle {
    public readonly IntPtr Value;
    public CLProgramHandle ( IntPtr value ) { Value = value; }
  }
  public delegate void ComputeProgramBuildNotifier ( CLProgramHandle programHandle, IntPtr notifyDataPtr );
}
