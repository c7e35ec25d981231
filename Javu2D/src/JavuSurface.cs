/*
 * Keeps an image as a host array of RGBA floats in 0..1, stored row by row and mirrored in a
 * device buffer, and shows it through an OpenGL texture. JavuImageBuffer fills the array from a
 * size or a bitmap file and reads or writes single pixels, syncing with the device only when
 * asked. JavuFrameBuffer adds a texture, and Blit copies the device data back to the host,
 * converts it to bytes for the texture and draws it as a window-sized quad. A GL context must be
 * current before a frame buffer is made or blitted.
 */
using System;
using System.Drawing;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK;
using Cloo;
namespace Javu2D {
    /// <summary>
    /// Float image buffer that can be processed by Cloo. Memory on GPU is synced by GetPixel/SetPixel when asked to.
    /// </summary>
    public class JavuImageBuffer:JavuGpuBuffer<float> {
        public Bitmap OriginalBitmap;
        public float[] Data;
        public float W;
        public float H;
        public JavuImageBuffer ( int w, int h ) {
            W = w;
            H = h;
            // Four floats per pixel, all zero at first.
            Data = new float[w * h * 4];
            CreateBuffer ( Data );
        }
        public JavuImageBuffer ( string path ) {
            OriginalBitmap = new System.Drawing.Bitmap ( path );
            W = OriginalBitmap.Width;
            H = OriginalBitmap.Height;
            float[] data = new float[OriginalBitmap.Width * OriginalBitmap.Height * 4];
            for ( int y = 0;y < OriginalBitmap.Height;y++ ) {
                for ( int x = 0;x < OriginalBitmap.Width;x++ ) {
                    // Index of the pixel's first channel, (y * width + x) * 4. For a width of 800
                    // with x 3 and y 2, this gives 6412.
                    int pos = y * OriginalBitmap.Width * 4 + x * 4;
                    System.Drawing.Color c = OriginalBitmap.GetPixel ( x, y );
                    // Each 0..255 channel becomes 0..1, so 255 gives 1 and 51 gives 0.2.
                    data [pos] = c.R / 255.0f;
                    data [pos + 1] = c.G / 255.0f;
                    data [pos + 2] = c.B / 255.0f;
                    data [pos + 3] = c.A / 255.0f;
                }
            }
            CreateBuffer ( data );
            Data = data;
        }
        public Vector4 GetPixel ( int x, int y, bool updateFirst=false )
        {
            // Only the flat index is checked, so an x at or past W lands in the next row.
            int pos = y * ( int ) W * 4 + x * 4;
            if ( updateFirst )
            {
                float[] d = new float[4];
                // A blocking read of just this pixel's four floats, which are copied into Data so
                // the host copy matches the device.
                UpdateDataRange ( ref d, pos, true );
                Data [pos] = d [0];
                Data [pos + 1] = d [1];
                Data [pos + 2] = d [2];
                Data [pos + 3] = d [3];
            }
            return new Vector4 ( Data [pos], Data [pos + 1], Data [pos + 2], Data [pos + 3] );
        }
        public void UploadImage () {
            UpdateBuffer ( Data );
        }
        public void DownloadImage () {
            UpdateData ( ref Data );
        }
        public void SetPixel ( int x, int y, Vector4 col, bool delayed = true ) {
            int pos = y * ( int ) W * 4 + x * 4;
            Data [pos] = col.X;
            Data [pos + 1] = col.Y;
            Data [pos + 2] = col.Z;
            Data [pos + 3] = col.W;
            // With delayed false only this pixel is written to the device, without blocking;
            // otherwise UploadImage must be called to push the whole array.
            if ( !delayed ) {
                float[] d = new float[4];
                d [0] = col.X;
                d [1] = col.Y;
                d [2] = col.Z;
                d [3] = col.W;
                UpdateBufferRange ( d, pos ,false);
            }
        }
    }
    public class JavuFrameBuffer:JavuImageBuffer {
        int Texture;
        public bool NeedsUpload = true;
        public JavuFrameBuffer ( int w, int h ) : base ( w, h ) {
            W = w;
            H = h;
            // These GL calls need a current context; StartGame makes it current before
            // JavuDraw.Init builds the first frame buffer.
            GL.Enable ( EnableCap.Texture2D );
            GL.GenTextures ( 1, out Texture );
            UpdateTexture ( w, h );
            GL.Disable ( EnableCap.Texture2D );
        }
        void UpdateTexture ( int w, int h ) {
            GL.BindTexture ( TextureTarget.Texture2D, Texture );
            GL.TexEnv ( TextureEnvTarget.TextureEnv, TextureEnvParameter.TextureEnvMode, ( float ) All.Replace );
            GL.TexParameter ( TextureTarget.Texture2D, TextureParameterName.TextureWrapS, ( int ) All.Repeat );
            GL.TexParameter ( TextureTarget.Texture2D, TextureParameterName.TextureWrapT, ( int ) All.Repeat );
            // Nearest filtering keeps each texel a sharp pixel when the texture matches the window
            // size.
            GL.TexParameter ( TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, ( int ) All.Nearest );
            GL.TexParameter ( TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, ( int ) All.Nearest );
            UpdateTextureImage ( w, h );
            GL.BindTexture ( TextureTarget.Texture2D, 0 );
        }
        void UpdateTextureImage ( int w, int h ) {
            byte[] pixdata = new byte[w * h * 4];
            for ( int x = 0;x < w;x++ ) {
                for ( int y = 0;y < h;y++ ) {
                    int pos = y * w * 4 + x * 4;
                    // Floats are scaled to bytes by truncation, so 0.5 becomes 127. Alpha is
                    // always written as 255, so the image shows opaque.
                    pixdata [pos] = ( byte ) ( Data [pos] * 255 );
                    pixdata [pos + 1] = ( byte ) ( Data [pos + 1] * 255 );
                    pixdata [pos + 2] = ( byte ) ( Data [pos + 2] * 255 );
                    pixdata [pos + 3] = 255;
                }
            }
            GL.TexImage2D ( TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, w, h, 0, PixelFormat.Rgba, PixelType.UnsignedByte, pixdata );
        }
        public void Blit () {
            // Non-blocking read; Finish waits for it to land before the conversion below.
            DownloadImage ();
            Compute.Queue.Finish ();
            GL.Enable ( EnableCap.Texture2D );
            GL.BindTexture ( TextureTarget.Texture2D, Texture );
            UpdateTextureImage ( ( int ) W, ( int ) H );
            GL.BindTexture ( TextureTarget.Texture2D, 0 );
            GL.Disable ( EnableCap.Texture2D );
            NeedsUpload = false;
            GL.Enable ( EnableCap.Texture2D );
            GL.BindTexture ( TextureTarget.Texture2D, Texture );
            GL.Color4 ( 0f, 1f, 0f, 1f );
            GL.Begin ( BeginMode.Quads );
            // Texture row 0 is drawn at y 0, which is the top under OnLoad's projection, so Data's
            // first row appears at the top of the window.
            GL.TexCoord2 ( 0, 0 ); GL.Vertex2 ( 0, 0 );
            GL.TexCoord2 ( 1, 0 ); GL.Vertex2 ( W, 0 );
            GL.TexCoord2 ( 1, 1 ); GL.Vertex2 ( W, H );
            GL.TexCoord2 ( 0, 1 ); GL.Vertex2 ( 0, H );
            GL.End ();
            GL.BindTexture ( TextureTarget.Texture2D, 0 );
            GL.Disable ( EnableCap.Texture2D );
        }
    }
}
