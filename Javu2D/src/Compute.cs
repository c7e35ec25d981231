/*
 * Holds the single OpenCL context and command queue that the draw and buffer code share. They are
 * built on the first platform and the type of its first device, so Init must run before any kernel
 * or buffer is made.
 */
using System;
using Cloo;
using Cloo.Bindings;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Platform;
using OpenTK.Input;

namespace Javu2D {
  public static class Compute {
    public static ComputeContext Context;
    public static ComputeCommandQueue Queue;
    public static void Init () {
      ComputeContextPropertyList cpl = new ComputeContextPropertyList ( ComputePlatform.Platforms [0] );
      ComputeContextNotifier cn = new ComputeContextNotifier(CL_Err);
      Context = new ComputeContext ( ComputePlatform.Platforms [0].Devices [0].Type, cpl, cn, System.IntPtr.Zero );
      Queue = new ComputeCommandQueue ( Context, Context.Devices [0], ComputeCommandQueueFlags.None );
    }
    /// <summary>
    /// Cloo calls this as the context's error notifier; the reported message is raised as a
    /// JavuException.
    /// </summary>
    public static void CL_Err ( string err, System.IntPtr p1, System.IntPtr p2, System.IntPtr p3 ) {
      throw new JavuException ( err );
    }
  }
}
