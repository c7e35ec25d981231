using System;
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
    public override void RenderState () { Render ( ++Renders ); }
  }
  public class GameTests {
    /// <summary>
    /// Runs game with probe as its BeginState until the window closes.
    /// </summary>
    static void Run ( Action start, Probe probe ) {
      JavuGame.BeginState = probe;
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
        probe.Render = frame => { if ( pixel == null ) pixel = WindowPixel ( 400, 300 ); if ( frame == 3 ) game.Exit (); };
        Run ( game.StartGame, probe );
        Assert.Equal ( new byte[] { 255, 0, 0, 255 }, pixel );
        Assert.Equal ( 3, probe.Renders );
      }
    }
  }
}
