/*
 * Drives the Windows Forms message loop for tests, hosts controls in shown forms, invokes
 * protected event methods by reflection and reads pixels from the screen. RecordingScene is a
 * Scene that clears to a chosen colour, counts frames and logs each callback name in Calls. Tests
 * host a control, pump until a logged name appears, then check Calls, Frames or a screen pixel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GLSharp;
using OpenTK.Graphics.OpenGL;

static class Ui
{
	/// <summary>Runs the message loop until the condition holds or the time is up.</summary>
	public static bool PumpUntil(Func<bool> done, int ms = 3000)
	{
		var watch = Stopwatch.StartNew();
		while (!done() && watch.ElapsedMilliseconds < ms)
		{
			Application.DoEvents();
			// The short sleep keeps the wait from spinning a core while messages are still handled
			// every few milliseconds.
			Thread.Sleep(5);
		}
		// The condition is checked once more so that one met on the last pass still counts as
		// success.
		return done();
	}

	/// <summary>
	/// The condition never holds, so this always runs the loop for the full time.
	/// </summary>
	public static void Pump(int ms) => PumpUntil(() => false, ms);

	/// <summary>Calls a protected On* method of a control, as its window messages do.</summary>
	public static void Raise(Control control, string method, EventArgs e) =>
		control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null)
			.Invoke(control, new object[] { e });

	public static T Field<T>(object target, string name)
	{
		// Walks up from the runtime type through its base types, since private fields are only
		// found on the type that declares them.
		for (var type = target.GetType(); ; type = type.BaseType)
		{
			var field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
			if (field != null)
				return (T)field.GetValue(target);
		}
	}

	public static Form Host(Control control, int width = 160, int height = 120)
	{
		var form = new Form { ClientSize = new Size(width, height), StartPosition = FormStartPosition.Manual };
		// Docking to fill makes the control take up the form's whole client area.
		control.Dock = DockStyle.Fill;
		form.Controls.Add(control);
		form.Show();
		// Pumping lets the form handle the messages that create its window and paint it for the
		// first time before the test goes on.
		Pump(200);
		return form;
	}

	/// <summary>A screenshot of the control's area of the screen.</summary>
	public static Bitmap Shot(Control control)
	{
		var bitmap = new Bitmap(control.ClientSize.Width, control.ClientSize.Height);
		using (var g = Graphics.FromImage(bitmap))
			g.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, bitmap.Size);
		return bitmap;
	}

	public static Color Pixel(Control control, int x, int y)
	{
		using (var shot = Shot(control))
			return Color.FromArgb(shot.GetPixel(x, y).ToArgb() | unchecked((int)0xFF000000));
	}
}

/// <summary>A scene that clears to a colour and records what the control calls.</summary>
class RecordingScene : Scene
{
	public readonly List<string> Calls = new List<string>();
	public Color Background = Color.Red;
	/// <summary>
	/// Frames counts RenderScene calls and tests may reset it; FrameDelay is a sleep in
	/// milliseconds added to every frame.
	/// </summary>
	public int Frames;
	public int FrameDelay;
	public bool CurrentWhenSet;
	public readonly List<JoysticEventArgs> Joystic = new List<JoysticEventArgs>();

	protected override void OnSetToRenderingControl(EventArgs e)
	{
		Calls.Add("Set");
		// True only if the control's context is already current when Set is logged.
		CurrentWhenSet = Context != null && RenderingContext.GetCurrentContext() == Context;
	}

	protected override void OnPreRemovedFromRenderingControl(EventArgs e) => Calls.Add("Removed");

	public override void OnPreRenderingContextDestruction(EventArgs e)
	{
		Calls.Add("Destruction");
		base.OnPreRenderingContextDestruction(e);
	}

	protected override void RenderScene()
	{
		Frames++;
		Thread.Sleep(FrameDelay);
		GL.ClearColor(Background);
		GL.Clear(ClearBufferMask.ColorBufferBit);
	}

	public override void OnClientSizeChanged() => Calls.Add("Size");
	public override void OnMouseClick(MouseEventArgs e) => Calls.Add("MouseClick");
	public override void OnMouseDoubleClick(MouseEventArgs e) => Calls.Add("MouseDoubleClick");
	public override void OnMouseUp(MouseEventArgs e) => Calls.Add("MouseUp");
	public override void OnMouseDown(MouseEventArgs e) => Calls.Add("MouseDown");
	public override void OnMouseMove(MouseEventArgs e) => Calls.Add("MouseMove");
	public override void OnMouseWheel(MouseEventArgs e) => Calls.Add("MouseWheel");
	public override void OnMouseEnter(EventArgs e) => Calls.Add("MouseEnter");
	public override void OnMouseLeave(EventArgs e) => Calls.Add("MouseLeave");
	public override void OnMouseHover(EventArgs e) => Calls.Add("MouseHover");
	public override void OnKeyDown(KeyEventArgs e) => Calls.Add("KeyDown");
	public override void OnKeyUp(KeyEventArgs e) => Calls.Add("KeyUp");
	public override void OnKeyPress(KeyPressEventArgs e) => Calls.Add("KeyPress");
	public override void OnGotFocus(EventArgs e) => Calls.Add("GotFocus");
	public override void OnLostFocus(EventArgs e) => Calls.Add("LostFocus");
	public override void OnDragEnter(DragEventArgs e) => Calls.Add("DragEnter");
	public override void OnDragDrop(DragEventArgs e) => Calls.Add("DragDrop");
	public override void OnDragLeave(EventArgs e) => Calls.Add("DragLeave");
	public override void OnJoysticXYMoved(JoysticEventArgs e) { Calls.Add("JoyXY"); Joystic.Add(e); }
	public override void OnJoysticZMoved(JoysticEventArgs e) { Calls.Add("JoyZ"); Joystic.Add(e); }
	public override void OnJoysticButtonDown(JoysticEventArgs e) { Calls.Add("JoyDown"); Joystic.Add(e); }
	public override void OnJoysticButtonUp(JoysticEventArgs e) { Calls.Add("JoyUp"); Joystic.Add(e); }
}
