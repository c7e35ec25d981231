/*
 * Checks that JavuCollection keeps its ordered Item list and its ItemMap of ids in step through
 * pushes, pops and removes. It also checks that items pushed without an id still get distinct map
 * entries after earlier ones are removed.
 */
using Javu2D;
using Xunit;

namespace Javu2D.Tests {
  public class CollectionTests {
    /// <summary>
    /// xUnit makes a fresh instance per test, so each test starts with an empty collection.
    /// </summary>
    JavuState a = new JavuState (), b = new JavuState (), c = new JavuState (), d = new JavuState ();
    JavuCollection<JavuState> states = new JavuCollection<JavuState> ();
    [Fact]
    public void PopsAndRemovesKeepItemAndItemMapInStep () {
      states.PushLast ( a );
      states.PushLast ( b, "b" );
      states.PushLast ( c );
      states.PushFirst ( d );
      Assert.Equal ( new[] { d, a, b, c }, states.Item );
      Assert.Same ( d, states.PopFirst () );
      Assert.Same ( c, states.PopLast () );
      Assert.False ( states.Contains ( d ) || states.Contains ( c ) );
      Assert.Same ( a, states.Remove ( 0 ) );
      Assert.False ( states.Contains ( a ) );
      Assert.Same ( b, states.PopID ( "b" ) );
      Assert.False ( states.HasItems );
      Assert.Empty ( states.ItemMap );
    }
    [Fact]
    public void DefaultIdsDoNotCollideAfterRemovals () {
      states.PushLast ( a );
      states.PushLast ( b );
      // Removing a before pushing c and d means their default ids must not clash with b's, hence
      // three map entries.
      states.PopFirst ();
      states.PushLast ( c );
      states.PushFirst ( d );
      Assert.Equal ( new[] { d, b, c }, states.Item );
      Assert.Equal ( 3, states.ItemMap.Count );
      Assert.True ( states.Contains ( b ) && states.Contains ( c ) && states.Contains ( d ) );
    }
  }
}
