/*
 * A Windows Forms control that hands its handle lifecycle, painting, resizing, input,
 * drag-and-drop and window messages to a GLSControlManager, and whose properties read or write the
 * manager's settings. Handle creation reaches the manager after the base handler, and destruction
 * reaches it before the base handler, so joystick capture is released and the context destroyed
 * before HandleDestroyed handlers run. The control keeps no OpenGL state of its own.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace GLSharp
{
	/// <summary>
	/// A window that renders with an OpenGL rendering context.
	/// </summary>
	public interface IGLSControl : IWin32Window
	{
		RenderingContext Context { get; }
	}

	/// <summary>
	/// OpenGLで描画するコントロール。
	/// コンテキストの作成、シーンの描画と入力の受け渡しは GLSControlManager が行う。
	/// </summary>
	public class GLSControl : Control, IGLSControl
	{
		/// <summary>
		/// Created with the control, so every forwarded call and property has a manager to reach,
		/// even in the designer.
		/// </summary>
		GLSControlManager manager = new GLSControlManager();

		public GLSControl()
		{
			// The frame covers the whole control, so the background is never erased over it.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque, true);
		}

		#region プロパティ

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Scene RenderingScene
		{
			get { return manager.RenderingScene; }
			// Passes IsHandleCreated and the control, since a scene may be set before or after the
			// window handle exists.
			set { manager.SetRenderingScene(value, IsHandleCreated, this); }
		}

		[Browsable(false)]
		public RenderingContext Context
		{
			get { return manager.Context; }
		}

		/// <summary>
		/// Content visibility makes the designer write out the properties of this object rather
		/// than a new instance of it.
		/// </summary>
		[Category("OpenGL")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GraphicsModeInfo InitialGraphicsFormat
		{
			get { return manager.InitialGraphicsFormat; }
			set { manager.InitialGraphicsFormat = value; }
		}

		[Category("OpenGL")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ContextAttribs InitialContextAttributes
		{
			get { return manager.InitialContextAttributes; }
			set { manager.InitialContextAttributes = value; }
		}

		[Category("OpenGL")]
		[DefaultValue(false)]
		public bool UseInitialContextAttributes
		{
			get { return manager.UseInitialContextAttributes; }
			set { manager.UseInitialContextAttributes = value; }
		}

		/// <summary>
		/// Has no setter, so the property grid shows it read-only.
		/// </summary>
		[Category("OpenGL")]
		public bool SwapControlSupported
		{
			get { return manager.SwapControlSupported; }
		}

		[Category("OpenGL")]
		[DefaultValue(0)]
		public int SwapInterval
		{
			get { return manager.SwapInterval; }
			set { manager.SwapInterval = value; }
		}

		[Browsable(false)]
		public Joystic Joystic1
		{
			get { return manager.Joystic1; }
		}

		[Browsable(false)]
		public Joystic Joystic2
		{
			get { return manager.Joystic2; }
		}

		/// <summary>
		/// The default attribute only tells the designer which value to leave out; the starting
		/// value comes from the manager.
		/// </summary>
		[Category("Joystic")]
		[DefaultValue(16)]
		public int JoysticPollingPeriod
		{
			get { return manager.JoysticPollingPeriod; }
			set { manager.JoysticPollingPeriod = value; }
		}

		[Category("Joystic")]
		[DefaultValue(false)]
		public bool JoysticEventsEnabled
		{
			get { return manager.JoysticEventsEnabled; }
			set { manager.JoysticEventsEnabled = value; }
		}

		#endregion

		#region イベント

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			manager.OnHandleCreated(this, e);
		}

		/// <summary>
		/// The manager is cleaned up before the base call, the reverse of OnHandleCreated, which
		/// lets the base run first.
		/// </summary>
		protected override void OnHandleDestroyed(EventArgs e)
		{
			manager.ReleaseJoysticsCapture();
			manager.DestroyContext();
			base.OnHandleDestroyed(e);
		}

		/// <summary>
		/// In the designer the manager gets the control's Font instead of rendering; either way
		/// base.OnPaint runs afterwards, so Paint handlers follow the manager's work.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (DesignMode)
				manager.OnPaintDesignMode(e, Font);
			else
				manager.OnPaint(e);
			base.OnPaint(e);
		}

		protected override void OnClientSizeChanged(EventArgs e)
		{
			base.OnClientSizeChanged(e);
			manager.OnClientSizeChanged(e);
		}

		/// <summary>
		/// Each input and focus override raises the control's own event first, then passes the same
		/// arguments to the manager.
		/// </summary>
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			manager.OnMouseClick(e);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			manager.OnMouseDoubleClick(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			manager.OnMouseUp(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			manager.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			manager.OnMouseMove(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			manager.OnMouseWheel(e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			manager.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			manager.OnMouseLeave(e);
		}

		protected override void OnMouseHover(EventArgs e)
		{
			base.OnMouseHover(e);
			manager.OnMouseHover(e);
		}

		protected override void OnMouseCaptureChanged(EventArgs e)
		{
			base.OnMouseCaptureChanged(e);
			manager.OnMouseCaptureChanged(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			manager.OnKeyDown(e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			manager.OnKeyUp(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			manager.OnKeyPress(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			manager.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			manager.OnLostFocus(e);
		}

		/// <summary>
		/// Drag-and-drop follows the same order: the control's event first, then the manager.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			base.OnDragEnter(drgevent);
			manager.OnDragEnter(drgevent);
		}

		protected override void OnDragOver(DragEventArgs drgevent)
		{
			base.OnDragOver(drgevent);
			manager.OnDragOver(drgevent);
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			base.OnDragDrop(drgevent);
			manager.OnDragDrop(drgevent);
		}

		protected override void OnDragLeave(EventArgs e)
		{
			base.OnDragLeave(e);
			manager.OnDragLeave(e);
		}

		/// <summary>
		/// The manager sees every message before the base processing, including those the control
		/// has no override for.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			manager.WndProc(ref m);
			base.WndProc(ref m);
		}

		#endregion
	}
}
