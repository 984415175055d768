/*
 * Tests Position, which holds world and local translation and rotation plus a scale, against the
 * matrix OpenGL itself builds, comparing floats to three decimals through Near. The tests check
 * that ApplyPosition, GetTransformMatrix and the coordinate transforms agree. They also cover
 * rotation about a set origin, left versus right multiplication of rotations, the contents of
 * change events, and the independence of copies and clones.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using GLSharp;
using OpenTK.Graphics.OpenGL;
using Xunit;

public class PositionTests
{
	static void Near(float[] expected, float[] actual)
	{
		Assert.Equal(expected.Length, actual.Length);
		for (int i = 0; i < expected.Length; i++)
			Assert.Equal(expected[i], actual[i], 3);
	}

	[Fact]
	public void TransformMatrixIsWhatApplyPositionMultipliesOntoGL()
	{
		var p = new Position();
		p.TranslateOnWorld(1, 2, 3);
		p.RotateOnWorld(30, 0, 0, 1);
		p.TranslateOnLocal(4, 0, 0);
		p.RotateOnLocal(45, 0, 1, 0);
		p.Scale = new float[] { 2, 2, 2 };

		using (var control = new Control())
		using (new RenderingContext(control))
		{
			GL.MatrixMode(MatrixMode.Modelview);
			GL.LoadIdentity();
			p.ApplyPosition();
			var gl = new float[16];
			GL.GetFloat(GetPName.ModelviewMatrix, gl);
			// The modelview read back after ApplyPosition from identity must equal
			// GetTransformMatrix, so both build the same column-major matrix.
			Near(gl, p.GetTransformMatrix());

			var coord = new float[] { 1, 1, 1 };
			var expected = new float[3];
			for (int row = 0; row < 3; row++)
				expected[row] = gl[row] + gl[4 + row] + gl[8 + row] + gl[12 + row];
			Near(expected, p.GetTransformedCoord(coord));
			p.TransformCoord(coord);
			Near(expected, coord);
		}
	}

	[Fact]
	public void RotationAboutAnOriginKeepsThatPointFixed()
	{
		var p = new Position { RotationOriginLocal = new float[] { 1, 0, 0 } };
		p.RotateOnLocal(90, 0, 0, 1);
		Near(new float[] { 1, 0, 0 }, p.GetTransformedCoord(new float[] { 1, 0, 0 }));
		// With origin (1,0,0), the point (2,0,0) lies 1 along x from it; a 90° turn about z moves
		// that offset to 1 along y, giving (1,1,0).
		Near(new float[] { 1, 1, 0 }, p.GetTransformedCoord(new float[] { 2, 0, 0 }));

		var w = new Position { RotationOriginWorld = new float[] { 0, 1, 0 } };
		w.RotateOnWorld(180, 0, 0, 1);
		// The world origin lies 1 below (0,1,0), and a 180° turn puts it 1 above, at (0,2,0).
		Near(new float[] { 0, 2, 0 }, w.GetTransformedCoord(new float[] { 0, 0, 0 }));
	}

	[Fact]
	public void RotationsMultiplyFromTheLeftOrTheRight()
	{
		var rotation = Matrix.IdentityF;
		Matrix.Rotate(rotation, 90, new float[] { 0, 0, 1 });
		var scaling = Matrix.GetScaling(new float[] { 2, 1, 1 });
		var x = new float[] { 1, 0, 0 };

		var left = new Position { RotationMatrixWorld = rotation };
		left.MultRotationOnWorld(scaling, true);
		// With true the new matrix multiplies from the left, so the rotation acts first: x turns
		// to (0,1,0), which scaling along x leaves alone. With false the scaling acts first,
		// giving (2,0,0), which then turns to (0,2,0).
		Near(new float[] { 0, 1, 0 }, left.GetTransformedCoord(x));
		var right = new Position { RotationMatrixWorld = rotation };
		right.MultRotationOnWorld(scaling, false);
		Near(new float[] { 0, 2, 0 }, right.GetTransformedCoord(x));

		var local = new Position { RotationMatrixLocal = rotation };
		local.MultRotationOnLocal(scaling, true);
		Near(new float[] { 0, 1, 0 }, local.GetTransformedCoord(x));
		local = new Position { RotationMatrixLocal = rotation };
		local.MultRotationOnLocal(scaling, false);
		Near(new float[] { 0, 2, 0 }, local.GetTransformedCoord(x));
	}

	[Fact]
	public void ChangeEventsTellTheOldValueTheArgumentAndTheMethod()
	{
		var p = new Position();
		var events = new List<Position.EventArgs>();
		p.PositionWorldChange += (s, e) => events.Add(e);
		// This handler changes Scale during the event, and the final check shows that the change
		// sticks.
		p.RotationLocalChange += (s, e) => { events.Add(e); s.Scale = new float[] { 3, 3, 3 }; };
		p.RotationWorldChange += (s, e) => events.Add(e);

		p.TranslateOnWorld(1, 2, 3);
		p.PositionWorld = new float[] { 5, 5, 5 };
		p.RotateOnLocal(90, 0, 0, 1);
		p.MultRotationOnWorld(Matrix.GetScaling(new float[] { 2, 2, 2 }), false);

		// Translating adds, the setter replaces, RotateOnLocal multiplies from the left, and the
		// false flag multiplies from the right.
		Assert.Equal(new[] { Position.OperationMethod.Add, Position.OperationMethod.Replace, Position.OperationMethod.MultL, Position.OperationMethod.MultR },
			events.ConvertAll(e => e.method).ToArray());
		Near(new float[] { 1, 2, 3 }, events[0].arg);
		Near(new float[] { 0, 0, 0 }, events[0].oldValue);
		Near(new float[] { 1, 2, 3 }, events[1].oldValue);
		Near(Matrix.IdentityF, events[2].oldValue);
		Near(p.RotationMatrixLocal, events[2].arg);
		Near(new float[] { 2, 0, 0, 0, 0, 2, 0, 0, 0, 0, 2, 0, 0, 0, 0, 1 }, events[3].arg);
		Near(new float[] { 3, 3, 3 }, p.Scale);
	}

	[Fact]
	public void CopiesAndClonesAreIndependent()
	{
		var p = new Position(new float[] { 1, 2, 3 }, new float[] { 4, 5, 6 });
		p.RotateOnWorld(90, 1, 0, 0);
		p.Scale = new float[] { 2, 3, 4 };

		var copy = new Position();
		p.CopyTo(copy);
		var clone = (Position)p.Clone();
		Near(p.GetTransformMatrix(), copy.GetTransformMatrix());
		Near(p.GetTransformMatrix(), clone.GetTransformMatrix());

		p.TranslateOnLocal(1, 1, 1);
		p.RotateOnLocal(10, 0, 1, 0);
		// Later edits to the original leave the clone's local position (the constructor's second
		// array) unchanged, and copy and clone still match each other.
		Near(new float[] { 4, 5, 6 }, clone.PositionLocal);
		Near(copy.GetTransformMatrix(), clone.GetTransformMatrix());
	}
}
