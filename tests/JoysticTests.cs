/*
 * Tests joystick input through GLSControl by pointing the WIN32_STANDIN_JOYSTICKS environment
 * variable at a temporary file and writing one line to it for each state. As the asserts read
 * them, the four numbers on a line are X, Y, Z and the button bits. Each change should reach the
 * scene as one matching call.
 */
using System;
using System.IO;
using GLSharp;
using Xunit;

public class JoysticTests : IDisposable
{
	readonly string file = Path.GetTempFileName();

	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own file.
	/// </summary>
	public JoysticTests() => Environment.SetEnvironmentVariable("WIN32_STANDIN_JOYSTICKS", file);

	public void Dispose()
	{
		// Cleared so that later tests in the process do not read this file.
		Environment.SetEnvironmentVariable("WIN32_STANDIN_JOYSTICKS", null);
		File.Delete(file);
	}

	[Fact]
	public void JoysticMovesAndButtonsReachTheScene()
	{
		File.WriteAllText(file, "100 200 0 0\n");
		var scene = new RecordingScene();
		var control = new GLSControl { RenderingScene = scene, JoysticEventsEnabled = true };
		using (Ui.Host(control))
		{
			Assert.NotNull(control.Joystic1);
			Assert.Null(control.Joystic2);
			Assert.True(control.Joystic1.Captured);
			scene.Calls.Clear();

			File.WriteAllText(file, "300 400 0 0\n");
			Assert.True(Ui.PumpUntil(() => scene.Calls.Contains("JoyXY")));
			Assert.Equal(300u, scene.Joystic[0].State.dwXpos);
			Assert.Equal(400u, scene.Joystic[0].State.dwYpos);

			File.WriteAllText(file, "300 400 50 0\n");
			Assert.True(Ui.PumpUntil(() => scene.Calls.Contains("JoyZ")));
			File.WriteAllText(file, "300 400 50 1\n");
			Assert.True(Ui.PumpUntil(() => scene.Calls.Contains("JoyDown")));
			Assert.Equal(1u, scene.Joystic[scene.Joystic.Count - 1].State.dwButtons);
			File.WriteAllText(file, "300 400 50 0\n");
			Assert.True(Ui.PumpUntil(() => scene.Calls.Contains("JoyUp")));
			Assert.Equal(new[] { "JoyXY", "JoyZ", "JoyDown", "JoyUp" }, scene.Calls.FindAll(c => c.StartsWith("Joy")));
		}
	}

	[Fact]
	public void NothingArrivesWhenEventsAreDisabled()
	{
		File.WriteAllText(file, "100 200 0 0\n");
		var scene = new RecordingScene();
		var control = new GLSControl { RenderingScene = scene };
		using (Ui.Host(control))
		{
			Assert.NotNull(control.Joystic1);
			Assert.False(control.Joystic1.Captured);
			File.WriteAllText(file, "300 400 10 1\n");
			Ui.Pump(300);
			Assert.DoesNotContain(scene.Calls, c => c.StartsWith("Joy"));
		}
	}

	[Fact]
	public void WithoutADeviceBothJoysticsAreNull()
	{
		// Without the file the control finds no device, yet it still creates its context.
		File.Delete(file);
		var control = new GLSControl { JoysticEventsEnabled = true };
		using (Ui.Host(control))
		{
			Assert.Null(control.Joystic1);
			Assert.Null(control.Joystic2);
			Assert.NotNull(control.Context);
		}
	}
}
