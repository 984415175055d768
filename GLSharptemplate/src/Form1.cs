/*
 * Hosts the screensaver: a borderless window holding a GLSControl that renders a DNASaverScene.
 * The parameterless constructor covers the primary screen for full-screen mode. The other
 * constructor embeds the window as a child of a given window handle for preview mode. On Load the
 * scene is created, attached to the control and told which mode is active. Outside preview mode
 * the cursor is hidden, and any key, click or large enough mouse move ends the application.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using OpenTK.Graphics.OpenGL;
using GLSharp;
using System.Runtime.InteropServices;

namespace GLSharp_template
{
	public class Form1 : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		private GLSControl glsControl1;

		private bool IsPreviewMode;
		private DNASaverScene sc;

		[DllImport ("user32.dll")]
		private static extern IntPtr SetParent (IntPtr hWndChild, IntPtr hWndNewParent);
		
		[DllImport ("user32.dll")]
		private static extern int SetWindowLong (IntPtr hWnd, int nIndex, IntPtr dwNewLong);
		
		[DllImport ("user32.dll", SetLastError=true)]
		private static extern int GetWindowLong (IntPtr hWnd, int nIndex);
		
		[DllImport ("user32.dll")]
		private static extern bool GetClientRect (IntPtr hWnd, out Rectangle lpRect);

		#region Windows Form Designer generated code

		protected override void Dispose (bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose ();
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// 設計サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent ()
		{
			this.glsControl1 = new GLSharp.GLSControl ();
			this.SuspendLayout ();
			//
			// glsControl1
			//
			this.glsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.glsControl1.Location = new System.Drawing.Point (0, 0);
			this.glsControl1.Name = "glsControl1";
			// Requests a double-buffered RGBA8 surface with a 24-bit depth buffer, which the
			// scene's depth test uses, and no stencil or multisampling.
			this.glsControl1.InitialGraphicsFormat.AccumBits = new GLSharp.GraphicsModeInfo.ColorFormatInfo (64);
			this.glsControl1.InitialGraphicsFormat.ColorBits.AlphaBits = ((byte) (8));
			this.glsControl1.InitialGraphicsFormat.AuxBuffers = 4;
			this.glsControl1.InitialGraphicsFormat.ColorBits = new GLSharp.GraphicsModeInfo.ColorFormatInfo (8, 8, 8, 8);
			this.glsControl1.InitialGraphicsFormat.DepthBits = 24;
			this.glsControl1.InitialGraphicsFormat.DoubleBuffer = true;
			this.glsControl1.InitialGraphicsFormat.ColorBits.Indexed = false;
			this.glsControl1.InitialGraphicsFormat.StencilBits = 0;
			this.glsControl1.InitialGraphicsFormat.Acceleration = GLSharp.GraphicsModeInfo.AccelerationMode.Full;
			this.glsControl1.InitialGraphicsFormat.MultiSample = false;
			this.glsControl1.InitialGraphicsFormat.Samples = 0;
			this.glsControl1.Size = new System.Drawing.Size (400, 427);
			this.glsControl1.TabIndex = 0;
			//
			// Form1
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF (6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size (400, 427);
			this.Controls.Add (this.glsControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Earth";
			this.Load += new System.EventHandler (this.Form1_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler (this.Form1_KeyDown);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler (this.Form1_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler (this.Form1_MouseMove);
			this.ResumeLayout (false);
		}

		public Form1 ()
		{
			InitializeComponent ();
			
			// Bounds covers only the primary screen; other monitors are left uncovered.
			this.Bounds = Screen.PrimaryScreen.Bounds;
			this.FormBorderStyle = FormBorderStyle.None;
		}

		public Form1 (IntPtr PreviewHandle)
		{
			InitializeComponent ();
			
			this.Bounds = Screen.PrimaryScreen.Bounds;
			this.FormBorderStyle = FormBorderStyle.None;
			
			// Makes the form a child of the preview window, then adds WS_CHILD (0x40000000) to its
			// GWL_STYLE (−16) so Windows treats it as a child window of that parent.
			SetParent (this.Handle, PreviewHandle);
			SetWindowLong (this.Handle, -16, (IntPtr)(GetWindowLong (this.Handle, -16) | 0x40000000));
			
			Rectangle ParentRect;
			// GetClientRect fills a RECT (left, top, right, bottom). Read into a Rectangle as X,
			// Y, Width, Height, the last two still equal the size, because a client rectangle's
			// left and top are zero. The form takes that size at (0,0), replacing the full-screen
			// bounds set above.
			GetClientRect (PreviewHandle, out ParentRect);
			
			this.Size = ParentRect.Size;
			this.Location = new Point (0, 0);
			
			IsPreviewMode = true;
		}

		private void Form1_Load (object sender, System.EventArgs e)
		{
			sc = new DNASaverScene ();

			
			// PreviewMode is set only after the scene is attached, so until this line the scene
			// sees its default of false.
			glsControl1.RenderingScene = sc;
			sc.PreviewMode = IsPreviewMode;
			
			// KeyPreview passes key presses to the form's KeyDown even while the GLSControl has
			// focus, so any key exits.
			KeyPreview = true;
			if (IsPreviewMode == false)
				Cursor.Hide ();
		}
		
		/// <summary>
		/// Unlike the scene's handler, this one never updates mouseLocation after the first event,
		/// so movement is measured from where tracking began. Starting at (100,100), a slow drift
		/// to (121,100) exits once the total X change passes 20.
		/// </summary>
		void Form1_MouseMove (object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (IsPreviewMode == false) {
				if (isActive == false) {
					mouseLocation = new Point (e.X, e.Y);
					isActive = true;
				} else {
					if (Math.Abs (e.X - mouseLocation.X) > 20 ||
				    	Math.Abs (e.Y - mouseLocation.Y) > 20)
					Application.Exit ();
				}
			}
		}
		private bool isActive = false;
		private Point mouseLocation;
		
		void Form1_MouseDown (object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (IsPreviewMode == false)
				Application.Exit ();
		}
		
		void Form1_KeyDown (object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (IsPreviewMode == false)
				Application.Exit ();
		}

		#endregion
	}
}
