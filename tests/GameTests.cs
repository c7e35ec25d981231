/*
 * Runs real game windows. Each test sets a Probe as JavuGame.BeginState, whose Render callback
 * runs once per frame to draw, read pixels back with GL.ReadPixels, push or pop states, and call
 * Exit. StartGame returns only after the window closes, so the asserts run on values captured
 * during the frames. Transient states are checked from the test thread with SpinWait timeouts.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using Javu2D;
using Javu2DExamples;
using Xunit;

namespace Javu2D.Tests {
  /// <summary>
  /// Counts its calls; as a BeginState it runs each frame after the game's own render.
  /// </summary>
  public class Probe : JavuState {
    public int Loads, Unloads, Updates, Renders;
    public Action<int> Render = frame => { };
    public override void LoadState () { Loads++; }
    public override void UnloadState () { Unloads++; }
    public override void UpdateState () { Updates++; }
    /// <summary>
    /// Renders is raised before the call, so the callback sees 1 on the first frame.
    /// </summary>
    public override void RenderState () { Render ( ++Renders ); }
  }
  public class GameTests {
    /// <summary>
    /// Runs game with probe as its BeginState until the window closes.
    /// </summary>
    static void Run ( Action start, Probe probe ) {
      JavuGame.BeginState = probe;
      // BeginState is static; resetting it in finally keeps a failed test's probe out of the next
      // game.
      try { start (); } finally { JavuGame.BeginState = null; }
    }
    static byte[] WindowPixel ( int x, int y ) {
      byte[] rgba = new byte[4];
      GL.ReadPixels ( x, y, 1, 1, PixelFormat.Rgba, PixelType.UnsignedByte, rgba );
      return rgba;
    }
    [Fact]
    public void SimpleBlittingShowsItsClearColourFromTheFirstFrame () {
      using ( JavuSimpleBlitting game = new JavuSimpleBlitting () ) {
        byte[] pixel = null;
        Probe probe = new Probe ();
        // Only the first frame's pixel is kept; three renders show no frame runs after Exit.
        probe.Render = frame => { if ( pixel == null ) pixel = WindowPixel ( 400, 300 ); if ( frame == 3 ) game.Exit (); };
        Run ( game.StartGame, probe );
        Assert.Equal ( new byte[] { 255, 0, 0, 255 }, pixel );
        Assert.Equal ( 3, probe.Renders );
      }
    }
    [Fact]
    public void RectFillsOnlyItsClippedAreaOverTheClearColour () {
      Vector4 clear = new Vector4 ( 0, 0, 1, 1 ), col = new Vector4 ( 0, 1, 0, 1 );
      Vector4[] pixels = null;
      byte[] shown = null;
      using ( JavuGame game = new JavuGame () ) {
        Probe probe = new Probe ();
        probe.Render = frame => {
          JavuDraw.SetClsColor ( clear );
          JavuDraw.Cls ();
          JavuDraw.SetCol ( col );
          JavuDraw.Rect ( 10, 20, 30, 40 );
          // Past the right and the left edge: clipped, not wrapped onto the next or last row.
          JavuDraw.Rect ( JavuGame.W - 5, 100, 20, 1 );
          JavuDraw.Rect ( -5, 200, 10, 1 );
          JavuFrameBuffer fb = JavuDraw.FB;
          // The 30 by 40 rect covers x 10 to 39 and y 20 to 59, so the next three points lie just
          // outside it. The right-edge rect covers x 795 to 799 on row 100 only, leaving (0,101)
          // clear. The left-edge rect covers x 0 to 4, leaving (5,200) and (799,199) clear.
          pixels = new[] { fb.GetPixel ( 10, 20, true ), fb.GetPixel ( 39, 59, true ), fb.GetPixel ( 9, 20, true ), fb.GetPixel ( 40, 59, true ), fb.GetPixel ( 39, 60, true ),
            fb.GetPixel ( 799, 100, true ), fb.GetPixel ( 0, 101, true ), fb.GetPixel ( 4, 200, true ), fb.GetPixel ( 799, 199, true ), fb.GetPixel ( 5, 200, true ) };
          fb.Blit ();
          // GL reads rows from the bottom, so frame-buffer row 30 is window row 600-1-30 in a
          // 600-row window.
          shown = WindowPixel ( 20, 600 - 1 - 30 );
          game.Exit ();
        };
        Run ( game.StartGame, probe );
      }
      Assert.Equal ( new[] { col, col, clear, clear, clear, col, clear, col, clear, clear }, pixels );
      Assert.Equal ( new byte[] { 0, 255, 0, 255 }, shown );
    }
    [Fact]
    public void OnlyTheTopStateRunsAndClosingUnloadsEveryState () {
      Probe a = new Probe (), b = new Probe (), c = new Probe (), t = new Probe ();
      int aUpdatesUnderB = -1;
      // Started before the game, this transient must be unloaded once when the game closes
      // (checked below).
      JavuGame.StartTransient ( "closing", t, 1 );
      using ( JavuGame game = new JavuGame () ) {
        // a pushes b on its first render and c on its second, so a renders again only after b is
        // popped.
        a.Render = frame => JavuGame.PushState ( frame == 1 ? b : c );
        b.Render = frame => {
          if ( frame == 1 ) aUpdatesUnderB = a.Updates;
          // b pops itself on its third frame only if a gained no updates while under it.
          if ( frame == 3 && a.Updates == aUpdatesUnderB ) JavuGame.PopState ();
        };
        c.Render = frame => { if ( frame == 2 ) game.Exit (); };
        Run ( game.StartGame, a );
      }
      Assert.Equal ( new[] { 1, 1, 2, 1 }, new[] { a.Loads, a.Unloads, a.Renders, b.Unloads } );
      Assert.Equal ( new[] { 3, 1, 2, 1 }, new[] { b.Renders, c.Loads, c.Renders, c.Unloads } );
      Assert.True ( b.Updates > 0 && c.Updates > 0 );
      Assert.True ( SpinWait.SpinUntil ( () => t.Unloads == 1, 5000 ) );
      // After closing, the state stack is empty, so popping throws.
      Assert.ThrowsAny<System.ArgumentOutOfRangeException> ( () => JavuGame.PopState () );
    }
    [Fact]
    public void TheDemoListRunsTheChosenDemoInItsOwnWindow () {
      JavuExamples list = JavuExamples.List;
      // The list holds exactly the two demos, in order, as the same instances as its map entries.
      Assert.Equal ( new JavuGame[] { list.ItemMap ["Simple Blitting"], list.ItemMap ["Simple Lighting"] }, list.Item );
      Assert.IsType<JavuSimpleBlitting> ( list.Item [0] );
      Assert.IsType<JavuSimpleLighting> ( list.Item [1] );
      bool own = false;
      byte[] pixel = null;
      Probe probe = new Probe ();
      probe.Render = frame => {
        // Checks that the chosen demo's GL context is current while it renders.
        own = list.Item [0].Context.IsCurrent;
        pixel = WindowPixel ( 400, 300 );
        if ( frame == 2 ) list.Item [0].Exit ();
      };
      Run ( () => list.RunExample ( "Simple Blitting" ), probe );
      Assert.True ( own );
      Assert.Equal ( new byte[] { 255, 0, 0, 255 }, pixel );
    }
    [Fact]
    public void TransientStateUpdatesOnItsOwnThreadUntilStopped () {
      Probe probe = new Probe ();
      JavuGame.StartTransient ( "t", probe, 1 );
      // Updates arrive while the test thread only waits, so they come from another thread.
      Assert.True ( SpinWait.SpinUntil ( () => probe.Updates >= 3, 5000 ) );
      Assert.Equal ( 1, probe.Loads );
      JavuGame.StopTransient ( "t" );
      Assert.True ( SpinWait.SpinUntil ( () => probe.Unloads == 1, 5000 ) );
      int updates = probe.Updates;
      // No updates after 50 ms show the thread has stopped.
      Thread.Sleep ( 50 );
      Assert.Equal ( updates, probe.Updates );
      // The id is gone after stopping, so stopping it again throws.
      Assert.Throws<KeyNotFoundException> ( () => JavuGame.StopTransient ( "t" ) );
    }
  }
}
