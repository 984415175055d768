using System;

using OpenTK.Graphics.OpenGL;

namespace GLSharp
{
	/// <summary>
	/// An OpenGL error reported by GL.GetError.
	/// </summary>
	public class GLException : Exception
	{
		public GLException(ErrorCode error)
			: base("OpenGL error: " + error.ToString())
		{
		}
	}

	/// <summary>
	/// Rendering parameters that hold nothing.
	/// </summary>
	public class EmptyRenderingParams
	{
	}
}
