/*
 * Declares the native Windows calls the library uses: opengl32 functions to create, share, switch
 * and delete GL contexts, user32 device contexts, winmm joystick polling and capture, and gdi32
 * pixel format selection and buffer swapping. Extension functions such as
 * wglCreateContextAttribsARB are not exported directly, so they are declared as delegate types and
 * resolved at run time by GetProc. The enums and the struct mirror the values and memory layout
 * these functions read and write.
 */
using System;
using System.Runtime.InteropServices;

namespace OpenTK.Platform.Windows
{
	/// <summary>
	/// WGL: opengl32.dll's context functions, and the ARB/EXT functions got through
	/// wglGetProcAddress.
	/// </summary>
	public static class Wgl
	{
		/// <summary>
		/// WGL_CONTEXT_FLAGS_ARB bits.
		/// </summary>
		[Flags]
		public enum ContextAttribFlag
		{
			/// <summary>
			/// The bits combine, so Debug | ForwardCompatible gives 3.
			/// </summary>
			None = 0,
			Debug = 1,
			ForwardCompatible = 2,
		}

		/// <summary>
		/// WGL_CONTEXT_PROFILE_MASK_ARB bits.
		/// </summary>
		public enum ContextAttribProfileMask
		{
			Default = 0,
			CoreProfile = 1,
			CompatibilityProfile = 2,
		}

		[DllImport("opengl32.dll", SetLastError = true)]
		public static extern IntPtr wglCreateContext(IntPtr hdc);

		[DllImport("opengl32.dll", SetLastError = true)]
		public static extern bool wglDeleteContext(IntPtr hglrc);

		[DllImport("opengl32.dll", SetLastError = true)]
		public static extern bool wglMakeCurrent(IntPtr hdc, IntPtr hglrc);

		[DllImport("opengl32.dll")]
		public static extern IntPtr wglGetCurrentContext();

		[DllImport("opengl32.dll", CharSet = CharSet.Ansi)]
		public static extern IntPtr wglGetProcAddress(string name);

		[DllImport("opengl32.dll", SetLastError = true)]
		public static extern bool wglShareLists(IntPtr hglrc1, IntPtr hglrc2);

		/// <summary>
		/// Each delegate is named exactly like the driver function, because GetProc looks functions
		/// up by the type's Name.
		/// </summary>
		public delegate IntPtr wglCreateContextAttribsARB(IntPtr hdc, IntPtr hShareContext, int[] attribList);

		public delegate bool wglGetPixelFormatAttribivARB(IntPtr hdc, int iPixelFormat, int iLayerPlane,
			uint nAttributes, int[] piAttributes, [Out] int[] piValues);

		public delegate bool wglChoosePixelFormatARB(IntPtr hdc, int[] piAttribIList, float[] pfAttribFList,
			uint nMaxFormats, [Out] int[] piFormats, out uint nNumFormats);

		public delegate bool wglSwapIntervalEXT(int interval);

		public delegate int wglGetSwapIntervalEXT();

		/// <summary>
		/// The driver's function named as the delegate type, or null when the driver lacks it.
		/// Needs a current context.
		/// </summary>
		internal static T GetProc<T>() where T : class
		{
			IntPtr address = wglGetProcAddress(typeof(T).Name);
			if (address == IntPtr.Zero)
				return null;
			// The cast goes through object because C# has no direct conversion from Delegate to
			// the type parameter T.
			return (T)(object)Marshal.GetDelegateForFunctionPointer(address, typeof(T));
		}
	}

	/// <summary>
	/// user32.dll's device contexts and winmm.dll's joystick functions.
	/// </summary>
	public static class User32
	{
		/// <summary>
		/// Joystick ids as winmm numbers them: the first device is 0, the second is 1.
		/// </summary>
		public const uint JOYSTICKID1 = 0;
		public const uint JOYSTICKID2 = 1;

		/// <summary>
		/// MMRESULT codes that the joystick functions return.
		/// </summary>
		public enum MmError : uint
		{
			NoError = 0,
			JoyErrParms = 165,
			JoyErrNoCanDo = 166,
			JoyErrUnplugged = 167,
		}

		/// <summary>
		/// MM_JOY* window messages sent to a window that captured a joystick.
		/// </summary>
		public enum JoysticEventMessage
		{
			/// <summary>
			/// Messages a captured joystick posts to its window; each device has its own move,
			/// Z-move, button-down and button-up message.
			/// </summary>
			Joy1Move = 0x3A0,
			Joy2Move = 0x3A1,
			Joy1ZMove = 0x3A2,
			Joy2ZMove = 0x3A3,
			Joy1ButtonDown = 0x3B5,
			Joy2ButtonDown = 0x3B6,
			Joy1ButtonUp = 0x3B7,
			Joy2ButtonUp = 0x3B8,
		}

		/// <summary>
		/// JOY_RETURNALL for JOYINFOEX.dwFlags.
		/// </summary>
		public const uint JOY_RETURNALL = 0xFF;

		[StructLayout(LayoutKind.Sequential)]
		public struct JOYINFOEX
		{
			/// <summary>
			/// dwSize must hold the struct's size and dwFlags must name the fields to fill, such as
			/// JOY_RETURNALL, before joyGetPosEx is called. Sequential layout keeps the thirteen
			/// uint fields in native order.
			/// </summary>
			public uint dwSize;
			public uint dwFlags;
			public uint dwXpos;
			public uint dwYpos;
			public uint dwZpos;
			public uint dwRpos;
			public uint dwUpos;
			public uint dwVpos;
			public uint dwButtons;
			public uint dwButtonNumber;
			public uint dwPOV;
			public uint dwReserved1;
			public uint dwReserved2;
		}

		[DllImport("user32.dll")]
		public static extern IntPtr GetDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport("winmm.dll")]
		public static extern uint joyGetNumDevs();

		/// <summary>
		/// Fills the passed JOYINFOEX in place through ref; JoyErrUnplugged reports a device that
		/// is not connected.
		/// </summary>
		[DllImport("winmm.dll")]
		public static extern MmError joyGetPosEx(uint uJoyID, ref JOYINFOEX pji);

		/// <summary>
		/// Asks winmm to post the joystick messages to hwnd, polling every uPeriod milliseconds;
		/// with fChanged true, messages come only when the state changes.
		/// </summary>
		[DllImport("winmm.dll")]
		public static extern MmError joySetCapture(IntPtr hwnd, uint uJoyID, uint uPeriod, bool fChanged);

		[DllImport("winmm.dll")]
		public static extern MmError joyReleaseCapture(uint uJoyID);
	}

	/// <summary>
	/// gdi32.dll's pixel format functions.
	/// </summary>
	public static class Gdi32
	{
		[DllImport("gdi32.dll", SetLastError = true)]
		public static extern int ChoosePixelFormat(IntPtr hdc, GLSharp.PixelFormatDescriptor ppfd);

		[DllImport("gdi32.dll", SetLastError = true)]
		public static extern bool SetPixelFormat(IntPtr hdc, int iPixelFormat, GLSharp.PixelFormatDescriptor ppfd);

		/// <summary>
		/// In and Out make the marshaller copy the descriptor the function fills back into the
		/// passed object.
		/// </summary>
		[DllImport("gdi32.dll", SetLastError = true)]
		public static extern int DescribePixelFormat(IntPtr hdc, int iPixelFormat, uint nBytes,
			[In, Out] GLSharp.PixelFormatDescriptor ppfd);

		[DllImport("gdi32.dll")]
		public static extern bool SwapBuffers(IntPtr hdc);
	}
}
