/*
 * Drives the GLSharp_template screensaver end to end: the tests save settings to the options file,
 * start Form1 or ConfigForm, and inspect screen captures, pointer moves and the saved file. Pixel
 * checks rest on a navy background (0,0,128) and a red front helix, so counting colours tells
 * background, shaded helix and wireframe gaps apart. The options file is deleted before and after
 * each test, so every test starts without saved settings. Ends runs the saver on an STA thread
 * with its own message loop and feeds it one step per timer tick.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GLSharp;
using GLSharp_template;
using Xunit;

public class SaverTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance per test, so the constructor and Dispose below delete this
	/// settings file around every test.
	/// </summary>
	readonly string path = Ui.Field<string>(new Settings(), "OptionsPath");

	public SaverTests() => File.Delete(path);

	public void Dispose() => File.Delete(path);

	/// <summary>
	/// Colours are stored as ARGB integers, so later comparisons go through ToArgb.
	/// </summary>
	static void Save(Color front, Color back, Color background, bool standard) =>
		new Settings { FrontHelixColor = front.ToArgb(), BackHelixColor = back.ToArgb(), BackGroundColor = background.ToArgb(), IsModelStandard = standard }.SaveOptions();

	/// <summary>
	/// Matches exactly the navy background used by every saved setting here.
	/// </summary>
	static bool IsBackground(Color c) => c.R == 0 && c.G == 0 && c.B == 128;

	static int Count(Bitmap shot, Func<Color, bool> match)
	{
		int n = 0;
		for (int x = 0; x < shot.Width; x++)
			for (int y = 0; y < shot.Height; y++)
				if (match(shot.GetPixel(x, y)))
					n++;
		return n;
	}

	/// <summary>Background pixels between two pixels of the red helix: the gaps of a wireframe.</summary>
	static int Holes(Bitmap shot)
	{
		// x runs from 1 to Width-2 so both neighbours exist; a row reading red, navy, red counts
		// one hole.
		int holes = 0;
		for (int y = 0; y < shot.Height; y++)
			for (int x = 1; x < shot.Width - 1; x++)
				if (IsBackground(shot.GetPixel(x, y)) && shot.GetPixel(x - 1, y).R > 0 && shot.GetPixel(x + 1, y).R > 0)
					holes++;
		return holes;
	}

	/// <summary>
	/// The caller owns and disposes the returned Bitmap, and two calls on one form give two
	/// separate shots to compare.
	/// </summary>
	static Bitmap Run(Form1 form, int ms)
	{
		form.Show();
		Ui.Pump(ms);
		return Ui.Shot(form);
	}

	[Fact]
	public void SaverShowsTurningShadedHelicesInTheSavedColoursAndModel()
	{
		Save(Color.Red, Color.Lime, Color.Navy, true);
		using (var form = new Form1())
		using (var first = Run(form, 1200))
		using (var second = Run(form, 1000))
		{
			Assert.Equal(Screen.PrimaryScreen.Bounds, form.Bounds);
			int background = 0, changed = 0;
			var reds = new System.Collections.Generic.HashSet<int>();
			// Samples every 4th pixel in both directions, one pixel in 16.
			for (int x = 0; x < first.Width; x += 4)
				for (int y = 0; y < first.Height; y += 4)
				{
					Color c = first.GetPixel(x, y);
					if (IsBackground(c)) background++;
					if (c.R > 0 && c.G == 0 && c.B == 0) reds.Add(c.R);
					if (c != second.GetPixel(x, y)) changed++;
				}
			// About W*H/16 points are sampled, so between half and all of them must be background;
			// on 1920x1080 that is 64800 to 129600.
			Assert.InRange(background, first.Width * first.Height / 32, first.Width * first.Height / 16);
			// More than 20 distinct red intensities show that the front helix is lit and shaded,
			// not flat.
			Assert.True(reds.Count > 20, "the front helix is lit and shaded");
			Assert.True(changed > 1000, "the helices turn");
			// A shaded model leaves few gaps, while the wireframe run below must leave more than
			// 2000.
			Assert.True(Holes(first) < 500);
		}

		Save(Color.Red, Color.Lime, Color.Navy, false);
		using (var form = new Form1())
		using (var shot = Run(form, 1200))
			Assert.True(Holes(shot) > 2000, "the wireframe model is drawn as lines");
	}

	/// <summary>
	/// Runs the saver as Program does, on a thread of its own, takes the steps one per tick of a
	/// timer, and reports whether they ended it.
	/// </summary>
	static bool Ends(Func<Form1> make, int wait, params Action<Form1, Control>[] steps)
	{
		// A step that closes the form stops the ticks with this still true; it turns false only
		// when a tick beyond the last step finds the form still open.
		bool ended = true;
		Exception error = null;
		var thread = new System.Threading.Thread(() =>
		{
			var form = make();
			// The first tick waits the given time so the saver can start; later ticks come every
			// 200 ms.
			var timer = new Timer { Interval = wait };
			int ticks = 0;
			timer.Tick += (s, e) =>
			{
				timer.Interval = 200;
				try
				{
					// The tick count is the index of the step to run.
					if (ticks < steps.Length)
						steps[ticks](form, form.Controls[0]);
					else
						ended = false;
				}
				catch (Exception ex)
				{
					// An exception is kept here and rethrown on the test thread once the loop
					// ends, so a failing assertion inside a step fails the test.
					error = ex;
				}
				// Stops one tick after the last step, or at once on an error.
				if (++ticks > steps.Length || error != null)
				{
					timer.Stop();
					form.Close();
				}
			};
			timer.Start();
			Application.Run(form);
		});
		// Windows Forms needs a single-threaded apartment.
		thread.SetApartmentState(System.Threading.ApartmentState.STA);
		thread.Start();
		thread.Join();
		if (error != null)
			throw error;
		return ended;
	}

	/// <summary>Moves the pointer by (dx, dy).</summary>
	static Action<Form1, Control> Move(int dx, int dy) =>
		(f, gl) => Cursor.Position = new Point(Cursor.Position.X + dx, Cursor.Position.Y + dy);

	[Fact]
	public void InputEndsTheSaverButJitterDoesNot()
	{
		// Moves of a few pixels, such as (3,3) then (-4,2), must not end the saver, while a move
		// of (40,30) in the last case must.
		Assert.False(Ends(() => new Form1(), 700, Move(3, 3), Move(-4, 2), Move(6, -5)));
		Assert.True(Ends(() => new Form1(), 700, (f, gl) => Ui.Raise(f, "OnKeyDown", new KeyEventArgs(Keys.A))));
		Assert.True(Ends(() => new Form1(), 700, (f, gl) => Ui.Raise(gl, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0))));
		Assert.True(Ends(() => new Form1(), 700, Move(3, 3), Move(40, 30)));
	}

	[Fact]
	public void PreviewDrawsInsideTheHostWindowAndIgnoresInput()
	{
		Save(Color.Red, Color.Lime, Color.Navy, true);
		var host = new Panel();
		using (Ui.Host(host, 320, 240))
		{
			IntPtr handle = host.Handle;
			// The preview must survive a key press, a mouse click and an (80,60) move, so Ends
			// returns false.
			Assert.False(Ends(() => new Form1(handle), 3000, (f, gl) =>
			{
				Assert.Equal(new Size(320, 240), f.Size);
				using (var shot = Ui.Shot(host))
					Assert.InRange(Count(shot, IsBackground), 320 * 240 / 4, 320 * 240 * 9 / 10);
				Ui.Raise(f, "OnKeyDown", new KeyEventArgs(Keys.A));
				Ui.Raise(gl, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
			}, Move(3, 3), Move(80, 60)));
		}
	}

	/// <summary>
	/// Searches child controls recursively and takes the first match; no match throws
	/// IndexOutOfRangeException.
	/// </summary>
	static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

	[Fact]
	public void SettingsDialogShowsEditsAndSavesTheSettings()
	{
		Save(Color.Red, Color.Lime, Color.Navy, false);
		using (var dialog = new ConfigForm())
		{
			dialog.Show();
			// The dialog must show the saved colours, and the wireframe choice because the model
			// was saved as not standard.
			Assert.Equal(Color.Red.ToArgb(), Find<Panel>(dialog, "CF_PNL_Helix1").BackColor.ToArgb());
			Assert.Equal(Color.Lime.ToArgb(), Find<Panel>(dialog, "CF_PNL_Helix2").BackColor.ToArgb());
			Assert.Equal(Color.Navy.ToArgb(), Find<Panel>(dialog, "CF_PNL_BgColor").BackColor.ToArgb());
			Assert.True(Find<RadioButton>(dialog, "CF_RBtn_Wire").Checked);

			// A click on a swatch opens the colour dialog; its colour is taken when it closes with OK.
			var colours = Ui.Field<ColorDialog>(dialog, "colorDialog1");
			colours.Color = Color.Yellow;
			// The timer stops itself after one tick and is started before the click, because the
			// click blocks until the colour dialog closes.
			var closer = new Timer { Interval = 300 };
			closer.Tick += (s, e) =>
			{
				closer.Stop();
				Ui.Field<Form>(colours, "form").DialogResult = DialogResult.OK;
			};
			closer.Start();
			Ui.Raise(Find<Panel>(dialog, "CF_PNL_BgColor"), "OnClick", EventArgs.Empty);
			Assert.Equal(Color.Yellow.ToArgb(), Find<Panel>(dialog, "CF_PNL_BgColor").BackColor.ToArgb());

			Find<RadioButton>(dialog, "CF_RBtn_Std").Checked = true;
			Find<Button>(dialog, "CF_Btn_OK").PerformClick();
		}
		// A fresh Settings loaded from the file must hold the new background, the untouched front
		// colour and the standard model.
		var saved = new Settings();
		saved.LoadOptions();
		Assert.Equal(Color.Yellow.ToArgb(), saved.BackGroundColor);
		Assert.Equal(Color.Red.ToArgb(), saved.FrontHelixColor);
		Assert.True(saved.IsModelStandard);
		Assert.Contains("<Settings", File.ReadAllText(path));

		// Cancel must dispose the dialog and leave the file exactly as it was, despite the edits.
		string before = File.ReadAllText(path);
		using (var dialog = new ConfigForm())
		{
			dialog.Show();
			Find<Panel>(dialog, "CF_PNL_Helix1").BackColor = Color.Blue;
			Find<RadioButton>(dialog, "CF_RBtn_Wire").Checked = true;
			Find<Button>(dialog, "CF_Btn_Cancel").PerformClick();
			Assert.True(dialog.IsDisposed);
		}
		Assert.Equal(before, File.ReadAllText(path));
	}

	[Fact]
	public void UnreadableSettingsAreReplacedByTheDefaults()
	{
		// Well-formed XML under another root must be replaced by the defaults, and the file
		// rewritten with a Settings root.
		File.WriteAllText(path, "<Other><FrontHelixColor>5</FrontHelixColor></Other>");
		var settings = new Settings();
		settings.LoadOptions();
		var defaults = new Settings();
		Assert.Equal(defaults.FrontHelixColor, settings.FrontHelixColor);
		Assert.Equal(defaults.BackGroundColor, settings.BackGroundColor);
		Assert.Contains("<Settings", File.ReadAllText(path));
	}
}
