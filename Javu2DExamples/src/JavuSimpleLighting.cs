#region Usings

using Javu2D;
using OpenTK;
#endregion Usings

namespace Javu2DExamples {
	public class JavuSimpleLighting : JavuGame {

		public JavuSimpleLighting() {
			GameName = "Simple Lighting.";
			GameInfo = "A simple 2D demo showcasing\nreal-time 2D lighting done on the gpu.";
			CopyrightInfo = "(c)public domain forever.";
		}

		/// <summary>
		/// No scene is set up yet, so this demo renders nothing.
		/// </summary>
		public override void GameStarted() {
		}
		public override void GameEnd() { }
		public override void GameUpdate() { }
		public override void GameRender() { }

	}


}
