// Javu2D's drawing kernels; the frame buffer and images are RGBA floats, 4 per pixel.
// Each runs as one work item and loops over its pixels itself.
__kernel void JavuCls ( __global float* fb, int w, int h, __global float* col ) {
  for ( int i = 0;i < w * h * 4;i++ ) fb [i] = col [i % 4];
}
// Fills the part of the rectangle x, y, rw, rh that lies inside the frame buffer with col.
__kernel void JavuBlitRect ( __global float* fb, int w, int h, int x, int y, int rw, int rh, __global float* col ) {
  for ( int py = max ( y, 0 );py < min ( y + rh, h );py++ ) {
    for ( int px = max ( x, 0 );px < min ( x + rw, w );px++ ) {
      for ( int c = 0;c < 4;c++ ) fb [( py * w + px ) * 4 + c] = col [c];
    }
  }
}
// Copies the iw x ih image to x, y of the frame buffer, clipped to it.
__kernel void JavuBlitImage ( __global float* fb, int w, int h, __global float* img, int iw, int ih, int x, int y ) {
  for ( int iy = 0;iy < ih;iy++ ) {
    for ( int ix = 0;ix < iw;ix++ ) {
      int px = x + ix, py = y + iy;
      if ( px < 0 || py < 0 || px >= w || py >= h ) continue;
      for ( int c = 0;c < 4;c++ ) fb [( py * w + px ) * 4 + c] = img [( iy * iw + ix ) * 4 + c];
    }
  }
}
