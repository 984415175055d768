using System;
using System.Runtime.InteropServices;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;

using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace GLSharp
{
	public enum AntiAliasFormat : uint
	{
		None = 1,
		_5 = 4,
		_17 = 5,
		_65 = 6,
	}
	/// <summary>
	/// Flags, so axes can be combined, such as X | Z = 5; Undifined (0) means no axis.
	/// </summary>
	[Flags]
	/// <summary>
	/// Enumerator for the axis.
	/// </summary>
	public enum Axis
	{
		Undifined = 0,
		X = 1,
		Y = 2,
		Z = 4,
	}
	// about camera
	public enum CameraMode
	{
		/// <summary>
		/// Always focus on the target.
		/// </summary>
		Pinned,
		/// <summary>
		/// Rotatable around the target, but not around itself.
		/// </summary>
		Free,
		/// <summary>
		/// Operable like a walking.
		/// </summary>
		Walk,
		/// <summary>
		/// Rotatable around itself.
		/// </summary>
		Eye
	}
	/// <summary>
	/// Sequential layout keeps the field order as declared, for passing to native code.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct CharSize
	{
		public int cx;
		public int cy;
	}
	public enum DepthTexureMode
	{
		/// <summary>
		/// Values are the OpenGL enum constants themselves, so a member can be cast straight to the
		/// GL parameter.
		/// </summary>
		Alpha = (int)OpenTK.Graphics.OpenGL.All.Alpha,
		Luminance = (int)OpenTK.Graphics.OpenGL.All.Luminance,
		Intensity = (int)OpenTK.Graphics.OpenGL.All.Intensity,
	}
	public enum FpstAccuracy
	{
		Low,
		Middle,
		High,
		Heavy
	}
}
