using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace _297___Final_prog.Tests
{
	// The real Game1 with its content, stepped by the tests with times they pick.
	class TestGame : Game1
	{
		public TestGame()
		{
			// MonoGame deletes the GL contexts of disposed games in Run's loop, where Mesa
			// crashes on them once a new context is current: delete them before.
			typeof(GraphicsDevice).GetMethod("DisposeContexts", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			// Loads the content and runs one update and draw, so every test starts at the menu.
			RunOneFrame();
		}

		public void Step(double total, double elapsed = 0.01)
		{
			// Update sees exactly the given total and elapsed seconds; the default 0.01 s keeps
			// each move small.
			Update(new GameTime(TimeSpan.FromSeconds(total), TimeSpan.FromSeconds(elapsed)));
		}

		// Draws a frame and tells whether any pixel in the area matches.
		public bool Drawn(Rectangle area, Func<Color, bool> match)
		{
			Draw(new GameTime());
			Color[] data = new Color[area.Width * area.Height];
			// Reads the frame Draw just put in the back buffer.
			GraphicsDevice.GetBackBufferData(area, data, 0, data.Length);
			return data.Any(match);
		}

		// A private field of Game1; a string sets an enum by its name.
		public object this[string name]
		{
			get { return Field(name).GetValue(this); }
			// Every string goes through Enum.Parse, so only enum fields can be set from a string.
			set { Field(name).SetValue(this, value is string ? Enum.Parse(Field(name).FieldType, (string)value) : value); }
		}

		static FieldInfo Field(string name)
		{
			// An unknown name gives null, and the indexer then throws.
			return typeof(Game1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
		}

		public static void Hold(params Keys[] keys)
		{
			// SetKeys replaces the whole keyboard state, and no keys releases them all; this state
			// is shared, so tests run one at a time.
			typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { keys.ToList() });
		}
	}
}
