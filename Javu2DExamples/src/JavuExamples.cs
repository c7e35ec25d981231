/*
 * Creates one shared demo list when the type is first used, registering the blitting demo and then
 * the lighting demo, each with a display label.
 */
#region Usings
using System;
using System.Collections.Generic;

using Javu2D;
#endregion Usings

namespace Javu2DExamples {
	public class JavuExamples : JavuGameList {
		public static JavuExamples List;
		public JavuExamples() {
			Console.WriteLine("Registering demos.");
			this.PushLast( new JavuSimpleBlitting(), "Simple Blitting" );
			this.PushLast( new JavuSimpleLighting(), "Simple Lighting" );
			Console.WriteLine("Registered.");
		}
		/// <summary>
		/// The static constructor runs once, before the type is first used, so List holds that
		/// single instance.
		/// </summary>
		static JavuExamples() {
			List = new JavuExamples();
		}
	}

}
