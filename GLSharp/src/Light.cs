using OpenTK.Graphics.OpenGL;

namespace GLSharp
{
	public enum LightType
	{
		/// <summary>
		/// A light at a point (w = 1).
		/// </summary>
		Positional,
		/// <summary>
		/// A light from a direction, infinitely far (w = 0).
		/// </summary>
		Directional,
	}

	/// <summary>
	/// ライト。作成時に位置と向きを設定し、ライティングとライトを有効にする。
	/// </summary>
	public class Light
	{
		public Light(LightName name, LightType type, float px, float py, float pz, float dx, float dy, float dz)
		{
			GL.Light(name, LightParameter.Position, new float[] { px, py, pz, type == LightType.Positional ? 1 : 0 });
			GL.Light(name, LightParameter.SpotDirection, new float[] { dx, dy, dz });
			GL.Enable(EnableCap.Lighting);
			GL.Enable((EnableCap)name);
		}
	}
}
