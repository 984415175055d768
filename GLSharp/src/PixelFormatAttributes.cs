/*
 * Keeps one pixel format as WGL_ARB_pixel_format attribute values, each typed property reading or
 * writing one slot of a shared int array. AllFormats fills an instance per format of a context's
 * device by querying the whole token table at once, and ToAttribList turns an instance back into
 * the list wglChoosePixelFormatARB takes.
 */
using System;
using System.Collections.Generic;

using OpenTK.Platform.Windows;

namespace GLSharp
{
	/// <summary>
	/// WGL_ACCELERATION_ARB values.
	/// </summary>
	public enum PFAAccelerationType
	{
		NoAcceleration = 0x2025,
		GenericAcceleration = 0x2026,
		FullAcceleration = 0x2027,
	}

	/// <summary>
	/// One pixel format as WGL_ARB_pixel_format attributes.
	/// </summary>
	public class PixelFormatAttributes
	{
		const int WGL_NUMBER_PIXEL_FORMATS_ARB = 0x2000;

		/// <summary>
		/// The WGL attribute of each slot of values, in the order the properties use them.
		/// </summary>
		static readonly int[] tokens =
		{
			0x2001, 0x2002, 0x2003, 0x2004, 0x2005, 0x2010, 0x2011, 0x2012,	// window .. stereo
			0x2014, 0x2015, 0x2017, 0x2019, 0x201B,							// color, red, green, blue, alpha
			0x201D, 0x201E, 0x201F, 0x2020, 0x2021,							// accum
			0x2022, 0x2023, 0x2024, 0x2041, 0x2042,							// depth, stencil, aux, samples
		};

		/// <summary>
		/// One value per token at the same index; every property below is a view on one slot, so
		/// tokens and properties must stay in step.
		/// </summary>
		int[] values = new int[tokens.Length];

		/// <summary>
		/// Kept apart from values, so it is neither queried nor put in the attribute list.
		/// </summary>
		public int PixelFormatIndex { get; set; }

		/// <summary>
		/// Boolean attributes are stored as 1 or 0, and any nonzero value reads as true.
		/// </summary>
		public bool DrawToWindow { get { return values[0] != 0; } set { values[0] = value ? 1 : 0; } }
		public bool DrawToBitmap { get { return values[1] != 0; } set { values[1] = value ? 1 : 0; } }
		/// <summary>
		/// A new instance holds 0 here, which is not one of the enum's named values.
		/// </summary>
		public PFAAccelerationType Acceleration { get { return (PFAAccelerationType)values[2]; } set { values[2] = (int)value; } }
		public bool NeedPalette { get { return values[3] != 0; } set { values[3] = value ? 1 : 0; } }
		public bool NeedSystemPalette { get { return values[4] != 0; } set { values[4] = value ? 1 : 0; } }
		public bool SupportOpengl { get { return values[5] != 0; } set { values[5] = value ? 1 : 0; } }
		public bool DoubleBuffer { get { return values[6] != 0; } set { values[6] = value ? 1 : 0; } }
		public bool Stereo { get { return values[7] != 0; } set { values[7] = value ? 1 : 0; } }
		public int ColorBits { get { return values[8]; } set { values[8] = value; } }
		public int RedBits { get { return values[9]; } set { values[9] = value; } }
		public int GreenBits { get { return values[10]; } set { values[10] = value; } }
		public int BlueBits { get { return values[11]; } set { values[11] = value; } }
		public int AlphaBits { get { return values[12]; } set { values[12] = value; } }
		public int AccumBits { get { return values[13]; } set { values[13] = value; } }
		public int AccumRedBits { get { return values[14]; } set { values[14] = value; } }
		public int AccumGreenBits { get { return values[15]; } set { values[15] = value; } }
		public int AccumBlueBits { get { return values[16]; } set { values[16] = value; } }
		public int AccumAlphaBits { get { return values[17]; } set { values[17] = value; } }
		public int DepthBits { get { return values[18]; } set { values[18] = value; } }
		public int StencilBits { get { return values[19]; } set { values[19] = value; } }
		public int AuxBuffers { get { return values[20]; } set { values[20] = value; } }
		public bool SampleBuffers { get { return values[21] != 0; } set { values[21] = value ? 1 : 0; } }
		public int Samples { get { return values[22]; } set { values[22] = value; } }

		/// <summary>
		/// The attribute list that wglChoosePixelFormatARB takes: pairs of attribute and value,
		/// ending with 0.
		/// </summary>
		internal int[] ToAttribList()
		{
			// With 23 tokens the list has 47 ints: pairs at indexes 0 and 1, 2 and 3, up to 44 and
			// 45, and index 46 left 0 as the terminator.
			int[] list = new int[tokens.Length * 2 + 1];
			for (int i = 0; i < tokens.Length; i++)
			{
				list[i * 2] = tokens[i];
				list[i * 2 + 1] = values[i];
			}
			return list;
		}

		/// <summary>
		/// Whether the driver answers WGL_ARB_pixel_format queries.
		/// </summary>
		public static bool IsSupported(RenderingContext context)
		{
			return Wgl.GetProc<Wgl.wglGetPixelFormatAttribivARB>() != null;
		}

		/// <summary>
		/// Every pixel format of the context's device, 1 to n.
		/// </summary>
		public static List<PixelFormatAttributes> AllFormats(RenderingContext context)
		{
			var query = Wgl.GetProc<Wgl.wglGetPixelFormatAttribivARB>();
			int[] num = new int[1];
			// The count is asked with format index 0 and layer 0; without the entry point or on
			// failure, a NotSupportedException is thrown.
			if (query == null || !query(context.HDC, 0, 0, 1, new int[] { WGL_NUMBER_PIXEL_FORMATS_ARB }, num))
				throw new NotSupportedException("wglGetPixelFormatAttribivARB is not available.");

			List<PixelFormatAttributes> formats = new List<PixelFormatAttributes>(num[0]);
			for (int i = 1; i <= num[0]; i++)
			{
				PixelFormatAttributes pfa = new PixelFormatAttributes();
				pfa.PixelFormatIndex = i;
				// One call reads every token straight into the new instance's slots; a format
				// whose query fails is left out, so if format 3 fails the list holds 1, 2, 4 and
				// formats[2].PixelFormatIndex is 4.
				if (query(context.HDC, i, 0, (uint)tokens.Length, tokens, pfa.values))
					formats.Add(pfa);
			}
			return formats;
		}
	}
}
