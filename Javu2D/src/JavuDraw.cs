/*
 * Draws into a frame buffer with OpenCL kernels from Javu2D.cl. Init builds the program and
 * kernels and creates the colour buffers, and SetCol and SetClsColor write RGBA floats to the
 * device. Rect and Cls bind the frame buffer, its size and a colour buffer as kernel arguments
 * before running. Each draw waits for the queue to finish and flags the frame buffer as changed,
 * ready for JavuFrameBuffer.Blit to read it back.
 */
using System;
using OpenTK;
using Cloo;
using System.IO;
namespace Javu2D {
  public static class JavuDraw {
    public static JavuFrameBuffer FB;
    public static ComputeKernel kBlitRect;
    public static ComputeKernel kBlitImage;
    public static ComputeKernel kCls;
    public static ComputeProgram kDrawProg;
    public static Vector4 col;
    public static JavuGpuBuffer<float> ClsCol;
    public static JavuGpuBuffer<float> Col;
    /// <summary>
    /// Fills the part of the rectangle that lies inside the frame buffer with the colour set by
    /// SetCol, in Cls's way.
    /// </summary>
    public static void Rect ( float x, float y, float w, float h ) {
      kBlitRect.SetMemoryArgument ( 0, FB.Buffer );
      kBlitRect.SetValueArgument ( 1, ( int ) FB.W );
      kBlitRect.SetValueArgument ( 2, ( int ) FB.H );
      // Position and size are truncated toward zero, so 2.9 becomes 2.
      kBlitRect.SetValueArgument ( 3, ( int ) x );
      kBlitRect.SetValueArgument ( 4, ( int ) y );
      kBlitRect.SetValueArgument ( 5, ( int ) w );
      kBlitRect.SetValueArgument ( 6, ( int ) h );
      kBlitRect.SetMemoryArgument ( 7, Col.Buffer );
      // A global size of one launches a single work item. Finish then blocks until the kernel is
      // done, so FB can be read right after.
      Compute.Queue.Execute ( kBlitRect, null, new long[] { 1 }, null, new ComputeEventList () );
      FB.NeedsUpload = true;
      Compute.Queue.Finish();
    }
    public static void Init () {
      FB = new JavuFrameBuffer ( ( int ) JavuGame.W, ( int ) JavuGame.H );
      // Reads the kernel source from Javu2D.cl relative to the working directory; Compute.Init
      // must already have created Context.
      kDrawProg = new ComputeProgram ( Compute.Context, File.ReadAllText ( "Javu2D.cl" ) );
      Cloo.Bindings.ComputeProgramBuildNotifier n = new Cloo.Bindings.ComputeProgramBuildNotifier(CL_BuildErr);
      try {
        kDrawProg.Build ( Compute.Context.Devices, "", null, System.IntPtr.Zero );
      } catch {
        Console.WriteLine ( "Error building Javu2D module.\nErr:" + kDrawProg.GetBuildLog ( Compute.Context.Devices [0] ) );
      }
      kBlitRect = kDrawProg.CreateKernel ( "JavuBlitRect" );
      kBlitImage = kDrawProg.CreateKernel ( "JavuBlitImage" );
      kCls = kDrawProg.CreateKernel ( "JavuCls" );
      // The default clear colour is {1,0,0,1} and the default draw colour is {1,1,1,1}, stored in
      // X, Y, Z, W order.
      float[] d = new float[4];
      d [0] = 1;
      d [3] = 1;
      ClsCol = new JavuGpuBuffer<float> ( d );
      Col = new JavuGpuBuffer<float> ( new float[] { 1, 1, 1, 1 } );
    }
    public static void CL_BuildErr ( Cloo.Bindings.CLProgramHandle ph, IntPtr err )
    {
      Console.WriteLine ( "Buili Notify:" );
    }
    public static void SetClsColor ( Vector4 cls ) {
      // A non-blocking write on the in-order queue, so it lands before any kernel queued after it.
      ClsCol.UpdateBuffer ( new float[] { cls.X, cls.Y, cls.Z, cls.W } );
    }
    public static void SetCol ( Vector4 col ) {
      Col.UpdateBuffer ( new float[] { col.X, col.Y, col.Z, col.W } );
    }
    public static void Cls () {
      kCls.SetMemoryArgument ( 0, FB.Buffer );
      kCls.SetValueArgument ( 1, ( int ) FB.W );
      kCls.SetValueArgument ( 2, ( int ) FB.H );
      kCls.SetMemoryArgument ( 3, ClsCol.Buffer );
      Compute.Queue.Execute ( kCls, null, new long[] { 1 }, null, new ComputeEventList () );
      FB.NeedsUpload = true;
      Compute.Queue.Finish();
    }
  }
}
