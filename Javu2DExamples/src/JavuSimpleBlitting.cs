/*
 * Demo game that clears the screen with a fixed colour and then blits the framebuffer on each
 * GameRender call, printing a console line before and after each step.
 */
using System;

using OpenTK;

using Javu2D;
namespace Javu2DExamples {
	/// <summary>
	/// A simple Blitting test to see the performance of Javu2D in scene
	/// </summary>
	public class JavuSimpleBlitting : JavuGame {
		public JavuSimpleBlitting() {
			GameInfo = "A simple blitting test to gauage engine speed.\nThis can help determine general engine speed on any given set up.";
			CopyrightInfo = "(c)public domain forever.";
			GameName = "Simple Blitting.";
		}

		public override void GameStarted() {
			// The clear colour is set once here rather than in GameRender, so each later Cls
			// reuses it.
			JavuDraw.SetClsColor( new Vector4( 1f, 0, 0, 1 ) );
		}
		public override void GameUpdate() { }
		public override void GameRender() {
			// The paired console lines bracket each call, so a hang or crash shows which step it
			// stopped in.
			Console.WriteLine("Cls'ing");
			JavuDraw.Cls();
			Console.WriteLine("Cls'ed");
			Console.WriteLine("Blit'ing");
			JavuDraw.FB.Blit();
			Console.WriteLine("Blit'ed");
		}

		
	}



}
