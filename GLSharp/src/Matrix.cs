using System;

namespace GLSharp
{
	/// <summary>
	/// 4x4 matrices as float[16] in OpenGL's column-major order, as GL.MultMatrix takes them.
	/// </summary>
	public static class Matrix
	{
		/// <summary>
		/// A new identity matrix each time.
		/// </summary>
		public static float[] IdentityF
		{
			get { return new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }; }
		}

		public static float[] GetTranslation(float[] t)
		{
			float[] m = IdentityF;
			m[12] = t[0];
			m[13] = t[1];
			m[14] = t[2];
			return m;
		}

		public static float[] GetScaling(float[] s)
		{
			float[] m = IdentityF;
			m[0] = s[0];
			m[5] = s[1];
			m[10] = s[2];
			return m;
		}

		/// <summary>
		/// a·b as a new matrix.
		/// </summary>
		public static float[] GetMultiplied(float[] a, float[] b)
		{
			float[] m = new float[16];
			for (int col = 0; col < 4; col++)
				for (int row = 0; row < 4; row++)
					for (int k = 0; k < 4; k++)
						m[col * 4 + row] += a[k * 4 + row] * b[col * 4 + k];
			return m;
		}

		/// <summary>
		/// a = a·b, in place.
		/// </summary>
		public static void Multiply(float[] a, float[] b)
		{
			GetMultiplied(a, b).CopyTo(a, 0);
		}

		/// <summary>
		/// m = m·T, as glTranslate.
		/// </summary>
		public static void Translate(float[] m, float x, float y, float z)
		{
			Multiply(m, GetTranslation(new float[] { x, y, z }));
		}

		/// <summary>
		/// m = m·R, R turning degree degrees about axis, as glRotate.
		/// </summary>
		public static void Rotate(float[] m, float degree, float[] axis)
		{
			double len = Math.Sqrt(axis[0] * axis[0] + axis[1] * axis[1] + axis[2] * axis[2]);
			float x = (float)(axis[0] / len), y = (float)(axis[1] / len), z = (float)(axis[2] / len);
			double rad = degree * Math.PI / 180.0;
			float c = (float)Math.Cos(rad), s = (float)Math.Sin(rad), t = 1 - c;
			Multiply(m, new float[] {
				x * x * t + c, y * x * t + z * s, x * z * t - y * s, 0,
				x * y * t - z * s, y * y * t + c, y * z * t + x * s, 0,
				x * z * t + y * s, y * z * t - x * s, z * z * t + c, 0,
				0, 0, 0, 1 });
		}

		/// <summary>
		/// m·coord as a new point.
		/// </summary>
		public static float[] GetTransformedCoord(float[] coord, float[] m)
		{
			float[] result = new float[3];
			for (int row = 0; row < 3; row++)
				result[row] = m[row] * coord[0] + m[4 + row] * coord[1] + m[8 + row] * coord[2] + m[12 + row];
			return result;
		}

		/// <summary>
		/// coord = m·coord, in place.
		/// </summary>
		public static void TransformCoord(float[] coord, float[] m)
		{
			GetTransformedCoord(coord, m).CopyTo(coord, 0);
		}
	}

	public static class Vector
	{
		public static void Add(float[] v, float x, float y, float z)
		{
			v[0] += x;
			v[1] += y;
			v[2] += z;
		}
	}
}
