using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace GLSharp
{
	/// <summary>
	/// Decides when a scene's control is repainted.
	/// </summary>
	public abstract class FrameController
	{
		/// <summary>
		/// The scene whose control is repainted; set by Scene.FrameController.
		/// </summary>
		public Scene Scene { get; internal set; }

		/// <summary>
		/// Stops the frames. It only signals, and never waits for a frame in progress.
		/// </summary>
		public abstract void Stop();
	}

	/// <summary>
	/// Repaints the scene's control Fps times a second on a background thread, one frame at a time.
	/// </summary>
	public class FpsController : FrameController
	{
		double fps = 60;
		FpstAccuracy accuracy = FpstAccuracy.Middle;
		Stopwatch watch = new Stopwatch();
		double currentFrameTime;

		/// <summary>
		/// Each start and stop opens a new run; a thread ends when its run is no longer current.
		/// </summary>
		int run;

		public double Fps
		{
			get { return fps; }
			set { fps = value; }
		}

		/// <summary>
		/// How the wait for the next frame is done: Low sleeps once, Middle sleeps 1 ms at a time,
		/// High yields, Heavy spins.
		/// </summary>
		public FpstAccuracy Accuracy
		{
			get { return accuracy; }
			set { accuracy = value; }
		}

		/// <summary>
		/// Milliseconds from StartAsync to the current frame.
		/// </summary>
		public double CurrentFrameTime
		{
			get { return currentFrameTime; }
		}

		public void StartAsync()
		{
			int myRun = Interlocked.Increment(ref run);
			watch.Reset();
			watch.Start();
			Thread thread = new Thread(() => Run(myRun));
			thread.IsBackground = true;
			thread.Start();
		}

		public override void Stop()
		{
			Interlocked.Increment(ref run);
		}

		void Run(int myRun)
		{
			double next = 0;
			while (myRun == Volatile.Read(ref run))
			{
				next += 1000.0 / fps;
				Wait(next);
				if (myRun != Volatile.Read(ref run))
					break;
				currentFrameTime = watch.Elapsed.TotalMilliseconds;
				Control control = Scene == null ? null : Scene.RenderingControl;
				try
				{
					// Invoke returns when the frame is drawn, so frames never queue up.
					if (control != null)
						control.Invoke((MethodInvoker)control.Refresh);
				}
				catch (InvalidOperationException)
				{
					// The control has no window (yet or any more): no frame this time.
				}
				double now = watch.Elapsed.TotalMilliseconds;
				if (now > next)
					next = now;
			}
		}

		void Wait(double until)
		{
			switch (accuracy)
			{
			case FpstAccuracy.Low:
				int ms = (int)(until - watch.Elapsed.TotalMilliseconds);
				if (ms > 0)
					Thread.Sleep(ms);
				break;
			case FpstAccuracy.Middle:
				while (watch.Elapsed.TotalMilliseconds < until)
					Thread.Sleep(1);
				break;
			case FpstAccuracy.High:
				while (watch.Elapsed.TotalMilliseconds < until)
					Thread.Sleep(0);
				break;
			default:
				while (watch.Elapsed.TotalMilliseconds < until)
				{
				}
				break;
			}
		}
	}
}
