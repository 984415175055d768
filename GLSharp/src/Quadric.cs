/*
 * Declares the GLU quadric enums in OpenTK's OpenGL namespace, imports glu32's quadric functions,
 * and wraps one quadric whose style and normals Sphere and Cylinder use when they draw through its
 * handle.
 */
using System;
using System.Runtime.InteropServices;

using OpenTK.Graphics.OpenGL;

namespace OpenTK.Graphics.OpenGL
{
	/// <summary>
	/// GLU quadric draw styles.
	/// </summary>
	public enum QuadricDrawStyle
	{
		/// <summary>
		/// Values are passed unchanged to glu32 as GLU constants.
		/// </summary>
		Point = 100010,
		Line = 100011,
		Fill = 100012,
		Silhouette = 100013,
	}

	/// <summary>
	/// GLU quadric normals.
	/// </summary>
	public enum QuadricNormal
	{
		Smooth = 100000,
		Flat = 100001,
		None = 100002,
	}
}

namespace GLSharp
{
	static class Glu
	{
		[DllImport("glu32.dll")]
		public static extern IntPtr gluNewQuadric();

		[DllImport("glu32.dll")]
		public static extern void gluDeleteQuadric(IntPtr quad);

		[DllImport("glu32.dll")]
		public static extern void gluQuadricDrawStyle(IntPtr quad, QuadricDrawStyle draw);

		[DllImport("glu32.dll")]
		public static extern void gluQuadricNormals(IntPtr quad, QuadricNormal normal);

		[DllImport("glu32.dll")]
		public static extern void gluSphere(IntPtr quad, double radius, int slices, int stacks);

		[DllImport("glu32.dll")]
		public static extern void gluCylinder(IntPtr quad, double baseRadius, double topRadius, double height, int slices, int stacks);
	}

	/// <summary>
	/// GLU の二次曲面オブジェクト。
	/// </summary>
	public class QuadricObject
	{
		/// <summary>
		/// Made with the object and freed only by Delete.
		/// </summary>
		IntPtr quadric = Glu.gluNewQuadric();
		/// <summary>
		/// These start at GLU's own defaults, so the fields match a fresh quadric without any call.
		/// </summary>
		QuadricDrawStyle drawStyle = QuadricDrawStyle.Fill;
		QuadricNormal normal = QuadricNormal.Smooth;

		internal IntPtr Handle
		{
			get { return quadric; }
		}

		public QuadricDrawStyle DrawStyle
		{
			get { return drawStyle; }
			set
			{
				drawStyle = value;
				Glu.gluQuadricDrawStyle(quadric, value);
			}
		}

		public QuadricNormal Normal
		{
			get { return normal; }
			set
			{
				normal = value;
				Glu.gluQuadricNormals(quadric, value);
			}
		}

		public void Delete()
		{
			if (quadric != IntPtr.Zero)
				Glu.gluDeleteQuadric(quadric);
			// Zeroing the handle makes a second Delete do nothing.
			quadric = IntPtr.Zero;
		}
	}

	/// <summary>
	/// 球。
	/// </summary>
	public class Sphere
	{
		/// <summary>
		/// The quadric is shared, not owned: its settings at draw time apply, and deleting it is
		/// left to the caller.
		/// </summary>
		QuadricObject quadric;
		double radius;
		int slices, stacks;

		public Sphere(QuadricObject quadric, double radius, int slices, int stacks)
		{
			this.quadric = quadric;
			this.radius = radius;
			this.slices = slices;
			this.stacks = stacks;
		}

		public void Draw()
		{
			// GLU draws the sphere around the origin of the current modelview matrix.
			Glu.gluSphere(quadric.Handle, radius, slices, stacks);
		}
	}

	/// <summary>
	/// 円柱（z 軸方向）。
	/// </summary>
	public class Cylinder
	{
		QuadricObject quadric;
		double baseRadius, topRadius, height;
		int slices, stacks;

		public Cylinder(QuadricObject quadric, double baseRadius, double topRadius, double height, int slices, int stacks)
		{
			this.quadric = quadric;
			this.baseRadius = baseRadius;
			this.topRadius = topRadius;
			this.height = height;
			this.slices = slices;
			this.stacks = stacks;
		}

		public void Draw()
		{
			// GLU draws from z = 0 with baseRadius to z = height with topRadius, with no end caps.
			Glu.gluCylinder(quadric.Handle, baseRadius, topRadius, height, slices, stacks);
		}
	}
}
