/*
 * Base class for game states with empty lifecycle hooks. Abort is the flag a transient's thread
 * checks between updates.
 */
namespace Javu2D {
  public class JavuState {
    public bool Abort = false;
    public virtual void LoadState () { }
    public virtual void UnloadState () { }
    public virtual void UpdateState () { }
    public virtual void RenderState () { }
    public void AbortState () { Abort = true; }
  }
}
