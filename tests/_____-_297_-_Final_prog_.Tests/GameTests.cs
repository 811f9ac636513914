/*
 * Drives the game through its menu, paddle, ball, power-up and game-over rules by holding keys,
 * stepping updates at chosen times and then reading or setting its private fields through
 * TestGame. Play puts a game in a known start state, and Expect compares values by their string
 * forms. Keys stay held across steps until Hold is called again.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace _297___Final_prog.Tests
{
	public class GameTests
	{
		/// <summary>
		/// Loose colour bounds, so a pixel passes as red or white without matching an exact shade.
		/// </summary>
		static bool Red(Color c) { return c.R > 200 && c.G < 60; }
		static bool White(Color c) { return c.R > 200 && c.G > 200 && c.B > 200; }

		static void Expect(TestGame g, string field, object value)
		{
			// Comparing ToString forms lets an enum field be checked against its name, such as
			// "Menu", and lets vectors be checked by value.
			Assert.Equal(value.ToString(), g[field].ToString());
		}

		// Starts a game of the selected type at the given time, with the ball held still.
		static TestGame Play(double total, Keys select = Keys.None)
		{
			// The select key is held for a step half a second before Enter is pressed. The menu
			// test shows a second step only 0.25 s after a move does not move the selection again,
			// so this gap keeps Enter from being ignored.
			TestGame g = new TestGame();
			TestGame.Hold(select);
			g.Step(total - 0.5);
			TestGame.Hold(Keys.Enter);
			g.Step(total);
			TestGame.Hold();
			// Zeroing the ball's velocity stops it from moving, so later steps only change what
			// the test sets.
			g["ballv"] = Vector2.Zero;
			return g;
		}

		[Fact]
		public void StartLoadsTheContentAndShowsTheMenu()
		{
			using (TestGame g = new TestGame())
			{
				foreach (string asset in new[] { "pph", "ppv", "ball", "bar", "text" })
					Assert.NotNull(g[asset]);
				Expect(g, "gameState", "Menu");
				Expect(g, "menuSel", "two");
				Assert.True(g.Drawn(new Rectangle(300, 300, 200, 20), Red));
			}
		}

		[Fact]
		public void MenuMovesOncePerThirdOfASecond()
		{
			using (TestGame g = new TestGame())
			{
				double total = 1;
				foreach (var (key, order) in new[] { (Keys.Down, "four exit two"), (Keys.Up, "exit four two") })
				{
					TestGame.Hold(key);
					foreach (string sel in order.Split(' '))
					{
						g.Step(total);
						// The step 0.25 s after a move must leave the selection unchanged, so each
						// pair of steps advances it exactly once.
						g.Step(total + 0.25);
						Expect(g, "menuSel", sel);
						total += 0.5;
					}
				}
			}
		}

		[Fact]
		public void OnePaddlePerPlayerStartsWithTheBallInTheCentre()
		{
			using (TestGame g = new TestGame())
			{
				g["rand"] = new Random(30); // the ball's first speed is -51, 59
				TestGame.Hold(Keys.Enter);
				g.Step(1);
				Expect(g, "gameState", "Game");
				Expect(g, "gameType", "two");
				Expect(g, "pphp", new Vector2(300, 670));
				Expect(g, "ephp", new Vector2(300, 20));
				Expect(g, "ballp", new Vector2(360, 360));
				Expect(g, "ballv", new Vector2(-100, 100));
			}
		}

		[Fact]
		public void TwoPaddlesPerPlayerMoveUpAndDown()
		{
			using (TestGame g = Play(1, Keys.Down))
			{
				Expect(g, "gameType", "four");
				TestGame.Hold(Keys.Up, Keys.S);
				g.Step(1.1, 0.1);
				Expect(g, "ppvp", new Vector2(670, 250));
				Expect(g, "epvp", new Vector2(20, 350));
				Assert.True(g.Drawn(new Rectangle(20, 350, 30, 120), Red));
			}
		}

		[Fact]
		public void ExitEndsTheRunLoop()
		{
			using (TestGame g = new TestGame())
			{
				bool exiting = false;
				g.Exiting += (sender, args) => exiting = true;
				TestGame.Hold(Keys.Up);
				// From "two", Up wraps the selection to "exit", as the Up order in the menu test
				// shows.
				g.Step(0.31);
				TestGame.Hold(Keys.Enter);
				g.Run();
				Assert.True(exiting);
			}
		}

		[Fact]
		public void PaddlesMoveWithTheirKeysWithinTheField()
		{
			using (TestGame g = Play(1))
			{
				TestGame.Hold(Keys.Left, Keys.D);
				// From x 300, a 0.1 s step reaching 250 means 500 units a second. The 2 s steps
				// would carry the paddles 1000 units, so they stop at the limits of 600 and 0.
				g.Step(1.1, 0.1);
				Expect(g, "pphp", new Vector2(250, 670));
				Expect(g, "ephp", new Vector2(350, 20));
				TestGame.Hold(Keys.Right, Keys.A);
				g.Step(1.2, 2);
				Expect(g, "pphp", new Vector2(600, 670));
				Expect(g, "ephp", new Vector2(0, 20));
				TestGame.Hold(Keys.Left, Keys.D);
				g.Step(1.3, 2);
				Expect(g, "pphp", new Vector2(0, 670));
				Expect(g, "ephp", new Vector2(600, 20));
			}
		}

		[Fact]
		public void BallBouncesOffThePaddleAndTheSideWallsOfTheOnePaddleGame()
		{
			using (TestGame g = Play(1))
			{
				// Hits at offsets 80, 62 and 58 from the paddle's x give X speeds of 120, 75 and
				// -75, so 60 is the point where the sign flips.
				foreach (var (hit, speed) in new[] { (80, 120f), (62, 75f), (58, -75f) })
				{
					g["ballp"] = new Vector2(300 + hit, 669);
					g["ballv"] = new Vector2(0, 100);
					g.Step(1.1);
					Assert.Equal(speed, ((Vector2)g["ballv"]).X);
					Assert.True(((Vector2)g["ballv"]).Y < 0);
				}
				foreach (var (x, speed) in new[] { (2f, -400f), (718f, 400f) })
				{
					g["ballp"] = new Vector2(x, 360);
					g["ballv"] = new Vector2(speed, 0);
					g.Step(1.1);
					// In a 0.01 s step at 400 units a second, the ball moves 4 units past the
					// wall. It is clamped to 0 or 720 and its X speed is reversed.
					Assert.Equal(x < 360 ? 0f : 720f, ((Vector2)g["ballp"]).X);
					Assert.Equal(-speed, ((Vector2)g["ballv"]).X);
				}
			}
			using (TestGame g = Play(1, Keys.Down))
			{
				g["ballp"] = new Vector2(2, 200);
				g["ballv"] = new Vector2(-400, 0);
				g.Step(1.1);
				// In the four-paddle game the side is a goal: the ball ends at -2 unclamped, and
				// the game ends.
				Expect(g, "ballp", new Vector2(-2, 200));
				Expect(g, "gameState", "GameOver");
			}
		}

		[Fact]
		public void PowerUpsStartInTheMiddleAndEndInTime()
		{
			using (TestGame g = Play(1))
			{
				g.Step(16.1);
				Assert.NotEqual("none", g["curPowerup"].ToString());
				Expect(g, "powerupTimer", 16.1);
				g["curPowerup"] = "flip";
				g["pspeed"] = 500;
				TestGame.Hold(Keys.Left);
				g.Step(16.2, 0.1);
				Expect(g, "pphp", new Vector2(350, 670));
				// Both the 0.1 s move of 50 units to the right under Left and the white mark near
				// the centre show the flip power-up is active.
				Assert.True(g.Drawn(new Rectangle(380, 362, 40, 16), White));
				g.Step(21);
				Expect(g, "curPowerup", "flip");
				g.Step(21.2);
				Expect(g, "curPowerup", "none");
				foreach (string powerup in new[] { "slow", "speed" })
				{
					g["curPowerup"] = powerup;
					// With the timer at 20, these power-ups last past 29.9 but not past 30.1,
					// about ten seconds. Flip ended between 21 and 21.2, about five seconds after
					// it began.
					g["powerupTimer"] = 20.0;
					g.Step(29.9);
					Expect(g, "curPowerup", powerup);
					g.Step(30.1);
					Expect(g, "curPowerup", "none");
				}
			}
		}

		[Fact]
		public void BallPastAPaddleEndsTheGameAndTheMenuComesBack()
		{
			using (TestGame g = Play(1))
			{
				g["ballp"] = new Vector2(100, 716);
				g["ballv"] = new Vector2(0, 100);
				TestGame.Hold(Keys.Left); // still held when the game ends: not a key press
				g.Step(2);
				Expect(g, "gameState", "GameOver");
				Expect(g, "curlose", "one");
				// The game-over screen lasts about three seconds: it is still shown at 4.9 and
				// gone at 5.1.
				g.Step(4.9);
				Expect(g, "gameState", "GameOver");
				g.Step(5.1);
				Expect(g, "gameState", "Menu");
				TestGame.Hold(Keys.Enter);
				g.Step(6);
				TestGame.Hold();
				// With no speed, a ball already above the top paddle still ends the game and
				// counts as player two's loss.
				g["ballp"] = new Vector2(100, 4);
				g["ballv"] = Vector2.Zero;
				g.Step(7);
				Expect(g, "curlose", "two");
				TestGame.Hold(Keys.Space);
				// Space returns to the menu at once, without waiting out the game-over delay.
				g.Step(7.1);
				Expect(g, "gameState", "Menu");
			}
		}
	}
}
