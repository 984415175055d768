/*
 * Describes one OpenGL pixel format as an object that the Windows Forms designer can edit and that
 * can be serialized. It holds color and accumulation channel layouts (nested ColorFormatInfo),
 * depth, stencil, multisampling, double buffering, stereo, aux buffers, system palette and
 * acceleration. Instances convert to an OpenTK GraphicsMode, a PixelFormatDescriptor or a
 * PixelFormatAttributes, and are built back from whichever of the last two a RenderingContext can
 * enumerate. GetMaxFormatParams folds every enumerated format into one aggregate of the largest
 * values, and the parameterless overload caches it in a static field and hands out clones.
 */
namespace GLSharp
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Xml.Serialization;

	using OpenTK.Graphics;

	/// <summary>
	/// Designer attributes let the property grid expand this object into its individual properties.
	/// IEquatable compares every setting except the pixel format index.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class GraphicsModeInfo: IEquatable<GraphicsModeInfo>
	{
		#region Constructor

		/// <summary>
		/// Starts as 32-bit RGBA color, 16 depth bits, no stencil and double buffered. The
		/// accumulation format comes from ColorFormatInfo's parameterless constructor, so it is
		/// 8,8,8,8 rather than the 0,0,0,0 of the field initializer. Samples is set to 0 here,
		/// while the other constructors store at least 1.
		/// </summary>
		public GraphicsModeInfo()
		{
			colorBits = new ColorFormatInfo(8, 8, 8, 8);
			depthBits = 16;
			stencilBits = 0;
			accumBits = new ColorFormatInfo();
			samples = 0;
			doubleBuffer = true;
			stereo = false;
			auxBuffers = 0;
		}
		/// <summary>
		/// Leaves systemPalette false, auxBuffers 0 and acceleration Full from the field
		/// initializers.
		/// </summary>
		public GraphicsModeInfo(int index, ColorFormatInfo color, int depth, int stencil,
			ColorFormatInfo accum, int samples, bool doubleBuffer, bool stereo)
		{
			this.formatIndex = index;
			this.colorBits = color;
			this.depthBits = depth;
			this.stencilBits = stencil;
			this.accumBits = accum;
			// Any sample count below 2 means no multisampling and is stored as 1. For example, 0
			// or 1 gives (false, 1) and 4 gives (true, 4).
			this.multiSample = (samples < 2) ? false : true;
			this.samples = (samples < 2) ? 1 : samples;
			this.doubleBuffer = doubleBuffer;
			this.stereo = stereo;
		}
		internal GraphicsModeInfo(int index, ColorFormatInfo color, int depth, int stencil,
			ColorFormatInfo accum, int samples, bool doubleBuffer, bool stereo,
			bool systemPalette, int auxBuffers, AccelerationMode acceleration)
		{
			this.formatIndex = index;
			this.colorBits = color;
			this.depthBits = depth;
			this.stencilBits = stencil;
			this.accumBits = accum;
			this.multiSample = (samples < 2) ? false : true;
			this.samples = (samples < 2) ? 1 : samples;
			this.doubleBuffer = doubleBuffer;
			this.stereo = stereo;
			// A system palette only applies to indexed color, so the flag is dropped for RGBA
			// formats.
			this.systemPalette = color.Indexed ? systemPalette : false;
			this.auxBuffers = auxBuffers;
			this.acceleration = acceleration;
		}

		#endregion

		#region Public method

		/// <summary>
		/// Only color, depth, stencil, samples, accumulation, buffer count (2 when double buffered,
		/// else 1) and stereo reach OpenTK. Format index, aux buffers, system palette and
		/// acceleration are not passed.
		/// </summary>
		public GraphicsMode CreateGraphicsMode()
		{
			GraphicsMode mode = new GraphicsMode(
				this.colorBits.ToColorFormat(),
				this.depthBits,
				this.stencilBits,
				this.samples,
				this.accumBits.ToColorFormat(),
				this.doubleBuffer ? 2 : 1,
				this.stereo
			);

			return (mode);
		}
		/// <summary>
		/// Builds a multi-line report, each line ending in CRLF, such as for a diagnostics dialog.
		/// </summary>
		public override string ToString()
		{
			string str;
			if (this.colorBits.Indexed && this.systemPalette)
			{
				str = this.colorBits.ToString() + " (SystemPalette)";
			}
			else
			{
				str = this.colorBits.ToString();
			}

			string multiStr;
			// Multisampling prints as "True, 4" when enabled and as just "False" otherwise, so the
			// sample count only appears when it is meaningful.
			if (this.multiSample)
			{
				multiStr = (true).ToString() + ", " + this.samples.ToString();
			}
			else
			{
				multiStr = (false).ToString();
			}

			return (string.Format(
				"Pixel Format Index : {0}\r\n" +
				"Color Format : {1}\r\n" +
				"Depth Bits : {2}\r\n" +
				"Stencil Bits : {3}\r\n" +
				"Accum Bits : {4}\r\n" +
				"Double Buffer : {5}\r\n" +
				"Multisampling : {6}\r\n" +
				"Aux Buffers : {7}\r\n" +
				"Stereo Buffer : {8}\r\n" +
				"Acceleration : {9}\r\n",
				this.formatIndex.ToString(), str, this.depthBits.ToString(), this.stencilBits.ToString(),
				this.accumBits.ToString(), this.doubleBuffer.ToString(), multiStr,
				this.auxBuffers.ToString(), this.stereo.ToString(), this.acceleration.ToString()
			));
		}
		/// <summary>
		/// formatIndex is left out, so the same settings found at two different indices compare
		/// equal.
		/// </summary>
		public bool Equals(GraphicsModeInfo other)
		{
			return (
				this.acceleration == other.acceleration &&
				this.accumBits.Equals(other.accumBits) && this.auxBuffers == other.auxBuffers &&
				this.colorBits.Equals(other.colorBits) && this.depthBits == other.depthBits &&
				this.doubleBuffer == other.doubleBuffer && this.multiSample == other.multiSample &&
				this.samples == other.samples && this.stencilBits == other.stencilBits &&
				this.stereo == other.stereo && this.systemPalette == other.systemPalette
			);
		}
		/// <summary>
		/// Goes through the internal constructor, so multiSample is recomputed from samples rather
		/// than copied. Samples set to 1 with MultiSample true comes back as MultiSample false. The
		/// color clones carry the indexed flag and channel bits, but their shift values start at
		/// zero.
		/// </summary>
		public GraphicsModeInfo Clone()
		{
			return (new GraphicsModeInfo(
				this.formatIndex, this.colorBits.Clone(), this.depthBits, this.stencilBits,
				this.accumBits.Clone(), this.samples, this.doubleBuffer, this.stereo,
				this.systemPalette, this.auxBuffers, this.acceleration
			));
		}
		/// <summary>
		/// Fills a GDI pixel format descriptor. Window drawing, GDI and OpenGL support are
		/// requested in every case.
		/// </summary>
		public PixelFormatDescriptor ToPfd()
		{
			PixelFormatDescriptor pfd = new PixelFormatDescriptor();
			/* 表示の指定 */
			PfdPixelFormat flag = PfdPixelFormat.DRAW_TO_WINDOW | PfdPixelFormat.SUPPORT_GDI | PfdPixelFormat.SUPPORT_OPENGL;

			if (this.doubleBuffer)
			{
				flag |= PfdPixelFormat.DOUBLEBUFFER;
			}
			if (this.stereo)
			{
				flag |= PfdPixelFormat.STEREO;
			}
			// AccelerationMode.No maps to GENERIC_FORMAT. Both Generic and Full map to
			// GENERIC_ACCELERATED.
			if (this.acceleration == AccelerationMode.No)
			{
				flag |= PfdPixelFormat.GENERIC_FORMAT;
			}
			else
			{
				flag |= PfdPixelFormat.GENERIC_ACCELERATED;
			}
			if (this.colorBits.Indexed)
			{
				flag |= PfdPixelFormat.NEED_PALETTE;
			}
			// NEED_SYSTEM_PALETTE is only added on top of NEED_PALETTE, mirroring the constructor
			// rule that system palette implies indexed color.
			if (this.colorBits.Indexed && this.systemPalette)
			{
				flag |= PfdPixelFormat.NEED_SYSTEM_PALETTE;
			}
			pfd.Flags = flag;
			pfd.PixelType = this.colorBits.Indexed ? PfdPixelType.COLORINDEX : PfdPixelType.RGBA;
			/* カラー情報 */
			pfd.ColorBits = (byte)this.colorBits.ColorBits;
			pfd.RedBits = this.colorBits.RedBits;
			pfd.RedShift = this.colorBits.RedShift;
			pfd.GreenBits = this.colorBits.GreenBits;
			pfd.GreenShift = this.colorBits.GreenShift;
			pfd.BlueBits = this.colorBits.BlueBits;
			pfd.BlueShift = this.colorBits.BlueShift;
			pfd.AlphaBits = this.colorBits.AlphaBits;
			pfd.AlphaShift = this.colorBits.AlphaShift;
			/* アキュームレーションの情報 */
			pfd.AccumBits = (byte)this.accumBits.ColorBits;
			pfd.AccumRedBits = this.accumBits.RedBits;
			pfd.AccumGreenBits = this.accumBits.GreenBits;
			pfd.AccumBlueBits = this.accumBits.BlueBits;
			pfd.AccumAlphaBits = this.accumBits.AlphaBits;
			pfd.StencilBits = (byte)this.stencilBits;
			pfd.DepthBits = (byte)this.depthBits;
			pfd.AuxBuffers = (byte)this.auxBuffers;

			return (pfd);
		}
		/// <summary>
		/// Fills the attribute form used when the context supports attribute-based pixel format
		/// queries. Unlike the descriptor, this carries the format index and the sample settings.
		/// </summary>
		public PixelFormatAttributes ToPfa()
		{
			PixelFormatAttributes pfa = new PixelFormatAttributes();

			pfa.PixelFormatIndex = formatIndex;
			pfa.SupportOpengl = true;
			pfa.DrawToWindow = true;
			pfa.DrawToBitmap = false;
			pfa.RedBits = this.colorBits.RedBits;
			pfa.GreenBits = this.colorBits.GreenBits;
			pfa.BlueBits = this.colorBits.BlueBits;
			pfa.AlphaBits = this.colorBits.AlphaBits;
			// The attribute color count excludes alpha. For example, 8,8,8,8 gives 32 - 8 = 24.
			// PfaToFormatInfo adds the alpha back for palette formats.
			pfa.ColorBits = this.colorBits.ColorBits - this.colorBits.AlphaBits;
			pfa.NeedPalette = this.colorBits.Indexed;
			pfa.NeedSystemPalette = this.systemPalette;
			pfa.AccumRedBits = this.accumBits.RedBits;
			pfa.AccumGreenBits = this.accumBits.GreenBits;
			pfa.AccumBlueBits = this.accumBits.BlueBits;
			pfa.AccumAlphaBits = this.accumBits.AlphaBits;
			pfa.AccumBits = this.accumBits.ColorBits;
			pfa.DoubleBuffer = this.doubleBuffer;
			pfa.DepthBits = this.depthBits;
			pfa.StencilBits = this.stencilBits;
			pfa.Stereo = this.stereo;
			pfa.AuxBuffers = this.auxBuffers;
			pfa.SampleBuffers = this.multiSample;
			pfa.Samples = this.samples;
			// Any acceleration value other than No or Generic is sent as full acceleration.
			switch (this.Acceleration)
			{
			case (AccelerationMode.No):
				pfa.Acceleration = PFAAccelerationType.NoAcceleration;
				break;
			case (AccelerationMode.Generic):
				pfa.Acceleration = PFAAccelerationType.GenericAcceleration;
				break;
			default:
				pfa.Acceleration = PFAAccelerationType.FullAcceleration;
				break;
			}

			return (pfa);
		}

		#endregion

		#region Enumerate

		/// <summary>
		/// Because this is an iterator, the null check and the choice of query path only run once
		/// enumeration starts, not when the method is called.
		/// </summary>
		public static IEnumerable<GraphicsModeInfo> AllGraphicsMode(RenderingContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// Attribute queries are preferred when the context supports them because they carry
			// multisample information. Otherwise every descriptor is read from the device context.
			if (PixelFormatAttributes.IsSupported(context))
			{
				foreach (PixelFormatAttributes pfa in PixelFormatAttributes.AllFormats(context))
				{
					yield return (PfaToFormatInfo(pfa));
				}
			}
			else
			{
				// Descriptors carry no index of their own, so a running 1-based counter is used:
				// the first descriptor becomes format 1.
				int i = 0;
				foreach (PixelFormatDescriptor pfd in PixelFormatDescriptor.AllFormats(context.HDC))
				{
					i += 1;
					yield return (PfdToFormatInfo(i, pfd));
				}
			}
		}
		/// <summary>
		/// Creates a hidden control and a temporary context for the duration of the enumeration.
		/// Both are disposed when the foreach ends or its enumerator is disposed, so iteration must
		/// finish or be disposed to release them.
		/// </summary>
		public static IEnumerable<GraphicsModeInfo> AllGraphicsMode()
		{
			using (Control control = new Control())
			{
				using (RenderingContext context = new RenderingContext(control))
				{
					foreach (GraphicsModeInfo gInfo in AllGraphicsMode(context))
					{
						yield return (gInfo);
					}
				}
			}
		}
		/// <summary>
		/// Unlike the iterator, this checks for null immediately and returns a fully built list.
		/// The descriptor count only sizes the list's initial capacity; the attribute path may
		/// yield a different number of items.
		/// </summary>
		public static List<GraphicsModeInfo> GetAllGraphicsMode(RenderingContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			int num = PixelFormatDescriptor.GetNumFormats(context.HDC);
			List<GraphicsModeInfo> retVal = new List<GraphicsModeInfo>(num);

			foreach (GraphicsModeInfo gInfo in AllGraphicsMode(context))
			{
				retVal.Add(gInfo);
			}
			return (retVal);
		}
		/// <summary>
		/// The list is completely filled before the temporary context and control are disposed, so
		/// it stays usable afterwards.
		/// </summary>
		public static List<GraphicsModeInfo> GetAllGraphicsMode()
		{
			List<GraphicsModeInfo> retVal = null;

			using (Control ctrl = new Control())
			{
				using (RenderingContext rc = new RenderingContext(ctrl))
				{
					retVal = GetAllGraphicsMode(rc);
				}
			}
			return (retVal);
		}

		#endregion

		#region 内部メソッド

		/// <summary>
		/// Builds an instance from a descriptor. Multisampling is not described there, so samples
		/// is passed as 1 and MultiSample ends up false.
		/// </summary>
		internal static GraphicsModeInfo PfdToFormatInfo(int index, PixelFormatDescriptor pfd)
		{
			// For color-index formats, only the total bit count is kept. The ColorBits setter then
			// sets the indexed flag from OpenTK's ColorFormat for that total, replacing the true
			// passed in.
			ColorFormatInfo color = (pfd.PixelType == PfdPixelType.COLORINDEX) ?
				new ColorFormatInfo(true, pfd.ColorBits) :
				new ColorFormatInfo(pfd.RedBits, pfd.GreenBits, pfd.BlueBits, pfd.AlphaBits);
			ColorFormatInfo accum = (pfd.PixelType == PfdPixelType.COLORINDEX) ?
				new ColorFormatInfo(true, pfd.AccumBits) :
				new ColorFormatInfo(pfd.AccumRedBits, pfd.AccumGreenBits, pfd.AccumBlueBits, pfd.AccumAlphaBits);

			// Acceleration is decoded from two flags. Without GENERIC_FORMAT it is Full; with
			// GENERIC_FORMAT and GENERIC_ACCELERATED it is Generic; with GENERIC_FORMAT alone it
			// is No.
			return (new GraphicsModeInfo(
				index, color, pfd.DepthBits, pfd.StencilBits, accum, 1,
				pfd.DoubleBuffer, ((pfd.Flags & PfdPixelFormat.STEREO) == PfdPixelFormat.STEREO),
				((pfd.Flags & PfdPixelFormat.NEED_SYSTEM_PALETTE) == PfdPixelFormat.NEED_SYSTEM_PALETTE), pfd.AuxBuffers,
				((pfd.Flags & PfdPixelFormat.GENERIC_FORMAT) != PfdPixelFormat.GENERIC_FORMAT) ? AccelerationMode.Full :
				((pfd.Flags & PfdPixelFormat.GENERIC_ACCELERATED) == PfdPixelFormat.GENERIC_ACCELERATED) ? AccelerationMode.Generic : AccelerationMode.No
			));
		}
		/// <summary>
		/// Reverses ToPfa. For palette formats the alpha bits are added back to the color count, so
		/// 24 + 8 gives a 32-bit ColorFormatInfo.
		/// </summary>
		internal static GraphicsModeInfo PfaToFormatInfo(PixelFormatAttributes pfa)
		{
			ColorFormatInfo color;
			if (pfa.NeedPalette)
			{
				color = new ColorFormatInfo(pfa.ColorBits + pfa.AlphaBits);
			}
			else
			{
				// Attribute channel counts are narrowed to byte for the per-channel constructor.
				color = new ColorFormatInfo((byte)pfa.RedBits, (byte)pfa.GreenBits, (byte)pfa.BlueBits, (byte)pfa.AlphaBits);
			}

			ColorFormatInfo accum;
			if (pfa.NeedPalette)
			{
				accum = new ColorFormatInfo(pfa.AccumBits);
			}
			else
			{
				accum = new ColorFormatInfo((byte)pfa.AccumRedBits, (byte)pfa.AccumGreenBits, (byte)pfa.AccumBlueBits, (byte)pfa.AccumAlphaBits);
			}

			AccelerationMode acc;
			switch (pfa.Acceleration)
			{
			case (PFAAccelerationType.NoAcceleration):
				acc = AccelerationMode.No;
				break;
			case (PFAAccelerationType.GenericAcceleration):
				acc = AccelerationMode.Generic;
				break;
			case (PFAAccelerationType.FullAcceleration):
				acc = AccelerationMode.Full;
				break;
			// Unrecognized acceleration values are treated as no acceleration.
			default:
				acc = AccelerationMode.No;
				break;
			}

			return (new GraphicsModeInfo(
				pfa.PixelFormatIndex, color, pfa.DepthBits, pfa.StencilBits, accum, pfa.Samples,
				pfa.DoubleBuffer, pfa.Stereo, pfa.NeedSystemPalette, pfa.AuxBuffers, acc
			));
		}

		#endregion

		#region Maximum

		/// <summary>
		/// アプリケーションで使用可能な最大描画パラメータを返します。
		/// </summary>
		/// <returns>最大描画パラメータ</returns>
		public static GraphicsModeInfo GetMaxFormatParams(RenderingContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// Reuses the cached aggregate if the parameterless overload has already built one.
			// This overload does not store its own result in the cache.
			if (GraphicsModeInfo.maxFormatInfo != null)
			{
				return (GraphicsModeInfo.maxFormatInfo.Clone());
			}

			// The first enumerated format becomes the accumulator and is mutated in place. Each
			// numeric field is raised to the largest value seen, and boolean capabilities are
			// OR'd. The result can combine settings that no single format offers, and it keeps the
			// first format's index.
			GraphicsModeInfo maxInfo = null;
			foreach (var info in GraphicsModeInfo.AllGraphicsMode(context))
			{
				if (maxInfo == null)
				{
					maxInfo = info;
				}
				else
				{
					// Comparison relies on the enum order No < Generic < Full.
					if (maxInfo.Acceleration < info.Acceleration)
					{
						maxInfo.Acceleration = info.Acceleration;
					}
					// Color and accumulation layouts are replaced as a whole by any format with a
					// larger total bit count. On a tie, the earlier format stays.
					if (maxInfo.AccumBits.ColorBits < info.AccumBits.ColorBits)
					{
						maxInfo.AccumBits = info.AccumBits;
					}
					if (maxInfo.AuxBuffers < info.AuxBuffers)
					{
						maxInfo.AuxBuffers = info.AuxBuffers;
					}
					if (maxInfo.ColorBits.ColorBits < info.ColorBits.ColorBits)
					{
						maxInfo.ColorBits = info.ColorBits;
					}
					if (maxInfo.DepthBits < info.DepthBits)
					{
						maxInfo.DepthBits = info.DepthBits;
					}
					maxInfo.DoubleBuffer = maxInfo.DoubleBuffer || info.DoubleBuffer;
					maxInfo.MultiSample = maxInfo.MultiSample || info.MultiSample;
					if (maxInfo.Samples < info.Samples)
					{
						maxInfo.Samples = info.Samples;
					}
					if (maxInfo.StencilBits < info.StencilBits)
					{
						maxInfo.StencilBits = info.StencilBits;
					}
					maxInfo.Stereo = maxInfo.Stereo || info.Stereo;
					maxInfo.SystemPalette = maxInfo.SystemPalette || info.SystemPalette;
				}
			}
			// Returns null when the context enumerates no formats. This path returns the aggregate
			// itself rather than a clone.
			return (maxInfo);
		}
		/// <summary>
		/// アプリケーションで使用可能な最大描画パラメータを返します。
		/// </summary>
		/// <returns>最大描画パラメータ</returns>
		public static GraphicsModeInfo GetMaxFormatParams()
		{
			// Computes the aggregate once per process on a hidden control and stores it in the
			// static cache. The context is made current before the formats are enumerated.
			if (GraphicsModeInfo.maxFormatInfo == null)
			{
				using (var control = new Control())
				{
					using (RenderingContext context = new RenderingContext(control))
					{
						context.MakeCurrent();
						GraphicsModeInfo.maxFormatInfo = GetMaxFormatParams(context);
					}
				}
			}
			// Each caller receives a clone, so changing the returned object cannot alter the
			// cached aggregate.
			return (GraphicsModeInfo.maxFormatInfo.Clone());
		}

		#endregion

		#region Property

		/// <summary>
		/// Hidden from the property grid, designer code and XML. The index only describes a format
		/// on the machine it was enumerated from, and it can only be set inside this class.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[XmlIgnore]
		public int FormatIndex
		{
			get { return (this.formatIndex); }
			private set { this.formatIndex = value; }
		}

		[Category("Acceleration Mode")]
		[DefaultValue(AccelerationMode.Full)]
		public AccelerationMode Acceleration
		{
			get { return (this.acceleration); }
			set { this.acceleration = value; }
		}
		[Category("Color Format")]
		[DefaultValue(false)]
		public bool SystemPalette
		{
			get { return (this.systemPalette); }
			set { this.systemPalette = value; }
		}
		[Category("Color Format")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ColorFormatInfo ColorBits
		{
			get { return (this.colorBits); }
			set { this.colorBits = value; }
		}

		[Category("Depth Bits")]
		[DefaultValue(16)]
		public int DepthBits
		{
			get { return (this.depthBits); }
			set { this.depthBits = value; }
		}

		[Category("Stencil Bits")]
		[DefaultValue(0)]
		public int StencilBits
		{
			get { return (this.stencilBits); }
			set { this.stencilBits = value; }
		}

		/// <summary>
		/// MultiSample and Samples can be set independently here; only the constructors keep them
		/// consistent, with samples below 2 meaning no multisampling.
		/// </summary>
		[Category("Multisampling")]
		[DefaultValue(false)]
		public bool MultiSample
		{
			get { return (this.multiSample); }
			set { this.multiSample = value; }
		}
		[Category("Multisampling")]
		[DefaultValue(1)]
		public int Samples
		{
			get { return (this.samples);}
			set { this.samples = value; }
		}

		[Category("Accumulation Buffer Bits")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ColorFormatInfo AccumBits
		{
			get { return (this.accumBits); }
			set { this.accumBits = value; }
		}

		[Category("Double Buffer")]
		[DefaultValue(true)]
		public bool DoubleBuffer
		{
			get { return (this.doubleBuffer); }
			set { this.doubleBuffer = value; }
		}
		[Category("Stereo Buffer")]
		[DefaultValue(false)]
		public bool Stereo
		{
			get { return (this.stereo); }
			set { this.stereo = value; }
		}
		[Category("Aux Buffers")]
		[DefaultValue(0)]
		public int AuxBuffers
		{
			get { return (this.auxBuffers); }
			set { this.auxBuffers = value; }
		}

		#endregion

		#region Field

		/// <summary>
		/// NonSerialized and XmlIgnore keep the machine-specific index out of stored settings. It
		/// stays -1 for instances built with the parameterless constructor.
		/// </summary>
		[NonSerialized]
		[XmlIgnore]
		private int formatIndex = (-1);
		private AccelerationMode acceleration = AccelerationMode.Full;
		private ColorFormatInfo colorBits = new ColorFormatInfo(8, 8, 8, 8);
		private int depthBits = 16;
		private bool systemPalette;
		private int stencilBits;
		private bool multiSample;
		private int samples = 1;
		private ColorFormatInfo accumBits = new ColorFormatInfo(0, 0, 0, 0);
		private bool doubleBuffer = true;
		private bool stereo;
		private int auxBuffers;
		/// <summary>
		/// Shared cache for the parameterless GetMaxFormatParams. It is filled once and never
		/// cleared.
		/// </summary>
		private static GraphicsModeInfo maxFormatInfo;

		/// <summary>
		/// Member order matters: GetMaxFormatParams picks the highest acceleration by comparing
		/// these values numerically.
		/// </summary>
		public enum AccelerationMode
		{
			No,
			Generic,
			Full
		}

		#endregion

		#region GraphicsModeInfo.ColorFormatInfo

		/// <summary>
		/// Channel layout of a color or accumulation buffer: per-channel bit counts, shift
		/// positions and whether the format is palette-indexed.
		/// </summary>
		[Serializable]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class ColorFormatInfo: IEquatable<ColorFormatInfo>, IComparable<ColorFormatInfo>
		{
			#region Contructor

			/// <summary>
			/// The int literals pick the byte overload, giving non-indexed 8,8,8,8 RGBA.
			/// </summary>
			public ColorFormatInfo(): this(false, 8, 8, 8, 8)
			{

			}
			/// <summary>
			/// The ColorBits setter splits the total into channels through OpenTK and also
			/// overwrites the indexed flag assigned just before it.
			/// </summary>
			public ColorFormatInfo(bool indexed, int bitsPerPixel)
			{
				this.indexed = indexed;
				this.ColorBits = bitsPerPixel;
			}
			public ColorFormatInfo(int bitsPerPixel):
				this(false, bitsPerPixel)
			{

			}
			public ColorFormatInfo(bool indexed, byte red, byte green, byte blue, byte alpha)
			{
				this.indexed = indexed;
				this.redBits = red;
				this.greenBits = green;
				this.blueBits = blue;
				this.alphaBits = alpha;
			}
			public ColorFormatInfo(byte red, byte green, byte blue, byte alpha):
				this(false, red, green, blue, alpha)
			{

			}

			#endregion

			#region Property

			[DefaultValue(false)]
			[Browsable(true)]
			public bool Indexed
			{
				get { return (this.indexed); }
				set { this.indexed = value; }
			}
			[RefreshProperties(RefreshProperties.Repaint)]
			[DefaultValue(32)]
			[Browsable(true)]
			public int ColorBits
			{
				// The total is the sum of the four channel counts, narrowed to byte; for example,
				// 8+8+8+8 gives 32. Setting a total asks OpenTK's ColorFormat for the channel
				// split and the indexed flag. Shift values are left untouched.
				get { return ((byte)(redBits + greenBits + blueBits + alphaBits)); }
				set
				{
					try
					{
						ColorFormat format = new ColorFormat(value);
						this.redBits = (byte)format.Red;
						this.greenBits = (byte)format.Green;
						this.blueBits = (byte)format.Blue;
						this.alphaBits = (byte)format.Alpha;
						this.indexed = format.IsIndexed;
					}
					catch (Exception exc)
					{
						throw new ArgumentOutOfRangeException(exc.Message);
					}
				}
			}

			[RefreshProperties(RefreshProperties.Repaint)]
			[DefaultValue((byte)8)]
			[Browsable(true)]
			public byte RedBits
			{
				get { return (this.redBits); }
				set { this.redBits = value; }
			}
			/// <summary>
			/// The shift properties are hidden from the grid. They are only filled by code, and
			/// ToPfd copies them into the descriptor.
			/// </summary>
			[RefreshProperties(RefreshProperties.Repaint)]
			[DefaultValue((byte)0)]
			[Browsable(false)]
			public byte RedShift
			{
				get { return (this.redShift); }
				set { this.redShift = value; }
			}
			[RefreshProperties(RefreshProperties.Repaint)]
			[DefaultValue((byte)8)]
			[Browsable(true)]
			public byte GreenBits
			{
				get { return (this.greenBits); }
				set { this.greenBits = value; }
			}
			[RefreshProperties(RefreshProperties.Repaint)]
			[DefaultValue((byte)0)]
			[Browsable(false)]
			public byte GreenShift
			{
				get { return (this.greenShift); }
				set { this.greenShift = value; }
			}
			[RefreshProperties(RefreshProperties.Repaint)]
			[DefaultValue((byte)8)]
			[Browsable(true)]
			public byte BlueBits
			{
				get { return (this.blueBits); }
				set { this.blueBits = value; }
			}
			[RefreshProperties(RefreshProperties.Repaint)]
			[DefaultValue((byte)0)]
			[Browsable(false)]
			public byte BlueShift
			{
				get { return (this.blueShift); }
				set { this.blueShift = value; }
			}
			[RefreshProperties(RefreshProperties.Repaint)]
			[DefaultValue((byte)8)]
			[Browsable(true)]
			public byte AlphaBits
			{
				get { return (this.alphaBits); }
				set { this.alphaBits = value; }
			}
			[RefreshProperties(RefreshProperties.Repaint)]
			[DefaultValue((byte)0)]
			[Browsable(false)]
			public byte AlphaShift
			{
				get { return (this.alphaShift); }
				set { this.alphaShift = value; }
			}

			#endregion

			#region Public method

			/// <summary>
			/// Indexed formats show only their total, for example "IndexColor(8bits)". Formats
			/// without alpha drop the fourth channel, so 5,6,5,0 shows "RGB(5,6,5)".
			/// </summary>
			public override string ToString()
			{
				if (this.indexed)
				{
					return (string.Format("IndexColor({0}bits)", this.ColorBits.ToString()));
				}
				if (this.alphaBits > 0)
				{
					return (string.Format("RGBA({0},{1},{2},{3})",
						this.redBits.ToString(), this.greenBits.ToString(), this.blueBits.ToString(), this.alphaBits.ToString()
					));
				}
				return (string.Format("RGB({0},{1},{2})",
					this.redBits.ToString(), this.greenBits.ToString(), this.blueBits.ToString()));
			}
			/// <summary>
			/// Indexed formats are described to OpenTK by their total bit count alone.
			/// </summary>
			public ColorFormat ToColorFormat()
			{
				if (this.indexed)
				{
					return (new ColorFormat(this.ColorBits));
				}

				return (new ColorFormat(redBits, greenBits, blueBits, alphaBits));
			}
			/// <summary>
			/// Shift values take part in equality, so a Clone, whose shifts are zero, is not equal
			/// to a source that has nonzero shifts.
			/// </summary>
			public bool Equals(ColorFormatInfo other)
			{
				return (
					this.indexed == other.indexed &&
					this.alphaBits == other.alphaBits && this.alphaShift == other.alphaShift &&
					this.redBits == other.redBits && this.redShift == other.redShift &&
					this.greenBits == other.greenBits && this.greenShift == other.greenShift &&
					this.blueBits == other.blueBits && this.blueShift == other.blueShift
				);
			}
			/// <summary>
			/// The magnitude is the sum of the absolute differences of all eight bit and shift
			/// values. The sign comes from the first field that differs, checked in this order:
			/// alpha bits, alpha shift, red, green, blue (bits before shift). For example, 8,8,8,8
			/// against 8,8,8,0 gives +8. 5,6,5,8 against 8,8,8,8 gives 3+2+3 = 8 with red lower, so
			/// -8. The indexed flag is ignored.
			/// </summary>
			public int CompareTo(ColorFormatInfo other)
			{
				int red1 = this.redBits - other.redBits;
				int green1 = this.greenBits - other.greenBits;
				int blue1 = this.blueBits - other.blueBits;
				int alpha1 = this.alphaBits - other.alphaBits;

				int red2 = this.redShift - other.redShift;
				int green2 = this.greenShift - other.greenShift;
				int blue2 = this.blueShift - other.blueShift;
				int alpha2 = this.alphaShift - other.alphaShift;

				if (red1 < 0) red1 = -red1;
				if (red2 < 0) red2 = -red2;
				if (green1 < 0) green1 = -green1;
				if (green2 < 0) green2 = -green2;
				if (blue1 < 0) blue1 = -blue1;
				if (blue2 < 0) blue2 = -blue2;

				if (alpha1 < 0) alpha1 = -alpha1;
				if (alpha2 < 0) alpha2 = -alpha2;

				int sum = red1 + red2 + green1 + green2 + blue1 + blue2 + alpha1 + alpha2;

				if (alpha1 != 0)
				{
					if ((this.alphaBits - other.alphaBits) >= 0) return (sum);
					return (-sum);
				}
				if (alpha2 != 0)
				{
					if ((this.alphaShift - other.alphaShift) >= 0) return (sum);
					return (-sum);
				}
				if (red1 != 0)
				{
					if ((this.redBits - other.redBits) >= 0) return (sum);
					return (-sum);
				}
				if (red2 != 0)
				{
					if ((this.redShift - other.redShift) >= 0) return (sum);
					return (-sum);
				}
				if (green1 != 0)
				{
					if ((this.greenBits - other.greenBits) >= 0) return (sum);
					return (-sum);
				}
				if (green2 != 0)
				{
					if ((this.greenShift - other.greenShift) >= 0) return (sum);
					return (-sum);
				}
				if (blue1 != 0)
				{
					if ((this.blueBits - other.blueBits) >= 0) return (sum);
					return (-sum);
				}
				if (blue2 != 0)
				{
					if ((this.blueShift - other.blueShift) >= 0) return (sum);
					return (-sum);
				}
				return (sum);
			}
			/// <summary>
			/// Copies the indexed flag and the channel bits only; the shifts keep their zero
			/// defaults.
			/// </summary>
			public ColorFormatInfo Clone()
			{
				return (new ColorFormatInfo(this.indexed, this.redBits, this.greenBits, this.blueBits, this.alphaBits));
			}

			#endregion

			#region Field

			private bool indexed;
			private byte redBits = 8;
			private byte redShift;
			private byte greenBits = 8;
			private byte greenShift;
			private byte blueBits = 8;
			private byte blueShift;
			private byte alphaBits = 8;
			private byte alphaShift;

			#endregion

			#region ColorFormatInfoConverter

			/// <summary>
			/// Type converter that shows a ColorFormatInfo as its ToString text and otherwise
			/// defers to the expandable object converter.
			/// </summary>
			internal class ColorFormatInfoConverter: ExpandableObjectConverter
			{
				public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
				{
					return (sourceType == typeof(ColorFormatInfo));
				}
				public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
				{
					if (destinationType == typeof(string))
					{
						return (true);
					}
					return (destinationType == typeof(ColorFormatInfo));
				}
				public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
				{
					if (destinationType == typeof(string))
					{
						return (value.ToString());
					}
					return (base.ConvertTo(context, culture, value, destinationType));
				}
			}

			#endregion
		}

		#endregion
	}
}
