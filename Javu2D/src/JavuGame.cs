/*
 * Game window that owns the engine's lifetime and a stack of states. Window size, title and mode
 * are read from static fields when the window is constructed. StartGame sets up OpenCL and
 * drawing, then runs the OpenTK loop; each frame calls the game hooks and then the topmost state
 * only. Transient states run on their own threads beside the loop until they are aborted. Both
 * state collections are static, so every JavuGame instance shares them.
 */
using System;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;
using OpenTK.Platform;
using System.Threading;
namespace Javu2D {
    public class JavuGame:GameWindow {
        public string GameInfo = "Unknown Javu Game.";
        public string CopyrightInfo = "(c)Sample Author 2012";
        public string GameName = "Game";
        public static int GameWindowW = 800;
        public static int GameWindowH = 600;
        public static string GameWindowTitle = "Javu2D Game (c)SolmeRix 2012";
        public static bool GameWindowFullscreen = false;
        public static JavuState BeginState = null;
        /// <summary>
        /// Float view of the static window width. Setting it truncates to int, so 640.7 becomes
        /// 640, and a window already constructed keeps its size.
        /// </summary>
        public static float W {
            get {
                return GameWindowW;
            }
            set {
                GameWindowW = ( int ) value;
            }
        }
        public static float H {
            get {
                return GameWindowH;
            }
            set {
                GameWindowH = ( int ) value;
            }
        }
        public string Title {
            get {
                return GameWindowTitle;
            }
        }
        public bool FullScreen {
            get {
                return GameWindowFullscreen;
            }
        }
        /// <summary>
        /// Requests a GL 2.0 context on the first available display, fullscreen when
        /// GameWindowFullscreen is set.
        /// </summary>
        public JavuGame () : base ( GameWindowW, GameWindowH, OpenTK.Graphics.GraphicsMode.Default, GameWindowTitle, GameWindowFullscreen ? GameWindowFlags.Fullscreen : GameWindowFlags.Default, DisplayDevice.AvailableDisplays [0], 2, 0, GraphicsContextFlags.Default ) {
        }
        /// <summary>
        /// OpenCL and the draw module are set up before Run; Run blocks until the window closes,
        /// after which every state is unloaded, every transient aborted and both collections cleared.
        /// </summary>
        public void StartGame () {
            // The window made last holds the current GL context; draw in this game's own.
            MakeCurrent ();
            Console.WriteLine ( "Initializing Javu Draw module." );
            Compute.Init ();
            JavuDraw.Init ();
            Console.WriteLine ( "Initialized." );
            OnStartGame ();
            Run ();
            States.ForEach ( item => { item.UnloadState (); } );
            States.Item.Clear ();
            States.ItemMap.Clear ();
            // Transients only get their Abort flag set; each thread unloads its own state when it
            // next checks the flag.
            Transients.ForEach ( item => { item.AbortState (); } );
            Transients.Item.Clear ();
            Transients.ItemMap.Clear ();
            GameEnd ();
        }
        public virtual void GameEnd () { }
        /// <summary>
        /// Used as a stack: the last state pushed is the active one that receives update and render
        /// calls.
        /// </summary>
        static JavuCollection<JavuState> States = new JavuCollection<JavuState> ();
        static JavuCollection<JavuState> Transients = new JavuCollection<JavuState> ();
        /// <summary>
        /// The id goes into Transients before the thread starts, so a duplicate id throws here and
        /// no thread is made. The thread loads the state, calls UpdateState every updateInterval
        /// milliseconds (15 by default) until Abort is set, then unloads the state on that same
        /// thread.
        /// </summary>
        public static void StartTransient ( string id, JavuState state, int updateInterval = 15 ) {
            Transients.PushLast ( state, id );
            Thread t = new Thread ( () => {
                state.LoadState ();
                while ( !state.Abort ) {
                    state.UpdateState ();
                    Thread.Sleep ( updateInterval );
                }
                state.UnloadState ();
            } );
            t.Start ();
        }
        public static void StopTransient ( string id ) {
            // Throws for an unknown id. The thread sees the flag only after its current update and
            // sleep, so unloading happens shortly after this returns.
            Transients.Remove ( id ).AbortState ();
        }
        public static void PushState ( JavuState state ) {
            // The state gets a generated numeric id and is loaded only after it has been pushed.
            States.PushLast ( state );
            state.LoadState ();
        }
        public static JavuState PopState () {
            // Throws when no state is pushed. The top state is unloaded before removal, and the
            // one beneath it becomes active without another LoadState.
            States.Last.UnloadState ();
            return States.PopLast ();
        }
        protected override void OnLoad ( EventArgs e ) {
            // Run raises Load, so this replaces the frame buffer JavuDraw.Init made with one sized
            // to W and H. Kernels read FB.Buffer on every call and pick up the new one.
            JavuDraw.FB = new JavuFrameBuffer ( ( int ) W, ( int ) H );
            // Top 0 and bottom H make y grow downward, so GL coordinates match the frame buffer's
            // pixel rows.
            Matrix4 orto = Matrix4.CreateOrthographicOffCenter ( 0, W, H, 0, -1, 1 );
            GL.MatrixMode ( MatrixMode.Projection );
            GL.LoadMatrix ( ref orto );
            GL.MatrixMode ( MatrixMode.Modelview );
            GL.LoadIdentity ();
            GL.Disable ( EnableCap.Blend );
            GL.Disable ( EnableCap.DepthTest );
            GL.Disable ( EnableCap.CullFace );
            GL.Disable ( EnableCap.AlphaTest );
            GL.Disable ( EnableCap.ScissorTest );
            GL.Color4 ( 1f, 1f, 1f, 1f );
            GL.ClearColor ( 0, 0, 0, 1f );
            GL.Viewport ( 0, 0, ( int ) W, ( int ) H );
        }
        private void OnStartGame () {
            GameStarted ();
            // GameStarted runs before BeginState is pushed, so it may still set or change
            // BeginState.
            if ( BeginState != null ) PushState ( BeginState );
        }
        public virtual void GameStarted () { }
        protected override void OnUpdateFrame ( FrameEventArgs e ) {
            base.OnUpdateFrame ( e );
            // The game hook runs before the top state on every frame.
            GameUpdate ();
            if ( States.HasItems )
                States.Last.UpdateState ();
        }
        public virtual void GameUpdate () { }
        protected override void OnRenderFrame ( FrameEventArgs e ) {
            base.OnRenderFrame ( e );
            GL.Clear ( ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit );
            GameRender ();
            if ( States.HasItems ) States.Last.RenderState ();
            Console.WriteLine ( "Swap'ing buffers");
            SwapBuffers ();
            Console.WriteLine ( "Swap'ed buffers");
        }
        public virtual void GameRender () { }
    }
}
