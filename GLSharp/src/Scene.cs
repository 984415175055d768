/*
 * Links a drawing scene to one rendering control at a time and lets that control drive it. The
 * control is assigned through RenderingGLSControl, UpdateFrame draws and shows a frame, input
 * arrives through the virtual On* hooks, and OnPreRenderingContextDestruction is called before the
 * context goes away. A frame controller is tied back to the scene when assigned and is stopped on
 * context destruction, so its pacing ends with the context.
 */
using System;
using System.Windows.Forms;

namespace GLSharp
{
	/// <summary>
	/// 描画シーン。GLSControl に設定されると、その描画と入力を受け持つ。
	/// </summary>
	public abstract class Scene
	{
		IGLSControl renderingControl;
		FrameController frameController;

		/// <summary>
		/// The control this scene renders on. Setting it unlinks the old control first.
		/// </summary>
		public IGLSControl RenderingGLSControl
		{
			get { return renderingControl; }
			set
			{
				// The old control is announced as leaving while it is still stored, so the handler
				// can still reach its Context.
				if (renderingControl != null)
					OnPreRemovedFromRenderingControl(EventArgs.Empty);
				renderingControl = value;
				// The new control is stored before the handler runs, so Context already returns
				// that control's context inside OnSetToRenderingControl.
				if (renderingControl != null)
					OnSetToRenderingControl(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Null when no control is set, or when the set one is not a Windows Forms Control.
		/// </summary>
		public Control RenderingControl
		{
			get { return renderingControl as Control; }
		}

		public RenderingContext Context
		{
			get { return renderingControl == null ? null : renderingControl.Context; }
		}

		/// <summary>
		/// フレームの更新を制御するコントローラ。
		/// </summary>
		public FrameController FrameController
		{
			get { return frameController; }
			set
			{
				// Gives the controller a back reference to this scene.
				frameController = value;
				if (frameController != null)
					frameController.Scene = this;
			}
		}

		/// <summary>
		/// Draws one frame on the control's context and shows it.
		/// </summary>
		public void UpdateFrame()
		{
			// Requires a set control, since Context is null otherwise. The context is made current
			// first so the GL calls in RenderScene go to it, and buffers are swapped only after
			// drawing.
			Context.MakeCurrent();
			RenderScene();
			Context.SwapBuffers();
		}

		protected abstract void RenderScene();

		protected virtual void OnSetToRenderingControl(EventArgs e) { }

		protected virtual void OnPreRemovedFromRenderingControl(EventArgs e) { }

		/// <summary>
		/// Called before the control's context is destroyed; stops the frame controller.
		/// </summary>
		public virtual void OnPreRenderingContextDestruction(EventArgs e)
		{
			if (frameController != null)
				frameController.Stop();
		}

		#region 入力

		/// <summary>
		/// Input hooks; each does nothing unless a subclass overrides it.
		/// </summary>
		public virtual void OnMouseClick(MouseEventArgs e) { }
		public virtual void OnMouseDoubleClick(MouseEventArgs e) { }
		public virtual void OnMouseUp(MouseEventArgs e) { }
		public virtual void OnMouseDown(MouseEventArgs e) { }
		public virtual void OnMouseMove(MouseEventArgs e) { }
		public virtual void OnMouseWheel(MouseEventArgs e) { }
		public virtual void OnMouseEnter(EventArgs e) { }
		public virtual void OnMouseLeave(EventArgs e) { }
		public virtual void OnMouseHover(EventArgs e) { }
		public virtual void OnMouseCaptureChanged(EventArgs e) { }
		public virtual void OnKeyDown(KeyEventArgs e) { }
		public virtual void OnKeyUp(KeyEventArgs e) { }
		public virtual void OnKeyPress(KeyPressEventArgs e) { }
		public virtual void OnGotFocus(EventArgs e) { }
		public virtual void OnLostFocus(EventArgs e) { }
		public virtual void OnDragEnter(DragEventArgs e) { }
		public virtual void OnDragOver(DragEventArgs e) { }
		public virtual void OnDragDrop(DragEventArgs e) { }
		public virtual void OnDragLeave(EventArgs e) { }
		public virtual void OnJoysticXYMoved(JoysticEventArgs e) { }
		public virtual void OnJoysticZMoved(JoysticEventArgs e) { }
		public virtual void OnJoysticButtonDown(JoysticEventArgs e) { }
		public virtual void OnJoysticButtonUp(JoysticEventArgs e) { }
		public virtual void OnClientSizeChanged() { }

		#endregion
	}
}
