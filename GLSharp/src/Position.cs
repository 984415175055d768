/*
 * Stores an object's transform as float arrays: a world position, world rotation matrix and world
 * rotation origin, the same three relative to the parent, and a per-axis scale. ApplyPosition
 * multiplies these onto OpenGL's current matrix, and GetTransformMatrix builds the same product in
 * memory for transforming coordinates. Every change goes through a property setter or a
 * Translate/Rotate/Mult method, which copies values into the existing arrays. When a handler is
 * subscribed, it raises the matching change event with the operand and a snapshot of the old
 * value. Handlers receive an EventSender that can write the same fields back without raising
 * further events.
 */
using System;
using System.Collections.Generic;

using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace GLSharp
{
	/// <summary>
	/// This stores the object's position.
	/// </summary>
	public class Position : ICloneable
	{
		/// <summary>
		/// Vectors hold 3 floats and matrices 16. Getters hand out copies and setters copy element
		/// by element, so after construction these array instances stay owned by this Position.
		/// </summary>
		float[] positionWorld = new float[3];
		/// <summary>
		/// The 16 floats are passed unchanged to GL.MultMatrix in ApplyPosition, so they follow
		/// OpenGL's column-major layout.
		/// </summary>
		float[] rotationMatrixWorld = Matrix.IdentityF;
		float[] rotationOriginWorld = new float[3];
		float[] positionLocal = new float[3];
		float[] rotationMatrixLocal = Matrix.IdentityF;
		float[] rotationOriginLocal = new float[3];
		/// <summary>
		/// Starts at 1 on every axis, so a new Position applies no scaling.
		/// </summary>
		float[] scale = new float[] { 1, 1, 1 };

		// data
		/// <summary>
		/// Position relative to world coordinates.
		/// </summary>
		public float[] PositionWorld
		{
			get
			{
				// A copy, so editing the returned array cannot change the position without going
				// through the setter and its event.
				return (float[])positionWorld.Clone();
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				if (value.Length != 3)
				{
					throw new ArgumentException("配列の長さは3でなければなりません。", "value");
				}

				// The old value is only snapshotted when someone listens; with no handler the
				// cheaper copy below is used.
				if (positionWorldChange != null)
				{
					// Taken before the loop overwrites the array, so the event can report the
					// previous position.
					float[] arg = (float[])positionWorld.Clone();
					for (int i = 0; i < 3; i++)
						positionWorld[i] = value[i];
					// The new value is cloned so a handler holding args.arg is unaffected if the
					// caller later reuses its array.
					OnPositionWorldChange(new EventArgs((float[])value.Clone(), arg, OperationMethod.Replace));
				}
				else
				{
					for (int i = 0; i < 3; i++)
						positionWorld[i] = value[i];
				}
			}
		}
		/// <summary>
		/// Rotation matrix relative to world coordinates.
		/// </summary>
		public float[] RotationMatrixWorld
		{
			get
			{
				return (float[])rotationMatrixWorld.Clone();
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				if (value.Length != 16)
				{
					throw new ArgumentException("配列の長さは16でなければなりません。", "value");
				}

				// Same pattern as PositionWorld but with 16 elements; the whole matrix is replaced
				// and reported as OperationMethod.Replace.
				if (rotationWorldChange != null)
				{
					float[] arg = (float[])rotationMatrixWorld.Clone();
					for (int i = 0; i < 16; i++)
						rotationMatrixWorld[i] = value[i];
					OnRotationWorldChange(new EventArgs((float[])value.Clone(), arg, OperationMethod.Replace));
				}
				else
				{
					for (int i = 0; i < 16; i++)
						rotationMatrixWorld[i] = value[i];
				}
			}
		}
		/// <summary>
		/// Rotation origin on world coordinates.
		/// </summary>
		public float[] RotationOriginWorld
		{
			get
			{
				return (float[])rotationOriginWorld.Clone();
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				if (value.Length != 3)
				{
					throw new ArgumentException("配列の長さは3でなければなりません。", "value");
				}

				// The rotation origin is not used by ApplyPosition or GetTransformMatrix; it only
				// takes effect in later RotateOnWorld calls.
				if (rotationOriginWorldChange != null)
				{
					float[] arg = (float[])rotationOriginWorld.Clone();
					for (int i = 0; i < 3; i++)
						rotationOriginWorld[i] = value[i];
					OnRotationOriginWorldChange(new EventArgs((float[])value.Clone(), arg, OperationMethod.Replace));
				}
				else
				{
					for (int i = 0; i < 3; i++)
						rotationOriginWorld[i] = value[i];
				}
			}
		}
		/// <summary>
		/// Position relative to parent coordinates.
		/// </summary>
		public float[] PositionLocal
		{
			get
			{
				return (float[])positionLocal.Clone();
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				if (value.Length != 3)
				{
					throw new ArgumentException("配列の長さは3でなければなりません。", "value");
				}

				if (positionLocalChange != null)
				{
					float[] arg = (float[])positionLocal.Clone();
					for (int i = 0; i < 3; i++)
						positionLocal[i] = value[i];
					OnPositionLocalChange(new EventArgs((float[])value.Clone(), arg, OperationMethod.Replace));
				}
				else
				{
					for (int i = 0; i < 3; i++)
						positionLocal[i] = value[i];
				}
			}
		}
		/// <summary>
		/// Rotation matrix relative to parent coordinates.
		/// </summary>
		public float[] RotationMatrixLocal
		{
			get
			{
				return (float[])rotationMatrixLocal.Clone();
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				if (value.Length != 16)
				{
					throw new ArgumentException("配列の長さは16でなければなりません。", "value");
				}

				if (rotationLocalChange != null)
				{
					float[] arg = (float[])rotationMatrixLocal.Clone();
					for (int i = 0; i < 16; i++)
						rotationMatrixLocal[i] = value[i];
					OnRotationLocalChange(new EventArgs((float[])value.Clone(), arg, OperationMethod.Replace));
				}
				else
				{
					for (int i = 0; i < 16; i++)
						rotationMatrixLocal[i] = value[i];
				}
			}
		}
		/// <summary>
		/// Rotation origin on parent coordinates.
		/// </summary>
		public float[] RotationOriginLocal
		{
			get
			{
				return (float[])rotationOriginLocal.Clone();
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				if (value.Length != 3)
				{
					throw new ArgumentException("配列の長さは3でなければなりません。", "value");
				}

				// Read only by RotateOnLocal, so changing it leaves the current local rotation
				// matrix untouched.
				if (rotationOriginLocalChange != null)
				{
					float[] arg = (float[])rotationOriginLocal.Clone();
					for (int i = 0; i < 3; i++)
						rotationOriginLocal[i] = value[i];
					OnRotationOriginLocalChange(new EventArgs((float[])value.Clone(), arg, OperationMethod.Replace));
				}
				else
				{
					for (int i = 0; i < 3; i++)
						rotationOriginLocal[i] = value[i];
				}
			}
		}
		/// <summary>
		/// Scale.
		/// </summary>
		public float[] Scale
		{
			get
			{
				return (float[])scale.Clone();
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				if (value.Length != 3)
				{
					throw new ArgumentException("配列の長さは3でなければなりません。", "value");
				}

				// Scale is the last factor in ApplyPosition, so it acts on vertices before any
				// rotation or translation.
				if (scaleChange != null)
				{
					float[] arg = (float[])scale.Clone();
					for (int i = 0; i < 3; i++)
						scale[i] = value[i];
					OnScaleChange(new EventArgs((float[])value.Clone(), arg, OperationMethod.Replace));
				}
				else
				{
					for (int i = 0; i < 3; i++)
						scale[i] = value[i];
				}
			}
		}

		#region event
		/// <summary>
		/// Null until a handler is added; setters and methods test it to skip the snapshot and
		/// event work.
		/// </summary>
		PositionChangeEventHandler positionWorldChange;
		/// <summary>
		/// When the world coordinate of position changes, this event is raised.
		/// </summary>
		public event PositionChangeEventHandler PositionWorldChange
		{
			add
			{
				positionWorldChange += value;
			}
			remove
			{
				positionWorldChange -= value;
			}
		}
		PositionChangeEventHandler positionLocalChange;
		/// <summary>
		/// When the local coordinate of position changes, this event is raised.
		/// </summary>
		public event PositionChangeEventHandler PositionLocalChange
		{
			add
			{
				positionLocalChange += value;
			}
			remove
			{
				positionLocalChange -= value;
			}
		}
		PositionChangeEventHandler rotationWorldChange;
		/// <summary>
		/// When the world coordinate of rotation matrix changes, this event is raised.
		/// </summary>
		public event PositionChangeEventHandler RotationWorldChange
		{
			add
			{
				rotationWorldChange += value;
			}
			remove
			{
				rotationWorldChange -= value;
			}
		}
		PositionChangeEventHandler rotationLocalChange;
		/// <summary>
		/// When the local coordinate of rotation matrix changes, this event is raised.
		/// </summary>
		public event PositionChangeEventHandler RotationLocalChange
		{
			add
			{
				rotationLocalChange += value;
			}
			remove
			{
				rotationLocalChange -= value;
			}
		}
		PositionChangeEventHandler rotationOriginWorldChange;
		/// <summary>
		/// When the world coordinate of rotation origin changes, this event is raised.
		/// </summary>
		public event PositionChangeEventHandler RotationOriginWorldChange
		{
			add
			{
				rotationOriginWorldChange += value;
			}
			remove
			{
				rotationOriginWorldChange -= value;
			}
		}
		PositionChangeEventHandler rotationOriginLocalChange;
		/// <summary>
		/// When the local coordinate of rotation origin changes, this event is raised.
		/// </summary>
		public event PositionChangeEventHandler RotationOriginLocalChange
		{
			add
			{
				rotationOriginLocalChange += value;
			}
			remove
			{
				rotationOriginLocalChange -= value;
			}
		}
		PositionChangeEventHandler scaleChange;
		/// <summary>
		/// When the scale changes, this event is raised.
		/// </summary>
		public event PositionChangeEventHandler ScaleChange
		{
			add
			{
				scaleChange += value;
			}
			remove
			{
				scaleChange -= value;
			}
		}
		/// <summary>
		/// Public, so outside code can raise the event itself. Each call wraps this Position in a
		/// new EventSender.
		/// </summary>
		public void OnPositionWorldChange(EventArgs args)
		{
			if (positionWorldChange != null) positionWorldChange(new EventSender(this), args);
		}
		public void OnPositionLocalChange(EventArgs args)
		{
			if (positionLocalChange != null) positionLocalChange(new EventSender(this), args);
		}
		public void OnRotationWorldChange(EventArgs args)
		{
			if (rotationWorldChange != null) rotationWorldChange(new EventSender(this), args);
		}
		public void OnRotationLocalChange(EventArgs args)
		{
			if (rotationLocalChange != null) rotationLocalChange(new EventSender(this), args);
		}
		public void OnScaleChange(EventArgs args)
		{
			if (scaleChange != null) scaleChange(new EventSender(this), args);
		}
		public void OnRotationOriginWorldChange(EventArgs args)
		{
			if (rotationOriginWorldChange != null) rotationOriginWorldChange(new EventSender(this), args);
		}
		public void OnRotationOriginLocalChange(EventArgs args)
		{
			if (rotationOriginLocalChange != null) rotationOriginLocalChange(new EventSender(this), args);
		}

		/// <summary>
		/// Handlers get an EventSender instead of the Position, so they can read and write values
		/// but cannot trigger the change events again.
		/// </summary>
		public delegate void PositionChangeEventHandler(EventSender sender, EventArgs args);
		/// <summary>
		/// This is a kind of wrapper class of Position class for event.
		/// This class doesn't raise event and only provide interface to write position data.
		/// </summary>
		public class EventSender
		{
			/// <summary>
			/// The Position whose private arrays this wrapper reads and writes directly.
			/// </summary>
			Position sender;
			public EventSender(Position sender)
			{
				// A wrapper with no owner would fail on every property, so the null is rejected
				// here.
				if (sender == null)
				{
					throw new ArgumentNullException("sender");
				}
				this.sender = sender;
			}

			/// <summary>
			/// Copies straight into the owner's field and raises nothing, so a handler can correct
			/// a value during an event without recursion.
			/// </summary>
			public float[] PositionWorld
			{
				get
				{
					return (float[])sender.positionWorld.Clone();
				}
				set
				{
					if (value == null)
					{
						throw new ArgumentNullException("value");
					}
					if (value.Length != 3)
					{
						throw new ArgumentException("配列の長さは3でなければなりません。", "value");
					}

					for (int i = 0; i < 3; i++)
						sender.positionWorld[i] = value[i];
				}
			}
			public float[] PositionLocal
			{
				get
				{
					return (float[])sender.positionLocal.Clone();
				}
				set
				{
					if (value == null)
					{
						throw new ArgumentNullException("value");
					}
					if (value.Length != 3)
					{
						throw new ArgumentException("配列の長さは3でなければなりません。", "value");
					}

					for (int i = 0; i < 3; i++)
						sender.positionLocal[i] = value[i];
				}
			}
			public float[] Scale
			{
				get
				{
					return (float[])sender.scale.Clone();
				}
				set
				{
					if (value == null)
					{
						throw new ArgumentNullException("value");
					}
					if (value.Length != 3)
					{
						throw new ArgumentException("配列の長さは3でなければなりません。", "value");
					}

					for (int i = 0; i < 3; i++)
						sender.scale[i] = value[i];
				}
			}
			/// <summary>
			/// Writes the owner's world rotation matrix in place; the same 16-element check applies
			/// as on Position.RotationMatrixWorld.
			/// </summary>
			public float[] RotationMatrixWorld
			{
				get
				{
					return (float[])sender.rotationMatrixWorld.Clone();
				}
				set
				{
					if (value == null)
					{
						throw new ArgumentNullException("value");
					}
					if (value.Length != 16)
					{
						throw new ArgumentException("配列の長さは16でなければなりません。", "value");
					}

					for (int i = 0; i < 16; i++)
						sender.rotationMatrixWorld[i] = value[i];
				}
			}
			public float[] RotationMatrixLocal
			{
				get
				{
					return (float[])sender.rotationMatrixLocal.Clone();
				}
				set
				{
					if (value == null)
					{
						throw new ArgumentNullException("value");
					}
					if (value.Length != 16)
					{
						throw new ArgumentException("配列の長さは16でなければなりません。", "value");
					}

					for (int i = 0; i < 16; i++)
						sender.rotationMatrixLocal[i] = value[i];
				}
			}
			public float[] RotationOriginWorld
			{
				get
				{
					return (float[])sender.rotationOriginWorld.Clone();
				}
				set
				{
					if (value == null)
					{
						throw new ArgumentNullException("value");
					}
					if (value.Length != 3)
					{
						throw new ArgumentException("配列の長さは3でなければなりません。", "value");
					}

					for (int i = 0; i < 3; i++)
						sender.rotationOriginWorld[i] = value[i];
				}
			}
			public float[] RotationOriginLocal
			{
				get
				{
					return (float[])sender.rotationOriginLocal.Clone();
				}
				set
				{
					if (value == null)
					{
						throw new ArgumentNullException("value");
					}
					if (value.Length != 3)
					{
						throw new ArgumentException("配列の長さは3でなければなりません。", "value");
					}

					for (int i = 0; i < 3; i++)
						sender.rotationOriginLocal[i] = value[i];
				}
			}
		}
		/// <summary>
		/// Inside Position this name hides System.EventArgs, so code here that means the framework
		/// type must qualify it.
		/// </summary>
		public class EventArgs
		{
			/// <summary>
			/// The operand of the change, read according to method: the new value for Replace, the
			/// added vector for Add, or the factor matrix for MultL and MultR.
			/// </summary>
			public float[] arg;
			/// <summary>
			/// Snapshot of the field before the change. With it and arg a handler can rebuild the
			/// new value, e.g. Add with oldValue (1,2,3) and arg (0,0,5) gives (1,2,8).
			/// </summary>
			public float[] oldValue;
			public OperationMethod method;
			public EventArgs(float[] arg, float[] oldValue, OperationMethod method)
			{
				this.arg = arg;
				this.oldValue = oldValue;
				this.method = method;
			}
		}
		/// <summary>
		/// MultL means new = arg × old (arg on the left); MultR means new = old × arg.
		/// </summary>
		public enum OperationMethod
		{
			Replace,
			Add,
			Mult,
			MultL,
			MultR,
		}
		#endregion
		
		// constructor
		/// <summary>
		/// Default.
		/// </summary>
		public Position()
		{
		}
		/// <summary>
		/// Initialize only positionWorld.
		/// </summary>
		/// <param name="positionWorld"></param>
		public Position(float[] positionWorld)
		{
			// Only the length is checked. The array is stored as given, so it is shared with the
			// caller rather than copied.
			if (positionWorld.Length != 3)
				throw new ArgumentException("Lenthが3ではありません。", "positionWorld");
			this.positionWorld = positionWorld;
		}
		public Position(float[] positionWorld, float[] positionLocal)
		{
			if (positionWorld.Length != 3)
				throw new ArgumentException("Lenthが3ではありません。", "positionWorld");
			if (positionLocal.Length != 3)
				throw new ArgumentException("Lenthが3ではありません。", "positionLocal");
			// Both arrays are kept by reference, like the single-argument constructor; the other
			// fields keep their defaults.
			this.positionWorld = positionWorld;
			this.positionLocal = positionLocal;
		}

		// action
		/// <summary>
		/// GL.Translate and GL.Scale actually.
		/// </summary>
		public void ApplyPosition()
		{
			// OpenGL post-multiplies the current matrix, so vertices are affected in reverse
			// order: scale, local rotation, local translation, world rotation, then world
			// translation. The current matrix is changed cumulatively; no push or pop happens
			// here.
			GL.Translate(positionWorld[0], positionWorld[1], positionWorld[2]);
			GL.MultMatrix(rotationMatrixWorld);
			GL.Translate(positionLocal[0], positionLocal[1], positionLocal[2]);
			GL.MultMatrix(rotationMatrixLocal);
			GL.Scale(scale[0], scale[1], scale[2]);
		}
		/// <summary>
		/// It calculates the transform matrix from Position's values.
		/// If you use OpenGL, it's equal to the value when you do gl.LoadIdentity after a series (glTranslatef, glRotatef and glScalef) of commands in the ApplyPosition().
		/// </summary>
		/// <returns></returns>
		public float[] GetTransformMatrix()
		{
			// Builds the same product as ApplyPosition. Each Matrix.Multiply call is read back
			// through its first argument, so targetMatrix accumulates left to right.
			float[] targetMatrix = Matrix.GetTranslation(positionWorld);
			Matrix.Multiply(targetMatrix, rotationMatrixWorld);

			Matrix.Multiply(targetMatrix, Matrix.GetTranslation(positionLocal));
			Matrix.Multiply(targetMatrix, rotationMatrixLocal);
			Matrix.Multiply(targetMatrix, Matrix.GetScaling(scale));
			return targetMatrix;
		}
		/// <summary>
		/// Transform the value of coord at this position.
		/// </summary>
		/// <param name="coord"></param>
		/// <returns></returns>
		public float[] GetTransformedCoord(float[] coord)
		{
			// Returns a transformed copy and leaves coord as it was; the matrix is rebuilt on
			// every call.
			return Matrix.GetTransformedCoord(coord, GetTransformMatrix());
		}
		/// <summary>
		/// Transform the value of coord at this position.
		/// </summary>
		/// <param name="coord"></param>
		/// <returns></returns>
		public void TransformCoord(float[] coord)
		{
			// Returns nothing, so the result is written back into coord itself.
			Matrix.TransformCoord(coord, GetTransformMatrix());
		}
		/// <summary>
		/// Translate on the world coordinate.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		public void TranslateOnWorld(float x, float y, float z)
		{
			// Relative move: the event carries the offset as arg with Add, not the resulting
			// position.
			if (positionWorldChange != null)
			{
				float[] arg = (float[])positionWorld.Clone();
				// Adds into the existing array, e.g. (1,2,3) moved by (0,0,5) becomes (1,2,8).
				Vector.Add(positionWorld, x, y, z);
				OnPositionWorldChange(new EventArgs(new float[] { x, y, z }, arg, OperationMethod.Add));
			}
			else
			{
				Vector.Add(positionWorld, x, y, z);
			}
		}
		/// <summary>
		/// Translate on the world coordinate.
		/// </summary>
		/// <param name="parallel"></param>
		public void TranslateOnWorld(float[] t)
		{
			// Only the first three elements are used; a shorter array throws an index exception
			// before anything changes.
			TranslateOnWorld(t[0], t[1], t[2]);
		}
		/// <summary>
		/// Translate on local coordinate.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		public void TranslateOnLocal(float x, float y, float z)
		{
			if (positionLocalChange != null)
			{
				float[] arg = (float[])positionLocal.Clone();
				Vector.Add(positionLocal, x, y, z);
				OnPositionLocalChange(new EventArgs(new float[] { x, y, z }, arg, OperationMethod.Add));
			}
			else
			{
				Vector.Add(positionLocal, x, y, z);
			}
		}
		/// <summary>
		/// Translate on local coordinate.
		/// </summary>
		/// <param name="parallel"></param>
		public void TranslateOnLocal(float[] t)
		{
			TranslateOnLocal(t[0], t[1], t[2]);
		}
		/// <summary>
		/// Move to target position.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		public void TranslateAtWorld(float x, float y, float z)
		{
			// Absolute move. It behaves like the PositionWorld setter but takes three floats, so
			// no length check is needed.
			if (positionWorldChange != null)
			{
				float[] arg = (float[])positionWorld.Clone();
				positionWorld[0] = x;
				positionWorld[1] = y;
				positionWorld[2] = z;
				OnPositionWorldChange(new EventArgs(new float[] { x, y, z }, arg, OperationMethod.Replace));
			}
			else
			{
				positionWorld[0] = x;
				positionWorld[1] = y;
				positionWorld[2] = z;
			}
		}
		/// <summary>
		/// Move to target position.
		/// </summary>
		/// <param name="parallel"></param>
		public void TranslateAtWorld(float[] t)
		{
			TranslateAtWorld(t[0], t[1], t[2]);
		}
		/// <summary>
		/// Move to target position relative to parent coordinates.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		public void TranslateAtLocal(float x, float y, float z)
		{
			// Absolute move in parent coordinates, reported as Replace with the new local position
			// as arg.
			if (positionLocalChange != null)
			{
				float[] arg = (float[])positionLocal.Clone();
				positionLocal[0] = x;
				positionLocal[1] = y;
				positionLocal[2] = z;
				OnPositionLocalChange(new EventArgs(new float[] { x, y, z }, arg, OperationMethod.Replace));
			}
			else
			{
				positionLocal[0] = x;
				positionLocal[1] = y;
				positionLocal[2] = z;
			}
		}
		/// <summary>
		/// Move to target position relative to parent coordinates.
		/// </summary>
		/// <param name="parallel"></param>
		public void TranslateAtLocal(float[] t)
		{
			TranslateAtLocal(t[0], t[1], t[2]);
		}
		/// <summary>
		/// Rotate on local coordinate.
		/// </summary>
		/// <param name="degree"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		public void RotateOnLocal(float degree, float x, float y, float z)
		{
			RotateOnLocal(degree, new float[] { x, y, z });
		}
		/// <summary>
		/// Rotate on local coordinate.
		/// </summary>
		/// <param name="degree"></param>
		/// <param name="axis"></param>
		public void RotateOnLocal(float degree, float[] axis)
		{
			// The rotation is wrapped between a translation by the local rotation origin and one
			// by its negation, so it pivots around rotationOriginLocal rather than the local
			// origin.
			float[] rotationMatrix = Matrix.IdentityF;
			Matrix.Translate(rotationMatrix, rotationOriginLocal[0], rotationOriginLocal[1], rotationOriginLocal[2]);
			Matrix.Rotate(rotationMatrix, degree, axis);
			Matrix.Translate(rotationMatrix, -rotationOriginLocal[0], -rotationOriginLocal[1], -rotationOriginLocal[2]);

			if (rotationLocalChange != null)
			{
				float[] arg = (float[])rotationMatrixLocal.Clone();
				// Cloned before the multiply below overwrites rotationMatrix, so the event reports
				// the incremental rotation and not the combined result.
				float[] arg2 = (float[])rotationMatrix.Clone();
				// new local matrix = incremental rotation × old one. The product lands in
				// rotationMatrix and is copied into the existing field array, matching the MultL
				// tag in the event.
				Matrix.Multiply(rotationMatrix, rotationMatrixLocal);
				rotationMatrix.CopyTo(rotationMatrixLocal, 0);
				OnRotationLocalChange(new EventArgs(arg2, arg, OperationMethod.MultL));
			}
			else
			{
				Matrix.Multiply(rotationMatrix, rotationMatrixLocal);
				rotationMatrix.CopyTo(rotationMatrixLocal, 0);
			}
		}
		/// <summary>
		/// Rotate on world coordinate.
		/// </summary>
		/// <param name="degree"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		public void RotateOnWorld(float degree, float x, float y, float z)
		{
			RotateOnWorld(degree, new float[] { x, y, z });
		}
		/// <summary>
		/// Rotate on world coordinate.
		/// </summary>
		/// <param name="degree"></param>
		/// <param name="axis"></param>
		public void RotateOnWorld(float degree, float[] axis)
		{
			// Same construction as RotateOnLocal, pivoting around rotationOriginWorld and updating
			// the world matrix.
			float[] rotationMatrix = Matrix.IdentityF;
			Matrix.Translate(rotationMatrix, rotationOriginWorld[0], rotationOriginWorld[1], rotationOriginWorld[2]);
			Matrix.Rotate(rotationMatrix, degree, axis);
			Matrix.Translate(rotationMatrix, -rotationOriginWorld[0], -rotationOriginWorld[1], -rotationOriginWorld[2]);

			if (rotationWorldChange != null)
			{
				float[] arg = (float[])rotationMatrixWorld.Clone();
				float[] arg2 = (float[])rotationMatrix.Clone();
				Matrix.Multiply(rotationMatrix, rotationMatrixWorld);
				rotationMatrix.CopyTo(rotationMatrixWorld, 0);
				OnRotationWorldChange(new EventArgs(arg2, arg, OperationMethod.MultL));
			}
			else
			{
				Matrix.Multiply(rotationMatrix, rotationMatrixWorld);
				rotationMatrix.CopyTo(rotationMatrixWorld, 0);
			}
		}
		/// <summary>
		/// Multiply rotation matrix on world rotation matrix.
		/// </summary>
		/// <param name="rotationMatrix"></param>
		public void MultRotationOnWorld(float[] rotationMatrix, bool multFromLeft)
		{
			// No length check is made on rotationMatrix here, unlike the RotationMatrixWorld
			// setter.
			if (rotationWorldChange != null)
			{
				// arg is the supplied factor and arg2 the old world matrix, passed to EventArgs as
				// arg and oldValue.
				float[] arg = (float[])rotationMatrix.Clone();
				float[] arg2 = (float[])rotationMatrixWorld.Clone();
				if (multFromLeft)
				{
					// A left product needs a fresh array because the target is the second operand;
					// the result is then copied into the existing field array.
					float[] newMatrix = Matrix.GetMultiplied(rotationMatrix, rotationMatrixWorld);
					newMatrix.CopyTo(rotationMatrixWorld, 0);
				}
				else
				{
					// Right multiplication writes the product into rotationMatrixWorld itself, so
					// no extra copy is needed.
					Matrix.Multiply(rotationMatrixWorld, rotationMatrix);
				}
				OnRotationWorldChange(new EventArgs(arg, arg2, multFromLeft ? OperationMethod.MultL : OperationMethod.MultR));
			}
			else
			{
				if (multFromLeft)
				{
					float[] newMatrix = Matrix.GetMultiplied(rotationMatrix, rotationMatrixWorld);
					newMatrix.CopyTo(rotationMatrixWorld, 0);
				}
				else
				{
					Matrix.Multiply(rotationMatrixWorld, rotationMatrix);
				}
			}
		}
		/// <summary>
		/// Multiply rotation matrix on local rotation matrix.
		/// </summary>
		/// <param name="rotationMatrix"></param>
		public void MultRotationOnLocal(float[] rotationMatrix, bool multFromLeft)
		{
			// Same flow as MultRotationOnWorld, applied to the local rotation matrix.
			if (rotationLocalChange != null)
			{
				float[] arg = (float[])rotationMatrix.Clone();
				float[] arg2 = (float[])rotationMatrixLocal.Clone();
				if (multFromLeft)
				{
					float[] newMatrix = Matrix.GetMultiplied(rotationMatrix, rotationMatrixLocal);
					newMatrix.CopyTo(rotationMatrixLocal, 0);
				}
				else
				{
					Matrix.Multiply(rotationMatrixLocal, rotationMatrix);
				}
				OnRotationLocalChange(new EventArgs(arg, arg2, multFromLeft ? OperationMethod.MultL : OperationMethod.MultR));
			}
			else
			{
				if (multFromLeft)
				{
					float[] newMatrix = Matrix.GetMultiplied(rotationMatrix, rotationMatrixLocal);
					newMatrix.CopyTo(rotationMatrixLocal, 0);
				}
				else
				{
					Matrix.Multiply(rotationMatrixLocal, rotationMatrix);
				}
			}
		}
		/// <summary>
		/// Copy the value of this position to target position.
		/// </summary>
		/// <param name="target"></param>
		public void CopyTo(Position target)
		{
			// Goes through the target's public setters, so each of the seven assignments can raise
			// the target's change event, even if the value is unchanged. The getters return
			// copies, so the two Positions never share arrays.
			target.PositionWorld = PositionWorld;
			target.PositionLocal = PositionLocal;
			target.RotationMatrixWorld = RotationMatrixWorld;
			target.RotationMatrixLocal = RotationMatrixLocal;
			target.RotationOriginWorld = RotationOriginWorld;
			target.RotationOriginLocal = RotationOriginLocal;
			target.Scale = Scale;
		}

		// cloner
		#region Clone

		public object Clone()
		{
			// The new Position starts with no handlers, so event subscriptions are not carried
			// over to the clone.
			Position result = new Position();

			// Each array is cloned so that changes to the clone never reach this Position.
			result.positionLocal = (float[])positionLocal.Clone();
			result.positionWorld = (float[])positionWorld.Clone();

			result.rotationOriginLocal = (float[])rotationOriginLocal.Clone();

			result.rotationMatrixLocal = (float[])rotationMatrixLocal.Clone();
			result.rotationMatrixWorld = (float[])rotationMatrixWorld.Clone();

			result.rotationOriginWorld = (float[])rotationOriginWorld.Clone();
			result.scale = (float[])scale.Clone();
			return result;
		}
		#endregion

	}
}
