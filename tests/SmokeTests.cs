using System.Windows.Forms;
using Xunit;
public class SmokeTests
{
	[Fact]
	public void Runs()
	{
		using (var c = new Control())
		using (var rc = new GLSharp.RenderingContext(c))
			Assert.Equal(24, rc.GraphicsMode.DepthBits);
	}
}
