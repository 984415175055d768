using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Platform.Windows;

using wgl = OpenTK.Platform.Windows.Wgl;
using win32 = OpenTK.Platform.Windows.User32;

namespace GLSharp
{
	/// <summary>
	/// A WGL rendering context on a window, with OpenTK's GL entry points loaded for it.
	/// </summary>
	public class RenderingContext : IDisposable
	{
		const int WGL_CONTEXT_MAJOR_VERSION_ARB = 0x2091;
		const int WGL_CONTEXT_MINOR_VERSION_ARB = 0x2092;
		const int WGL_CONTEXT_FLAGS_ARB = 0x2094;
		const int WGL_CONTEXT_PROFILE_MASK_ARB = 0x9126;

		/// <summary>
		/// The contexts of this library by their handle, so the current one can be told.
		/// </summary>
		static Dictionary<IntPtr, RenderingContext> contexts = new Dictionary<IntPtr, RenderingContext>();

		IntPtr hwnd;
		IntPtr hdc;
		IntPtr hglrc;
		int formatIndex;
		GraphicsModeInfo graphicsMode;
		ContextAttribs attributes;
		GraphicsContext glContext;
		GLResourceGarbageCan garbages = new GLResourceGarbageCan();
		wgl.wglSwapIntervalEXT swapInterval;
		wgl.wglGetSwapIntervalEXT getSwapInterval;

		[DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
		static extern IntPtr GetModuleHandle(string lpModuleName);

		[DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true)]
		static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

		public RenderingContext(Control control)
			: this(control, new GraphicsModeInfo(), null, null)
		{
		}

		/// <summary>
		/// Sets the pixel format of the window, creates the context and leaves it current.
		/// </summary>
		public RenderingContext(IWin32Window window, GraphicsModeInfo format, ContextAttribs attribs, RenderingContext sharedContext)
		{
			hwnd = window.Handle;
			hdc = win32.GetDC(hwnd);
			PixelFormatDescriptor pfd = format.ToPfd();

			// The ARB choice needs a current context, so a throwaway one is made on another window:
			// the pixel format of this one can be set only once.
			if (format.MultiSample)
			{
				using (var control = new Control())
				using (new RenderingContext(control))
				{
					var choose = wgl.GetProc<wgl.wglChoosePixelFormatARB>();
					int[] found = new int[1];
					uint count;
					if (choose != null && choose(hdc, format.ToPfa().ToAttribList(), null, 1, found, out count) && count > 0)
						formatIndex = found[0];
				}
			}
			if (formatIndex == 0)
				formatIndex = Gdi32.ChoosePixelFormat(hdc, pfd);
			if (formatIndex == 0 || !Gdi32.SetPixelFormat(hdc, formatIndex, pfd))
				throw new GraphicsContextException("No pixel format could be set on the window.");

			hglrc = wgl.wglCreateContext(hdc);
			if (hglrc == IntPtr.Zero)
				throw new GraphicsContextException("wglCreateContext failed.");

			bool arb = false;
			if (attribs != null)
			{
				wgl.wglMakeCurrent(hdc, hglrc);
				var create = wgl.GetProc<wgl.wglCreateContextAttribsARB>();
				IntPtr share = sharedContext == null ? IntPtr.Zero : sharedContext.hglrc;
				// With the default profile the list ends before the profile mask.
				IntPtr created = create == null ? IntPtr.Zero : create(hdc, share, new int[] {
					WGL_CONTEXT_MAJOR_VERSION_ARB, attribs.VersionMajor,
					WGL_CONTEXT_MINOR_VERSION_ARB, attribs.VersionMinor,
					WGL_CONTEXT_FLAGS_ARB, (int)attribs.Flags,
					attribs.Profiles == wgl.ContextAttribProfileMask.Default ? 0 : WGL_CONTEXT_PROFILE_MASK_ARB, (int)attribs.Profiles,
					0 });
				wgl.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
				if (created != IntPtr.Zero)
				{
					wgl.wglDeleteContext(hglrc);
					hglrc = created;
					arb = true;
				}
			}
			if (sharedContext != null && !arb)
				wgl.wglShareLists(sharedContext.hglrc, hglrc);

			wgl.wglMakeCurrent(hdc, hglrc);
			lock (contexts)
				contexts[hglrc] = this;
			glContext = new GraphicsContext(new ContextHandle(hglrc), GetAddress,
				() => new ContextHandle(wgl.wglGetCurrentContext()));
			glContext.LoadAll();

			string[] version = GL.GetString(StringName.Version).Split(' ')[0].Split('.');
			attributes = new ContextAttribs(int.Parse(version[0]), int.Parse(version[1]),
				arb ? attribs.Flags : wgl.ContextAttribFlag.None,
				arb ? attribs.Profiles : wgl.ContextAttribProfileMask.Default);
			swapInterval = wgl.GetProc<wgl.wglSwapIntervalEXT>();
			getSwapInterval = wgl.GetProc<wgl.wglGetSwapIntervalEXT>();
		}

		/// <summary>
		/// wglGetProcAddress gives extension and newer functions; OpenGL 1.1's own come from
		/// opengl32.dll's exports.
		/// </summary>
		static IntPtr GetAddress(string function)
		{
			IntPtr address = wgl.wglGetProcAddress(function);
			if (address == IntPtr.Zero)
				address = GetProcAddress(GetModuleHandle("opengl32.dll"), function);
			return address;
		}

		public IntPtr HDC
		{
			get { return hdc; }
		}

		/// <summary>
		/// The pixel format that was set on the window.
		/// </summary>
		public GraphicsModeInfo GraphicsMode
		{
			get
			{
				if (graphicsMode == null)
				{
					foreach (GraphicsModeInfo info in GraphicsModeInfo.AllGraphicsMode(this))
					{
						if (info.FormatIndex == formatIndex)
						{
							graphicsMode = info;
							break;
						}
					}
				}
				return graphicsMode;
			}
		}

		/// <summary>
		/// The attributes of the created context: its version, and the flags and profile that were
		/// requested when they could be.
		/// </summary>
		public ContextAttribs Attributes
		{
			get { return attributes; }
		}

		public bool SwapControlSupported
		{
			get { return swapInterval != null && getSwapInterval != null; }
		}

		/// <summary>
		/// The swap interval of the context; 0, and setting it ignored, when swap control is not
		/// supported.
		/// </summary>
		public int SwapInterval
		{
			get { return SwapControlSupported ? getSwapInterval() : 0; }
			set
			{
				if (SwapControlSupported)
					swapInterval(value);
			}
		}

		/// <summary>
		/// ごみ箱。コンテキストがカレントになったときに中身が破棄される。
		/// </summary>
		public IGLResourceGarbageCan ResourceGarbages
		{
			get { return garbages; }
		}

		/// <summary>
		/// Makes this context current on the calling thread, then destroys the garbage in its can.
		/// </summary>
		public void MakeCurrent()
		{
			wgl.wglMakeCurrent(hdc, hglrc);
			if (garbages.Garbages.Count > 0)
			{
				List<IGLResource> list = new List<IGLResource>(garbages.Garbages);
				garbages.Garbages.Clear();
				foreach (IGLResource garbage in list)
					garbage.Dispose();
			}
		}

		public void SwapBuffers()
		{
			Gdi32.SwapBuffers(hdc);
		}

		/// <summary>
		/// The context current on the calling thread, or null when it is none of this library's.
		/// </summary>
		public static RenderingContext GetCurrentContext()
		{
			IntPtr current = wgl.wglGetCurrentContext();
			RenderingContext context;
			lock (contexts)
				return contexts.TryGetValue(current, out context) ? context : null;
		}

		public void Dispose()
		{
			if (hglrc == IntPtr.Zero)
				return;
			MakeCurrent();
			garbages.Enabled = false;
			wgl.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
			glContext.Dispose();
			wgl.wglDeleteContext(hglrc);
			win32.ReleaseDC(hwnd, hdc);
			lock (contexts)
				contexts.Remove(hglrc);
			hglrc = IntPtr.Zero;
		}
	}
}
