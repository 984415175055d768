using System;
using System.Collections.Generic;

namespace GLSharp
{
	/// <summary>
	/// An OpenGL object made on a rendering context. Disposing it while its context is current
	/// deletes it; otherwise it goes to that context's garbage can and is deleted the next time the
	/// context becomes current.
	/// </summary>
	public interface IGLResource : IDisposable
	{
	}

	/// <summary>
	/// OpenGLリソースのごみ箱。
	/// </summary>
	public interface IGLResourceGarbageCan
	{
		bool Enabled { get; set; }

		ICollection<IGLResource> Garbages { get; }

		bool Add(IGLResource garbage);
	}
}
