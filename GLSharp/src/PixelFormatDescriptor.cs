/*
 * Mirrors the Win32 PIXELFORMATDESCRIPTOR as a sequential class, so GDI can fill it, and lists the
 * descriptors of every pixel format of a device context by asking GDI for the count and then for
 * each format in turn.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using OpenTK.Platform.Windows;

namespace GLSharp
{
	/// <summary>
	/// PFD_* flags of a pixel format descriptor.
	/// </summary>
	[Flags]
	public enum PfdPixelFormat : uint
	{
		/// <summary>
		/// The underlying uint matches the 32-bit flags field of the native struct.
		/// </summary>
		DOUBLEBUFFER = 0x1,
		STEREO = 0x2,
		DRAW_TO_WINDOW = 0x4,
		SUPPORT_GDI = 0x10,
		SUPPORT_OPENGL = 0x20,
		GENERIC_FORMAT = 0x40,
		NEED_PALETTE = 0x80,
		NEED_SYSTEM_PALETTE = 0x100,
		GENERIC_ACCELERATED = 0x1000,
	}

	/// <summary>
	/// Byte-sized to match the one-byte pixel type field.
	/// </summary>
	public enum PfdPixelType : byte
	{
		RGBA = 0,
		COLORINDEX = 1,
	}

	/// <summary>
	/// The Win32 PIXELFORMATDESCRIPTOR, laid out as GDI takes it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class PixelFormatDescriptor
	{
		/// <summary>
		/// The fields sum to 40 bytes: 2 + 2 + 4 for size, version and flags, 20 single bytes, then
		/// 12 for the three masks; field order is the layout, so moving one shifts every member
		/// after it.
		/// </summary>
		ushort size = 40;
		ushort version = 1;
		PfdPixelFormat flags;
		PfdPixelType pixelType;
		byte colorBits, redBits, redShift, greenBits, greenShift, blueBits, blueShift, alphaBits, alphaShift;
		byte accumBits, accumRedBits, accumGreenBits, accumBlueBits, accumAlphaBits;
		byte depthBits, stencilBits, auxBuffers;
		byte layerType, reserved;
		/// <summary>
		/// Present for the layout only; no property exposes them.
		/// </summary>
		uint layerMask, visibleMask, damageMask;

		public PfdPixelFormat Flags { get { return flags; } set { flags = value; } }
		public PfdPixelType PixelType { get { return pixelType; } set { pixelType = value; } }
		public byte ColorBits { get { return colorBits; } set { colorBits = value; } }
		public byte RedBits { get { return redBits; } set { redBits = value; } }
		public byte RedShift { get { return redShift; } set { redShift = value; } }
		public byte GreenBits { get { return greenBits; } set { greenBits = value; } }
		public byte GreenShift { get { return greenShift; } set { greenShift = value; } }
		public byte BlueBits { get { return blueBits; } set { blueBits = value; } }
		public byte BlueShift { get { return blueShift; } set { blueShift = value; } }
		public byte AlphaBits { get { return alphaBits; } set { alphaBits = value; } }
		public byte AlphaShift { get { return alphaShift; } set { alphaShift = value; } }
		public byte AccumBits { get { return accumBits; } set { accumBits = value; } }
		public byte AccumRedBits { get { return accumRedBits; } set { accumRedBits = value; } }
		public byte AccumGreenBits { get { return accumGreenBits; } set { accumGreenBits = value; } }
		public byte AccumBlueBits { get { return accumBlueBits; } set { accumBlueBits = value; } }
		public byte AccumAlphaBits { get { return accumAlphaBits; } set { accumAlphaBits = value; } }
		public byte DepthBits { get { return depthBits; } set { depthBits = value; } }
		public byte StencilBits { get { return stencilBits; } set { stencilBits = value; } }
		public byte AuxBuffers { get { return auxBuffers; } set { auxBuffers = value; } }

		public bool DoubleBuffer
		{
			get { return (flags & PfdPixelFormat.DOUBLEBUFFER) != 0; }
		}

		/// <summary>
		/// The number of pixel formats of the device.
		/// </summary>
		public static int GetNumFormats(IntPtr hdc)
		{
			// Given a size of 0 and no buffer, DescribePixelFormat returns the device's highest
			// format index, which is the count.
			return Gdi32.DescribePixelFormat(hdc, 1, 0, null);
		}

		/// <summary>
		/// The descriptors of formats 1 to n of the device, in order.
		/// </summary>
		public static List<PixelFormatDescriptor> AllFormats(IntPtr hdc)
		{
			int num = GetNumFormats(hdc);
			List<PixelFormatDescriptor> formats = new List<PixelFormatDescriptor>(num);
			// Indexes start at 1, so formats[i - 1] describes format i.
			for (int i = 1; i <= num; i++)
			{
				PixelFormatDescriptor pfd = new PixelFormatDescriptor();
				// Marshal.SizeOf gives the 40 bytes of the layout, which bounds how much GDI
				// writes into pfd.
				Gdi32.DescribePixelFormat(hdc, i, (uint)Marshal.SizeOf(typeof(PixelFormatDescriptor)), pfd);
				formats.Add(pfd);
			}
			return formats;
		}
	}
}
