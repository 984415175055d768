using System;

using OpenTK.Platform.Windows;

using win32 = OpenTK.Platform.Windows.User32;

namespace GLSharp
{
	/// <summary>
	/// ジョイスティック。winmm のジョイスティック関数で状態を読み、イベントを捕捉する。
	/// </summary>
	public class Joystic
	{
		uint id;
		bool captured;
		win32.JOYINFOEX state;

		Joystic(uint id, win32.JOYINFOEX state)
		{
			this.id = id;
			this.state = state;
		}

		/// <summary>
		/// The number of joysticks the driver supports.
		/// </summary>
		public static int NumSupportedDevices
		{
			get { return (int)win32.joyGetNumDevs(); }
		}

		/// <summary>
		/// The joystick with the given ID, or null when it can't be read (result tells why).
		/// </summary>
		public static Joystic GetDevice(uint id, out win32.MmError result)
		{
			win32.JOYINFOEX info = NewInfo();
			result = win32.joyGetPosEx(id, ref info);
			return result == win32.MmError.NoError ? new Joystic(id, info) : null;
		}

		static win32.JOYINFOEX NewInfo()
		{
			win32.JOYINFOEX info = new win32.JOYINFOEX();
			info.dwSize = 52;
			info.dwFlags = win32.JOY_RETURNALL;
			return info;
		}

		public bool Captured
		{
			get { return captured; }
		}

		/// <summary>
		/// The last reading: axes, buttons and POV.
		/// </summary>
		public win32.JOYINFOEX State
		{
			get { return state; }
		}

		/// <summary>
		/// Has the joystick's changes sent to the window as MM_JOY* messages, polled every period
		/// milliseconds.
		/// </summary>
		public bool Capture(IntPtr hwnd, int period)
		{
			captured = win32.joySetCapture(hwnd, id, (uint)period, true) == win32.MmError.NoError;
			return captured;
		}

		public void ReleaseCapture()
		{
			if (captured)
				win32.joyReleaseCapture(id);
			captured = false;
		}

		/// <summary>
		/// Reads the joystick again into State.
		/// </summary>
		public win32.MmError GetState()
		{
			win32.JOYINFOEX info = NewInfo();
			win32.MmError result = win32.joyGetPosEx(id, ref info);
			if (result == win32.MmError.NoError)
				state = info;
			return result;
		}
	}

	public class JoysticEventArgs : EventArgs
	{
		win32.JOYINFOEX state;

		public JoysticEventArgs(win32.JOYINFOEX state)
		{
			this.state = state;
		}

		public win32.JOYINFOEX State
		{
			get { return state; }
		}
	}
}
