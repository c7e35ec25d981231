/*
 * Collection of games that can be started by index or by id; StartGame blocks until that game's
 * window closes.
 */
namespace Javu2D {
  public class JavuGameList:JavuCollection<JavuGame> {
    public void RunExample ( int index ) {
      Item [index].StartGame ();
    }
    public void RunExample ( string id ) {
      ItemMap [id].StartGame ();
    }
  }
}
