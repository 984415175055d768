/*
 * Exercises GLSControl with a RecordingScene inside a real, shown form, so checks run against live
 * GL contexts, window messages and screen pixels. The tests follow a scene's life on the control:
 * linking with the context already current, drawing, resizing, input forwarding, frame pacing by
 * FpsController, and the notice before the context is destroyed. A final test covers design mode,
 * where the control paints its own picture instead of frames.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GLSharp;
using Xunit;

public class GLSControlTests
{
	[Fact]
	public void SceneIsLinkedDrawnResizedAndToldOfTheContextsEnd()
	{
		var scene = new RecordingScene { Background = Color.Blue };
		var control = new GLSControl { RenderingScene = scene };
		var form = Ui.Host(control);

		Assert.NotNull(control.Context);
		// Exactly one Set call, made while the new context was current, shows that linking happens
		// once, after the context exists.
		Assert.Single(scene.Calls, "Set");
		Assert.True(scene.CurrentWhenSet);
		Assert.Same(control, scene.RenderingControl);

		control.Refresh();
		Assert.True(scene.Frames > 0);
		// The scene cleared to blue, and the pixel is read back from the screen with its alpha
		// forced opaque.
		Assert.Equal(Color.FromArgb(0, 0, 255), Ui.Pixel(control, 5, 5));

		form.ClientSize = new Size(200, 150);
		Assert.True(Ui.PumpUntil(() => scene.Calls.Contains("Size")));

		var context = control.Context;
		form.Close();
		// Destruction must be the last logged call, and the old context must no longer be current.
		Assert.Equal("Destruction", scene.Calls[scene.Calls.Count - 1]);
		Assert.Null(control.Context);
		Assert.NotSame(context, RenderingContext.GetCurrentContext());
	}

	[Fact]
	public void ChangingTheSceneUnlinksTheOldOneFirst()
	{
		var control = new GLSControl();
		using (var form = Ui.Host(control))
		{
			var first = new RecordingScene();
			var second = new RecordingScene();
			control.RenderingScene = first;
			Assert.Equal(new[] { "Set" }, first.Calls);

			control.RenderingScene = second;
			// The old scene hears Removed and is unlinked before the new one hears Set.
			Assert.Equal(new[] { "Set", "Removed" }, first.Calls);
			Assert.Equal(new[] { "Set" }, second.Calls);
			Assert.Null(first.RenderingGLSControl);
			Assert.Same(control, second.RenderingGLSControl);
		}
	}

	[Fact]
	public void InputReachesTheScene()
	{
		var scene = new RecordingScene();
		var control = new GLSControl { RenderingScene = scene };
		using (Ui.Host(control))
		{
			// Hosting already logged Set, so the list is cleared to compare only the forwarded
			// input.
			scene.Calls.Clear();
			var mouse = new MouseEventArgs(MouseButtons.Left, 1, 3, 4, 0);
			var drag = new DragEventArgs(null, 0, 1, 1, DragDropEffects.Copy, DragDropEffects.Copy);
			foreach (var name in new[] { "OnMouseClick", "OnMouseDoubleClick", "OnMouseUp", "OnMouseDown", "OnMouseMove", "OnMouseWheel" })
				Ui.Raise(control, name, mouse);
			foreach (var name in new[] { "OnMouseEnter", "OnMouseLeave", "OnMouseHover", "OnGotFocus", "OnLostFocus", "OnDragLeave" })
				Ui.Raise(control, name, EventArgs.Empty);
			Ui.Raise(control, "OnKeyDown", new KeyEventArgs(Keys.A));
			Ui.Raise(control, "OnKeyUp", new KeyEventArgs(Keys.A));
			Ui.Raise(control, "OnKeyPress", new KeyPressEventArgs('a'));
			Ui.Raise(control, "OnDragEnter", drag);
			Ui.Raise(control, "OnDragDrop", drag);

			Assert.Equal(new[] { "MouseClick", "MouseDoubleClick", "MouseUp", "MouseDown", "MouseMove", "MouseWheel",
				"MouseEnter", "MouseLeave", "MouseHover", "GotFocus", "LostFocus", "DragLeave",
				"KeyDown", "KeyUp", "KeyPress", "DragEnter", "DragDrop" }, scene.Calls);
		}
	}

	[Fact]
	public void FpsControllerPacesFramesWithoutBacklogAndStopsWithTheContext()
	{
		var scene = new RecordingScene();
		var fps = new FpsController { Fps = 20 };
		scene.FrameController = fps;
		var control = new GLSControl { RenderingScene = scene };
		var form = Ui.Host(control);
		fps.StartAsync();
		// A warm-up pump lets the rate settle before counting. At 20 per second, a 1000 ms pump
		// should see about 20 frames, and the range allows for timer jitter.
		Ui.Pump(300);
		scene.Frames = 0;
		Ui.Pump(1000);
		Assert.InRange(scene.Frames, 14, 24);
		Assert.InRange(fps.CurrentFrameTime, 1100, 1400);

		// Frames slower than the rate are drawn one after another, never queued up.
		scene.FrameDelay = 100;
		// Each frame now sleeps 100 ms, so at most about 10 fit in a second whatever the target of
		// 60 asks, which gives the range of 6 to 11.
		fps.Fps = 60;
		Ui.Pump(300);
		scene.Frames = 0;
		Ui.Pump(1000);
		Assert.InRange(scene.Frames, 6, 11);

		form.Close();
		// Once the form closes the controller must be stopped, so no further frames are counted.
		int frames = scene.Frames;
		Ui.Pump(400);
		Assert.Equal(frames, scene.Frames);
	}

	class DesignSite : ISite
	{
		public IComponent Component { get; set; }
		public IContainer Container => null;
		public bool DesignMode => true;
		public string Name { get; set; }
		public object GetService(Type serviceType) => null;
	}

	[Fact]
	public void DesignModePaintsTheSettingsInsteadOfFrames()
	{
		var scene = new RecordingScene();
		var control = new GLSControl { RenderingScene = scene };
		// A site whose DesignMode is true makes the control behave as it does in the designer.
		control.Site = new DesignSite { Component = control };
		using (Ui.Host(control, 400, 300))
		using (var bitmap = new Bitmap(400, 300))
		{
			control.DrawToBitmap(bitmap, new Rectangle(0, 0, 400, 300));
			Assert.Equal(Color.DarkBlue.ToArgb(), bitmap.GetPixel(399, 299).ToArgb());
			int white = 0;
			for (int x = 200; x < 400; x++)
				for (int y = 0; y < 300; y++)
					if (bitmap.GetPixel(x, y).ToArgb() == Color.White.ToArgb())
						white++;
			Assert.True(white > 100, "the created settings are written at x = 200");
			Assert.Equal(0, scene.Frames);
		}
	}
}
