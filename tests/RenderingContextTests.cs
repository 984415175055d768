/*
 * Exercises the GLSharp rendering context on real Windows Forms controls. Each test builds a form
 * or control, wraps it in a RenderingContext, and checks what it reports against the request and
 * against what GL reads back: the pixel format, version and profile, format lists and swap
 * interval. Several tests depend on which context is current on the calling thread, so the order
 * of creating, disposing and making contexts current matters. Some tests clear the current context
 * with wglMakeCurrent to reach paths that run without one.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GLSharp;
using OpenTK.Graphics.OpenGL;
using OpenTK.Platform.Windows;
using Xunit;

public class RenderingContextTests
{
	[Fact]
	public void ContextOnAWindowDrawsWithTheFormatThatWasSet()
	{
		using (var form = new Form { ClientSize = new Size(64, 48) })
		{
			// Showing the form first gives it a window handle and a visible client area before the
			// context is built on it.
			form.Show();
			// Only depth and stencil are requested; the assertions still expect the chosen format
			// to report 8-bit RGBA colour and double buffering.
			var request = new GraphicsModeInfo { DepthBits = 24, StencilBits = 8 };
			using (var rc = new RenderingContext(form, request, null, null))
			{
				var mode = rc.GraphicsMode;
				Assert.Equal("RGBA(8,8,8,8)", mode.ColorBits.ToString());
				Assert.Equal(24, mode.DepthBits);
				Assert.Equal(8, mode.StencilBits);
				Assert.True(mode.DoubleBuffer);

				GL.ClearColor(0f, 1f, 0f, 1f);
				GL.Clear(ClearBufferMask.ColorBufferBit);
				var px = new byte[4];
				// The pixel at (10,10) lies inside the 64x48 client area, so after clearing to
				// green it must read back as RGBA bytes 0,255,0,255, showing the new context is
				// current and draws to this window.
				GL.ReadPixels(10, 10, 1, 1, PixelFormat.Rgba, PixelType.UnsignedByte, px);
				Assert.Equal(new byte[] { 0, 255, 0, 255 }, px);
			}
		}
	}

	[Fact]
	public void ContextAttributesChooseVersionAndProfile()
	{
		using (var form = new Form())
		{
			form.Show();
			// Asks for a 3.2 forward-compatible core context.
			var core = new ContextAttribs(3, 2, Wgl.ContextAttribFlag.ForwardCompatible, Wgl.ContextAttribProfileMask.CoreProfile);
			using (var rc = new RenderingContext(form, new GraphicsModeInfo(), core, null))
			{
				// Major and minor are folded into one number, so 3.2 gives 32 and any later
				// version also passes.
				Assert.True(rc.Attributes.VersionMajor * 10 + rc.Attributes.VersionMinor >= 32);
				Assert.Equal(Wgl.ContextAttribProfileMask.CoreProfile, rc.Attributes.Profiles);
				Assert.Equal(Wgl.ContextAttribFlag.ForwardCompatible, rc.Attributes.Flags);
				// The queried integer must equal 1 for the core context requested above.
				GL.GetInteger((GetPName)0x9126, out int mask);
				Assert.Equal(1, mask);
			}
			// With null attributes the context reports the default profile, no flags and still a
			// real version.
			using (var rc = new RenderingContext(form, new GraphicsModeInfo(), null, null))
			{
				Assert.Equal(Wgl.ContextAttribProfileMask.Default, rc.Attributes.Profiles);
				Assert.Equal(Wgl.ContextAttribFlag.None, rc.Attributes.Flags);
				Assert.NotEqual(0, rc.Attributes.VersionMajor);
			}
		}
	}

	[Fact]
	public void AllGraphicsModesAndTheirMaxima()
	{
		var all = GraphicsModeInfo.GetAllGraphicsMode();
		// Format indexes are 1-based and contiguous, so a list of N modes must carry 1..N in
		// order.
		Assert.Equal(Enumerable.Range(1, all.Count), all.Select(m => m.FormatIndex));
		Assert.Contains(all, m => m.MultiSample && m.Samples == 4);

		// The maxima must match the richest listed format; the sample count of 4 ties this test to
		// the machine's formats.
		var max = GraphicsModeInfo.GetMaxFormatParams();
		Assert.Equal(4, max.Samples);
		Assert.Equal(all.Max(m => m.DepthBits), max.DepthBits);
		Assert.True(max.MultiSample);
	}

	[Fact]
	public void DescriptorsDescribeTheSameFormatsAsAttributes()
	{
		using (var control = new Control())
		using (var rc = new RenderingContext(control))
		{
			// Descriptors are read from the device context and attributes through the context, and
			// they are compared index by index, so both lists must come in the same order.
			var pfds = PixelFormatDescriptor.AllFormats(rc.HDC);
			var pfas = PixelFormatAttributes.AllFormats(rc);
			Assert.Equal(pfas.Count, pfds.Count);
			for (int i = 0; i < pfds.Count; i++)
			{
				Assert.Equal(pfas[i].DepthBits, pfds[i].DepthBits);
				Assert.Equal(pfas[i].DoubleBuffer, pfds[i].DoubleBuffer);
				Assert.Equal(pfas[i].AccumBits, pfds[i].AccumBits);
			}

			// With no context current the attributes are out of reach and the descriptors are read.
			var byAttributes = GraphicsModeInfo.GetAllGraphicsMode(rc);
			Wgl.wglMakeCurrent(System.IntPtr.Zero, System.IntPtr.Zero);
			var byDescriptors = GraphicsModeInfo.GetAllGraphicsMode(rc);
			Assert.Contains(byDescriptors, m => m.Acceleration == GraphicsModeInfo.AccelerationMode.No);
			// Both paths must give the same acceleration for every format, in the same order.
			Assert.Equal(byAttributes.Select(m => m.Acceleration), byDescriptors.Select(m => m.Acceleration));
		}
	}

	[Fact]
	public void SwapIntervalIsKeptOnlyWhenSupported()
	{
		using (var control = new Control())
		using (var rc = new RenderingContext(control))
		{
			// Setting 1 only sticks when swap control is supported; otherwise the interval reads
			// back as 0.
			rc.SwapInterval = 1;
			Assert.Equal(rc.SwapControlSupported ? 1 : 0, rc.SwapInterval);
		}
	}

	[Fact]
	public void ResourcesDisposedOffTheirContextAreDeletedWhenItIsCurrentAgain()
	{
		using (var c1 = new Control())
		using (var c2 = new Control())
		{
			// The first context becomes current, so the display list created next belongs to it,
			// and the check expects it to get list name 1.
			var first = new RenderingContext(c1);
			var list = new DisplayList("test");
			Assert.True(GL.IsList(1));
			// Creating a second context makes it current in place of the first.
			var second = new RenderingContext(c2);
			Assert.Same(second, RenderingContext.GetCurrentContext());

			// The list's own context is not current, so disposal cannot delete it now and it is
			// queued in the first context's garbage instead.
			list.Dispose();
			Assert.Contains(list, first.ResourceGarbages.Garbages);

			// Making the first context current again empties its queue and deletes the list, which
			// the two following checks confirm.
			first.MakeCurrent();
			Assert.Same(first, RenderingContext.GetCurrentContext());
			Assert.Empty(first.ResourceGarbages.Garbages);
			Assert.False(GL.IsList(1));

			// Disposing the current context leaves no context current on this thread.
			first.Dispose();
			Assert.Null(RenderingContext.GetCurrentContext());
			second.Dispose();
		}
	}

	[Fact]
	public void RequestsBeyondTheMachineAreClippedAndMultisamplingFallsBack()
	{
		// Asks for 16 samples and stereo.
		var control = new GLSControl();
		control.InitialGraphicsFormat.MultiSample = true;
		control.InitialGraphicsFormat.Samples = 16;
		control.InitialGraphicsFormat.Stereo = true;
		using (Ui.Host(control))
		{
			// After hosting, the stored request has been clipped to what the machine offers: 4
			// samples and no stereo.
			Assert.Equal(4, control.InitialGraphicsFormat.Samples);
			Assert.False(control.InitialGraphicsFormat.Stereo);
			Assert.False(control.Context.GraphicsMode.MultiSample, "the window's own format, which has no samples");
		}
	}

	[Fact]
	public void FormatsBecomeDescriptorsAndAttributes()
	{
		var mode = new GraphicsModeInfo { DepthBits = 24, Stereo = true };
		// The descriptor counts 32 colour bits while the attribute form of the same mode counts
		// 24.
		var pfd = mode.ToPfd();
		Assert.Equal(PfdPixelFormat.DRAW_TO_WINDOW | PfdPixelFormat.SUPPORT_GDI | PfdPixelFormat.SUPPORT_OPENGL
			| PfdPixelFormat.DOUBLEBUFFER | PfdPixelFormat.STEREO | PfdPixelFormat.GENERIC_ACCELERATED, pfd.Flags);
		Assert.Equal(32, pfd.ColorBits);
		Assert.Equal(24, pfd.DepthBits);
		var pfa = mode.ToPfa();
		Assert.Equal(24, pfa.ColorBits);
		Assert.Equal(PFAAccelerationType.FullAcceleration, pfa.Acceleration);
	}

	/// <summary>
	/// A resource whose Dispose does nothing, so collecting it has no GL side effect.
	/// </summary>
	class Garbage : IGLResource
	{
		public void Dispose() { }
	}

	[Fact]
	public void GarbageNeedsACanThatTakesIt()
	{
		// With no current context, the parameterless constructor throws InvalidOperationException.
		Wgl.wglMakeCurrent(System.IntPtr.Zero, System.IntPtr.Zero);
		Assert.Throws<System.InvalidOperationException>(() => new GLResourceGarbageManager());
		Assert.Throws<System.ArgumentNullException>(() => new GLResourceGarbageManager((RenderingContext)null));
		var can = new GLResourceGarbageCan();
		var manager = new GLResourceGarbageManager(can);
		// An enabled can accepts the object; once disabled it refuses, so the can holds only the
		// first one.
		Assert.True(manager.CollectAsGarbage(new Garbage()));
		can.Enabled = false;
		Assert.False(manager.CollectAsGarbage(new Garbage()));
		Assert.Single(can.Garbages);
	}
}
