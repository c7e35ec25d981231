/*
 * Checks the two device-backed buffers. Image pixels load as RGBA floats in row-major order, and
 * host data and device memory change only through the explicit upload, download and range calls.
 * Range reads and writes on a generic buffer touch only the elements asked for.
 */
using System.Drawing;
using System.IO;
using OpenTK;
using Javu2D;
using Xunit;

namespace Javu2D.Tests {
  public class BufferTests {
    /// <summary>
    /// xUnit builds a new instance for each test, so the compute setup runs before every test.
    /// </summary>
    public BufferTests () {
      Compute.Init ();
    }
    static Vector4 OnDevice ( JavuImageBuffer img, int pos ) {
      float[] d = new float[4];
      img.UpdateDataRange ( ref d, pos, true );
      return new Vector4 ( d [0], d [1], d [2], d [3] );
    }
    [Fact]
    public void ImageBufferLoadsAFileAndSyncsItsPixelsWithTheDevice () {
      string path = Path.Combine ( Path.GetTempPath (), "javu2d-test.png" );
      using ( Bitmap bmp = new Bitmap ( 2, 2 ) ) {
        bmp.SetPixel ( 0, 0, Color.Red );
        bmp.SetPixel ( 1, 0, Color.Blue );
        bmp.SetPixel ( 0, 1, Color.Lime );
        bmp.SetPixel ( 1, 1, Color.White );
        bmp.Save ( path );
      }
      JavuImageBuffer img = new JavuImageBuffer ( path );
      // Pixel (x, y) starts at float (y*2+x)*4, so blue (1,0) fills floats 4 to 7 and lime (0,1)
      // fills 8 to 11.
      Assert.Equal ( new float[] { 1, 0, 0, 1, 0, 0, 1, 1, 0, 1, 0, 1, 1, 1, 1, 1 }, img.Data );
      Vector4 grey = new Vector4 ( 0.5f, 0.5f, 0.5f, 1 ), white = Vector4.One;
      // Offset 4 is pixel (1,0) on the device; the host copy still reads blue until a flag of true
      // asks the device.
      img.UpdateBufferRange ( new float[] { 0.5f, 0.5f, 0.5f, 1 }, 4, true );
      Assert.Equal ( new Vector4 ( 0, 0, 1, 1 ), img.GetPixel ( 1, 0 ) );
      Assert.Equal ( grey, img.GetPixel ( 1, 0, true ) );
      // With false the write goes to the device, which is read back at float 8, the start of pixel
      // (0,1).
      img.SetPixel ( 0, 1, grey, false );
      Assert.Equal ( grey, OnDevice ( img, 8 ) );
      // The default touches only host data, so the device keeps white until UploadImage.
      img.SetPixel ( 1, 1, grey );
      Assert.Equal ( white, OnDevice ( img, 12 ) );
      img.UploadImage ();
      Assert.Equal ( grey, OnDevice ( img, 12 ) );
      img.UpdateBufferRange ( new float[] { 0, 0, 0, 0 }, 0, true );
      img.DownloadImage ();
      // The queued download is waited for before the host pixel is checked.
      Compute.Queue.Finish ();
      Assert.Equal ( Vector4.Zero, img.GetPixel ( 0, 0 ) );
    }
    [Fact]
    public void GpuBufferRangesTouchOnlyTheElementsAsked () {
      JavuGpuBuffer<float> buf = new JavuGpuBuffer<float> ( new float[] { 0, 1, 2, 3, 4, 5 } );
      // Writes elements 2 and 3, so the buffer becomes 0,1,8,9,4,5.
      buf.UpdateBufferRange ( new float[] { 8, 9 }, 2, true );
      float[] all = new float[6], part = new float[2];
      buf.UpdateData ( ref all, true );
      Assert.Equal ( new float[] { 0, 1, 8, 9, 4, 5 }, all );
      // Two elements from index 3 give 9 and 4.
      buf.UpdateDataRange ( ref part, 3, true );
      Assert.Equal ( new float[] { 9, 4 }, part );
      buf.UpdateBuffer ( new float[] { 5, 4, 3, 2, 1, 0 } );
      buf.UpdateData ( ref all, true );
      Assert.Equal ( new float[] { 5, 4, 3, 2, 1, 0 }, all );
    }
  }
}
