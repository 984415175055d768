/*
 * Checks that OwnedItemCollection keeps each item's owner in step with list edits and that
 * ArrayCloner copies arrays deeply. It also checks that Camera and Light set the same GL state as
 * the fixed-function calls they wrap, and that CharSize matches a native size layout. The GL tests
 * create a RenderingContext on a plain Control only so there is a current context to read state
 * back from.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GLSharp;
using OpenTK.Graphics.OpenGL;
using Xunit;

public class OwnedItemCollectionTests
{
	class Node : IItemCollectionOwner<Node>, IOwnedItem<Node>
	{
		public Node Owner { get; set; }
		public Nodes Children;
		public IList<Node> ItemCollection => Children;
		public Node() => Children = new Nodes(this);
	}

	class Nodes : OwnedItemCollection<Node, Node>
	{
		public readonly List<string> Events = new List<string>();

		public Nodes(Node owner) : base(owner)
		{
			AddItem += (s, e) => Events.Add("add " + e.Index);
			RemoveItem += (s, e) => Events.Add("remove " + e.Index);
		}

		/// <summary>
		/// The collection calls this to set or clear an item's Owner as items are added and
		/// removed.
		/// </summary>
		protected override void SetItemOwner(Node item, Node owner) => item.Owner = owner;
	}

	[Fact]
	public void EditsKeepEachItemsOwner()
	{
		var root = new Node();
		Node a = new Node(), b = new Node(), c = new Node();
		root.Children.Add(a);
		root.Children.Insert(0, b);
		Assert.Same(root, a.Owner);
		Assert.Same(root, b.Owner);

		root.Children[1] = c;
		Assert.Null(a.Owner);
		Assert.Same(root, c.Owner);
		Assert.True(root.Children.Remove(b));
		Assert.Null(b.Owner);
		root.Children.Clear();
		Assert.Null(c.Owner);
		Assert.Empty(root.Children);
		// Trace: adding a gives add 0, and inserting b at 0 gives add 0. Setting index 1 removes
		// a, reported as -1, and adds c at 1. Removing b and clearing c each report -1.
		Assert.Equal(new[] { "add 0", "add 0", "remove -1", "add 1", "remove -1", "remove -1" }, root.Children.Events);
	}

	[Fact]
	public void ItemMovesFromItsOldOwner()
	{
		Node first = new Node(), second = new Node(), item = new Node();
		first.Children.Add(item);
		second.Children.Add(item);
		Assert.Empty(first.Children);
		// The move takes the item out of its first owner's list before it joins the second.
		Assert.Equal(new[] { "add 0", "remove -1" }, first.Children.Events);
		Assert.Same(second, item.Owner);
		Assert.Same(item, second.Children[0]);
	}

	[Fact]
	public void AnItemCannotOwnItselfAndIsAddedOnce()
	{
		var root = new Node();
		Assert.Throws<ArgumentException>(() => root.Children.Add(root));
		Assert.Throws<ArgumentNullException>(() => root.Children.Add(null));
		var item = new Node();
		root.Children.Add(item);
		root.Children.Add(item);
		root.Children.Insert(0, item);
		Assert.Single(root.Children);
		// Repeated Add and Insert of an item already owned are ignored, so only the first add
		// raised an event.
		Assert.Single(root.Children.Events);
	}
}

public class ArrayClonerTests
{
	class Box : ICloneable
	{
		public int Value;
		public object Clone() => new Box { Value = Value };
	}

	[Fact]
	public void JaggedArraysAreClonedRowByRow()
	{
		var source = new[] { new[] { 1, 2 }, null, new[] { 3 } };
		var clone = ArrayCloner.Clone(source);
		Assert.Equal(source, clone);
		Assert.NotSame(source[0], clone[0]);
		// Rows are copied one by one: changing a cloned row leaves the source unchanged, and null
		// rows and a null array stay null.
		Assert.Null(clone[1]);
		clone[0][0] = 9;
		Assert.Equal(1, source[0][0]);
		Assert.Null(ArrayCloner.Clone<int>(null));
	}

	[Fact]
	public void CloneablesAreClonedOneByOne()
	{
		var array = new[] { new Box { Value = 1 }, new Box { Value = 2 } };
		var arrayClone = ArrayCloner.CloneCloneable(array);
		var listClone = ArrayCloner.CloneCloneable(new List<Box>(array));
		for (int i = 0; i < 2; i++)
		{
			Assert.NotSame(array[i], arrayClone[i]);
			Assert.NotSame(array[i], listClone[i]);
			Assert.Equal(array[i].Value, arrayClone[i].Value);
			Assert.Equal(array[i].Value, listClone[i].Value);
		}
	}
}

public class DrawingTests
{
	static float[] Get(GetPName name)
	{
		var m = new float[16];
		GL.GetFloat(name, m);
		return m;
	}

	[Fact]
	public void CameraProjectsAndLooksAsGluDoes()
	{
		using (var control = new Control())
		using (new RenderingContext(control))
		{
			var cam = new Camera(100, 0, 0, 0, 0, 0, 0, 1, 0) { fovy = 90, zNear = 1, zFar = 201 };
			cam.SetAspect(new Size(200, 100));
			GL.MatrixMode(MatrixMode.Projection);
			GL.LoadIdentity();
			cam.ApplyProjection();
			var p = Get(GetPName.ProjectionMatrix);
			// With fovy 90 and aspect 200/100 = 2, f = 1/tan(45°) = 1, so p[0] = 1/2 and p[5] = 1.
			// Then p[10] = (201+1)/(1-201) = -1.01 and p[14] = 2·201·1/(1-201) = -2.01.
			Assert.Equal(0.5f, p[0], 4);
			Assert.Equal(1f, p[5], 4);
			Assert.Equal(-1.01f, p[10], 4);
			Assert.Equal(-1f, p[11], 4);
			Assert.Equal(-2.01f, p[14], 4);

			// Looking from +x at the origin: the origin is 100 ahead (-z), +z of the world is to the left.
			GL.MatrixMode(MatrixMode.Modelview);
			GL.LoadIdentity();
			cam.ApplyView();
			var v = Get(GetPName.ModelviewMatrix);
			Assert.Equal(-100f, v[14], 3);
			// The side axis is forward (-1,0,0) × up (0,1,0) = (0,0,-1), which gives v[8] = -1,
			// and the backward axis (1,0,0) gives v[2] = 1.
			Assert.Equal(-1f, v[8], 4);
			Assert.Equal(1f, v[5], 4);
			Assert.Equal(1f, v[2], 4);
		}
	}

	[Fact]
	public void CharSizeHasTheLayoutOfANativeSize()
	{
		// The asserts require 8 bytes in all, with cy at offset 4: two 4-byte fields in order.
		Assert.Equal(8, System.Runtime.InteropServices.Marshal.SizeOf(typeof(CharSize)));
		Assert.Equal(4, (int)System.Runtime.InteropServices.Marshal.OffsetOf(typeof(CharSize), "cy"));
	}

	[Fact]
	public void LightIsPlacedAndSwitchedOn()
	{
		using (var control = new Control())
		using (new RenderingContext(control))
		{
			new Light(LightName.Light1, LightType.Positional, 0, 60, 60, 0, 0, -0.1f);
			var position = new float[4];
			GL.GetLight(LightName.Light1, LightParameter.Position, position);
			Assert.Equal(new float[] { 0, 60, 60, 1 }, position);
			var direction = new float[3];
			GL.GetLight(LightName.Light1, LightParameter.SpotDirection, direction);
			Assert.Equal(new float[] { 0, 0, -0.1f }, direction);
			Assert.True(GL.IsEnabled(EnableCap.Lighting));
			Assert.True(GL.IsEnabled(EnableCap.Light1));

			new Light(LightName.Light2, LightType.Directional, 1, 0, 0, 0, 0, -1);
			GL.GetLight(LightName.Light2, LightParameter.Position, position);
			// A directional light's position has w = 0, while a positional one has w = 1.
			Assert.Equal(0f, position[3]);
		}
	}
}
