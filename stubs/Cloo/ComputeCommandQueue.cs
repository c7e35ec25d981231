// Stand-in for the Cloo OpenCL binding, which NuGet does not serve: the command queue, handing
// each command on to the machine's OpenCL through Silk.NET.OpenCL.
using System;
using System.Runtime.InteropServices;
using Silk.NET.OpenCL;

namespace Cloo {
  public enum ComputeCommandQueueFlags : ulong { None = 0 }
  /// <summary>
  /// The callers pass no events to wait for, so commands are queued without a wait list.
  /// </summary>
  public class ComputeEventList { }
  public unsafe class ComputeCommandQueue {
    public readonly IntPtr Handle;
    delegate int Command ( void* host, IntPtr* done );
    // Frees the pin of a non-blocking command's array once the command has run.
    static readonly EventNotifyCallback Unpin = ( done, status, pin ) => {
      GCHandle.FromIntPtr ( ( IntPtr ) pin ).Free ();
      Native.Api.ReleaseEvent ( done );
    };
    public ComputeCommandQueue ( ComputeContext context, ComputeDevice device, ComputeCommandQueueFlags flags ) {
      int err;
      Handle = Native.Api.CreateCommandQueue ( context.Handle, device.Handle, ( CommandQueueProperties ) flags, &err );
      Native.Check ( err );
    }
    public void Execute ( ComputeKernel kernel, long[] globalWorkOffset, long[] globalWorkSize, long[] localWorkSize, ComputeEventList events ) {
      UIntPtr[] offset = Sizes ( globalWorkOffset ), global = Sizes ( globalWorkSize ), local = Sizes ( localWorkSize );
      fixed ( UIntPtr* o = offset, g = global, l = local )
        Native.Check ( Native.Api.EnqueueNdrangeKernel ( Handle, kernel.Handle, ( uint ) global.Length, o, g, l, 0, null, null ) );
    }
    public void Finish () {
      Native.Check ( Native.Api.Finish ( Handle ) );
    }
    public void WriteToBuffer<T> ( T[] source, ComputeBuffer<T> destination, bool blocking, ComputeEventList events ) where T : struct {
      WriteToBuffer ( source, destination, blocking, 0, 0, source.Length, events );
    }
    public void WriteToBuffer<T> ( T[] source, ComputeBuffer<T> destination, bool blocking, long sourceOffset, long destinationOffset, long region, ComputeEventList events ) where T : struct {
      long size = Marshal.SizeOf ( typeof ( T ) );
      Enqueue ( source, sourceOffset * size, blocking, ( host, done ) => Native.Api.EnqueueWriteBuffer ( Handle, destination.Handle, blocking, ( UIntPtr ) ( ulong ) ( destinationOffset * size ), ( UIntPtr ) ( ulong ) ( region * size ), host, 0, null, done ) );
    }
    public void ReadFromBuffer<T> ( ComputeBuffer<T> source, ref T[] destination, bool blocking, ComputeEventList events ) where T : struct {
      ReadFromBuffer ( source, ref destination, blocking, 0, 0, destination.Length, events );
    }
    public void ReadFromBuffer<T> ( ComputeBuffer<T> source, ref T[] destination, bool blocking, long sourceOffset, long destinationOffset, long region, ComputeEventList events ) where T : struct {
      long size = Marshal.SizeOf ( typeof ( T ) );
      Enqueue ( destination, destinationOffset * size, blocking, ( host, done ) => Native.Api.EnqueueReadBuffer ( Handle, source.Handle, blocking, ( UIntPtr ) ( ulong ) ( sourceOffset * size ), ( UIntPtr ) ( ulong ) ( region * size ), host, 0, null, done ) );
    }
    /// <summary>
    /// Pins the array for the command; a non-blocking command keeps it pinned until it has run.
    /// </summary>
    static void Enqueue ( Array array, long byteOffset, bool blocking, Command command ) {
      GCHandle pin = GCHandle.Alloc ( array, GCHandleType.Pinned );
      IntPtr done = IntPtr.Zero;
      int err = command ( ( byte* ) pin.AddrOfPinnedObject () + byteOffset, blocking ? null : &done );
      if ( blocking || err != 0 ) pin.Free ();
      else Native.Check ( Native.Api.SetEventCallback ( done, ( int ) CommandExecutionStatus.Complete, Unpin, ( void* ) GCHandle.ToIntPtr ( pin ) ) );
      Native.Check ( err );
    }
    static UIntPtr[] Sizes ( long[] values ) {
      return values == null ? null : Array.ConvertAll ( values, v => ( UIntPtr ) ( ulong ) v );
    }
  }
}
