/*
 * Renders the screensaver scene: two rotating double helices built from cylinders capped by discs
 * and spheres, coloured from the saved settings. The constructor sets up a 60 fps frame controller
 * and loads the colours and the solid/wireframe choice. OnSetToRenderingControl then makes the GL
 * context current, sets up the camera, light and GL state, compiles three display lists and starts
 * the controller. Each frame, RenderScene clears the buffers, applies the view and draws both
 * helices through DrawDNAParts and DrawDNASubParts, which replay those lists. Removal from the
 * control disposes the lists and stops the controller.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GLSharp;
using OpenTK.Graphics.OpenGL;

namespace GLSharp_template
{
	/// <summary>
	/// Scene:DNA helix
	/// </summary>
	public class DNASaverScene : Scene
	{
		// パラメータ定数
		private const double SphereRadius = 2;
		private const double CylinderLength = 10.0;
		private const double CylinderRadius = 1;
		private const double GapLength = 0.5;

		Camera cam;
		Light light0;	// ライト

		EmptyRenderingParams renderingParams;

		FpsController fpsController;

		// 設定
		private Color FrontHelixColor;
		private Color BackHelixColor;
		private Color BackGroundColor;
		private bool IsModelStandard = true;
		private Settings st;
		
		DisplayList drawSphere;
		DisplayList drawCylinder;
		DisplayList drawDisc;

		// コンストラクタ
		public DNASaverScene ()
		{
			fpsController = new FpsController ();
			fpsController.Fps = 60;
			fpsController.Accuracy = FpstAccuracy.High;
			// The controller is assigned as the scene's FrameController here, but it is started
			// only at the end of OnSetToRenderingControl, once the display lists exist.
			FrameController = fpsController;

			// 設定データ読み込み
			st = new Settings ();
			st.LoadOptions ();
			FrontHelixColor = Color.FromArgb (st.FrontHelixColor);
			BackHelixColor = Color.FromArgb (st.BackHelixColor);
			BackGroundColor = Color.FromArgb (st.BackGroundColor);
			IsModelStandard = st.IsModelStandard;
		}

		// Setting to RenderingControl
		protected override void OnSetToRenderingControl (EventArgs e)
		{
			// OpenGL
			Context.MakeCurrent ();

			renderingParams = new EmptyRenderingParams ();

			// Camera
			cam = new Camera (0.0f, 0.0f, 100.0f, 0, 0, 0, 0, 1, 0);
			cam.ProjectionMode = ProjectionMode.Perspective;
			cam.fovy = 60;
			cam.zFar = 150;
			cam.zNear = 0.01;

			// Light
			light0 = new Light (LightName.Light0, LightType.Positional,
			                    0.0f, 60.0f, 60.0f,
			                    0.0f, 0.0f, -0.1f);

			// OpenGL settings
			
			GL.ClearColor (BackGroundColor.R / 255.0f, BackGroundColor.G / 255.0f, BackGroundColor.B / 255.0f, 0.0f);
			
			// The depth test with LEQUAL lets the nearer helix hide the farther one whatever the
			// draw order. The back helix is drawn first, at z −30.
			GL.Enable (EnableCap.DepthTest);
			GL.DepthFunc (DepthFunction.Lequal);
			GL.Hint (HintTarget.PerspectiveCorrectionHint, HintMode.Nicest);
			
			// With back faces culled, each surface shows from one side only, so the orientation of
			// each piece in DrawDNASubParts decides whether it is visible.
			GL.Enable (EnableCap.CullFace);
			GL.CullFace (CullFaceMode.Back);
			
			GL.Enable (EnableCap.Blend);
			GL.BlendFunc (BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
			// With a local viewer, specular highlights are computed from the actual eye position
			// instead of an infinitely distant one.
			GL.LightModel (LightModelParameter.LightModelLocalViewer, 1);
			
			// OpenGL 用
			SetProjection ();
			
			QuadricObject qo = new QuadricObject ();
	
			// The draw style is chosen once here and baked into the display lists. A changed style
			// shows only after the scene is attached again.
			if (IsModelStandard)
				qo.DrawStyle = QuadricDrawStyle.Fill;
			else {
				qo.DrawStyle = QuadricDrawStyle.Line;
			}
			
			qo.Normal = OpenTK.Graphics.OpenGL.QuadricNormal.Smooth;
			
			// The sphere uses 18 slices and 18 stacks. The cylinder below uses 18 slices and 24
			// stacks along its length.
			Sphere sp = new Sphere (qo, SphereRadius, 18, 18);
			drawSphere = new DisplayList ("Sphere.Draw");
			// Compile mode records the quadric's GL calls without drawing them. RenderScene
			// replays them by CallList: 126 parts × 2 halves × 3 lists = 756 calls per frame.
			drawSphere.NewList (OpenTK.Graphics.OpenGL.ListMode.Compile);
			sp.Draw ();
			drawSphere.EndList ();
		
			Cylinder cy = new Cylinder (qo, CylinderRadius, CylinderRadius, CylinderLength, 18, 24);
			drawCylinder = new DisplayList ("Cylinder.Draw");
			drawCylinder.NewList (OpenTK.Graphics.OpenGL.ListMode.Compile);
			cy.Draw ();
			drawCylinder.EndList ();
			
			// A Cylinder with top radius 0 and height 0 gives a flat disc of radius CylinderRadius
			// with a single stack. It caps the cylinder's end.
			Cylinder disc = new Cylinder (qo, CylinderRadius, 0, 0, 18, 1);
			drawDisc = new DisplayList ("Disc.Draw");
			drawDisc.NewList (OpenTK.Graphics.OpenGL.ListMode.Compile);
			disc.Draw ();
			drawDisc.EndList ();

			// The quadric is needed only while compiling, because the lists hold the recorded
			// geometry.
			qo.Delete ();

			// 表示開始
			fpsController.StartAsync ();
		}

		// Removing from RenderingControl
		protected override void OnPreRemovedFromRenderingControl (EventArgs e)
		{
			// Frees the three lists compiled in OnSetToRenderingControl and stops generating
			// frames.
			drawSphere.Dispose ();
			drawCylinder.Dispose ();
			drawDisc.Dispose ();
			fpsController.Stop ();
		}


		/// <summary>
		/// Needs both cam and RenderingControl, so it is called only after cam is built in
		/// OnSetToRenderingControl and on resize. The viewport covers the whole client area, and
		/// the aspect ratio comes from the client size.
		/// </summary>
		public void SetProjection ()
		{
			GL.MatrixMode (MatrixMode.Projection);	// 以降、射影行列への処理に切り替え
			GL.LoadIdentity ();						// 行列を初期化
			GL.Viewport (0, 0, this.RenderingControl.ClientRectangle.Width, this.RenderingControl.ClientRectangle.Height);

			// 射影行列の設定
			cam.SetAspect (this.RenderingControl.ClientSize);
			cam.ApplyProjection ();
		}


		/// <summary>
		/// Form1 sets this after attaching the scene. While it is true, the mouse handlers below
		/// never exit.
		/// </summary>
		public bool PreviewMode = false;

		// Scene の描画
		protected override void RenderScene ()
		{
			// t drives all motion. The back helix spins −0.1° per unit of t about its own Y axis,
			// and its tilt about Z grows from 30° by 0.01° per unit.
			double t = fpsController.CurrentFrameTime;
			GL.Clear (ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
			
			// モデルビュー行列
			GL.MatrixMode (MatrixMode.Modelview);	// 以降、モデルビュ行列への処理に切り替え
			GL.LoadIdentity ();						// 行列を初期化

			// なぜか毎フレームごとに設定が必要             
			cam.ApplyView ();           


			// Color materialは有効に
			GL.Enable (EnableCap.ColorMaterial);

			// Color materialを使う場合
			// (これを使えば、ColorでdiffuseのColorを指定できる。quadはdiffuse Colorで描画)
			GL.ColorMaterial (MaterialFace.FrontAndBack, ColorMaterialParameter.AmbientAndDiffuse);

			GL.PushMatrix ();
			GL.Color3 (BackHelixColor.R, BackHelixColor.G, BackHelixColor.B);
			GL.Translate (-30, 0, -30);
			GL.Rotate (t * 0.01 + 30, 0, 0, 1);
			GL.Rotate (-t * 0.1, 0, 1, 0);

			// 70 parts spaced 5 units apart span y = −175 to 170. Part i is turned i·24°, so 15
			// consecutive parts make one full 360° twist.
			for (int i=0; i<70; i++) {
				GL.PushMatrix ();
				GL.Translate (0, -175 + i * 5, 0);
				DrawDNAParts (i * 24);
				GL.PopMatrix ();
			}
			GL.PopMatrix ();

			// ２つ目のヘリックス
			GL.PushMatrix ();
			GL.Color3 (FrontHelixColor.R, FrontHelixColor.G, FrontHelixColor.B);
			// The front helix sits at (30, 0, 10), nearer the camera. Its 56 parts span y −140 to
			// 135, and it spins the opposite way at +0.1° per unit of t.
			GL.Translate (30, 0, CylinderLength);
			GL.Rotate (-t * 0.005 - 30, 0, 0, 1);
			GL.Rotate (t * 0.1, 0, 1, 0);
			for (int i=0; i<56; i++) {
				GL.PushMatrix ();
				GL.Translate (0, -140 + i * 5, 0);
				DrawDNAParts (i * 24);
				GL.PopMatrix ();
			}
			GL.PopMatrix ();
			GL.Disable (EnableCap.ColorMaterial);

			// GL errors are checked once per frame, after all drawing, so an error from any call
			// above is thrown here as a GLException.
			var error = GL.GetError ();
			if (error != ErrorCode.NoError) {
				throw new GLException (error);
			}

			// 明示的に描画
			GL.Finish ();
		}
		/// <summary>
		/// Draws one half of a rung along +z from the part's origin: the cylinder spans z 0.5 to
		/// 10.5, the disc sits at z 0.5, and the radius-2 sphere is centred at z 11.5. Push/Pop
		/// restore the caller's matrix.
		/// </summary>
		private void DrawDNASubParts ()
		{
			GL.PushMatrix ();
			GL.Translate (0, 0, GapLength);
			drawCylinder.CallList ();

			GL.PushMatrix ();
			GL.Rotate (180, 0, 1, 0);
			drawDisc.CallList ();
			GL.PopMatrix ();

			GL.Translate (0, 0, CylinderLength);
			GL.Translate (0, 0, 1);
			drawSphere.CallList ();
			GL.PopMatrix ();
		}

		/// <summary>
		/// Turns InitYangle degrees about Y, draws one half, then turns a further 180° to draw the
		/// opposite half. This puts the two sphere centres 23 units apart (2 × 11.5).
		/// </summary>
		private void DrawDNAParts (double InitYangle)
		{
			GL.PushMatrix ();
			GL.Rotate (InitYangle, 0, 1, 0);
			GL.PushMatrix ();
			DrawDNASubParts ();
			GL.Rotate (180, 0, 1, 0);
			DrawDNASubParts ();
			GL.PopMatrix ();
			GL.PopMatrix ();
		}

		// ウィンドウのリサイズ
		public override void OnClientSizeChanged ()
		{
			SetProjection ();
		}

		public override void OnMouseDown (MouseEventArgs e)
		{
			if (PreviewMode == false)
				Application.Exit ();
		}
		
		bool isActive = false;
		Point lastPos = new Point ();
		/// <summary>
		/// The first move only records the position. Each later move is compared with the previous
		/// one and then stored: for example, going from (100,100) to (105,112) changes Y by 12,
		/// which exceeds 10, so the app exits, while steps of 10 or less never exit.
		/// </summary>
		public override void OnMouseMove (MouseEventArgs e)
		{
			if (PreviewMode == false) {
				if (isActive == false) {
					lastPos = e.Location;
					isActive = true;
				} else {
					if (Math.Abs (e.X - lastPos.X) > 10 ||
			    	    Math.Abs (e.Y - lastPos.Y) > 10)
						Application.Exit ();
					lastPos = e.Location;
				}
			}
		}
		float[] clearColor = new float[]{ 0.3f, 0.3f, 0.3f, 0.0f };
	}
}
