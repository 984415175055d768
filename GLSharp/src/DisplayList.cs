/*
 * Holds one display list made on the context current at construction: NewList and EndList record
 * it, CallList replays it, and Dispose deletes it.
 */
using System;

using OpenTK.Graphics.OpenGL;

namespace GLSharp
{
	/// <summary>
	/// ディスプレイリスト。作成したコンテキストがカレントでないときに破棄されると、
	/// そのコンテキストのごみ箱に入り、次にカレントになったときに削除される。
	/// </summary>
	public class DisplayList : IGLResource
	{
		int list;
		RenderingContext context;

		/// <summary>
		/// Makes a list on the current context.
		/// </summary>
		public DisplayList(string name)
		{
			context = RenderingContext.GetCurrentContext();
			list = GL.GenLists(1);
		}

		public void NewList(ListMode mode)
		{
			GL.NewList(list, mode);
		}

		public void EndList()
		{
			GL.EndList();
		}

		public void CallList()
		{
			GL.CallList(list);
		}

		public void Dispose()
		{
			if (list == 0)
				return;
			// When collected, list stays nonzero so the Dispose run later, with the context
			// current, still deletes it.
			if (context == null || RenderingContext.GetCurrentContext() == context)
				GL.DeleteLists(list, 1);
			else if (new GLResourceGarbageManager(context).CollectAsGarbage(this))
				return;
			list = 0;
		}
	}
}
