using System;
using System.Drawing;

using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace GLSharp
{
	public enum ProjectionMode
	{
		Perspective,
	}

	/// <summary>
	/// カメラ。視点・注視点・上方向と、透視投影のパラメータを持つ。
	/// </summary>
	public class Camera
	{
		Vector3d eye;
		Vector3d center;
		Vector3d up;
		double aspect = 1;

		/// <summary>
		/// 視野角（度）
		/// </summary>
		public double fovy = 45;
		public double zNear = 0.1;
		public double zFar = 100;

		ProjectionMode projectionMode = ProjectionMode.Perspective;

		public Camera(double eyeX, double eyeY, double eyeZ,
			double centerX, double centerY, double centerZ,
			double upX, double upY, double upZ)
		{
			eye = new Vector3d(eyeX, eyeY, eyeZ);
			center = new Vector3d(centerX, centerY, centerZ);
			up = new Vector3d(upX, upY, upZ);
		}

		public ProjectionMode ProjectionMode
		{
			get { return projectionMode; }
			set { projectionMode = value; }
		}

		/// <summary>
		/// Takes the aspect ratio from the size of the viewport; an empty height keeps the last one.
		/// </summary>
		public void SetAspect(Size size)
		{
			if (size.Height > 0)
				aspect = (double)size.Width / size.Height;
		}

		/// <summary>
		/// Multiplies the perspective projection onto the current matrix, as gluPerspective.
		/// </summary>
		public void ApplyProjection()
		{
			Matrix4d projection = Matrix4d.CreatePerspectiveFieldOfView(fovy * Math.PI / 180.0, aspect, zNear, zFar);
			GL.MultMatrix(ref projection);
		}

		/// <summary>
		/// Multiplies the view from eye to center onto the current matrix, as gluLookAt.
		/// </summary>
		public void ApplyView()
		{
			Matrix4d view = Matrix4d.LookAt(eye, center, up);
			GL.MultMatrix(ref view);
		}
	}
}
