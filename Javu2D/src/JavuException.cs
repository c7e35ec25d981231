/*
 * Exception the engine raises for OpenCL context errors; it carries only the message.
 */
using System;

namespace Javu2D {
  public class JavuException:Exception {
    public JavuException ( string err ) : base ( err) { }
  }
}
