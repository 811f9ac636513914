/*
 * Runs a two-player paddle-and-ball game in a 720-pixel square window, as a state machine of menu,
 * play and game over that Update drives and Draw renders. Choosing a menu entry calls initGame to
 * reset the paddles, ball and power-up before play starts. Each play frame then advances the timed
 * power-up, moves the ball through handleball, and moves the paddles from keyboard or gamepad
 * input. handleball switches to game over when the ball passes an edge. Game over returns to the
 * menu after three seconds or on a fresh key press, and the menu reuses gameOverTime as its input
 * delay clock.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace _297___Final_prog
{
	public class Game1 : Game
	{ private GraphicsDeviceManager graphics;
		private SpriteBatch spriteBatch;

		Texture2D pph; // player paddle horizontal
		Texture2D ppv; // player paddle vertical
		Texture2D ball;
		Texture2D bar;
		Vector2 pphp; // player paddle horizontal position
		Vector2 ppvp; // player paddle vertical position
		Vector2 ephp; // enemy paddle horizontal position
		Vector2 epvp; // enemy paddle vertical position
		Vector2 ballp; // ball position
		Vector2 ballv; // ball velocity

		Random rand = new Random();


		/// <summary>
		/// Side length of both the square back buffer and the play area, so every edge and loss
		/// test is measured against it.
		/// </summary>
		static int size = 720;
		/// <summary>
		/// Paddle speed in pixels per second, shared by all paddles and changed every frame while a
		/// slow or speed power-up is active.
		/// </summary>
		int pspeed;
		/// <summary>
		/// Multiplier turning the ball's offset from a paddle's centre into its new sideways speed
		/// in handleball.
		/// </summary>
		int bounce;
		int origspeed;

		enum powerup
		{
			none,
			flip,
			slow,
			speed
		}
		
		bool powerupActivate;
		/// <summary>
		/// Total game seconds at the last power-up change, used to time both the gap before a
		/// power-up and how long it lasts.
		/// </summary>
		double powerupTimer;

		SpriteFont text; // don't mess with this. 
		enum states
		{
			Menu,
			Game,
			GameOver
		}
		states gameState = states.Menu;

		enum loser
		{
			one,
			two
		}

		loser curlose;

		enum types
		{
			two,
			four
		}
		types gameType = types.two;

		enum menu
		{
			two,
			four,
			exit
		}

		menu menuSel = menu.two;

		powerup curPowerup;

		/// <summary>
		/// Holds the time the game ended, and in the menu the time of the last accepted input, so
		/// menu actions need 0.3 seconds between them.
		/// </summary>
		double gameOverTime;
		/// <summary>
		/// Keyboard state from the previous Update, letting game over react only to keys that were
		/// just pressed rather than held.
		/// </summary>
		KeyboardState prevKeys;

		public Game1()
		{
			graphics = new GraphicsDeviceManager(this);
			Content.RootDirectory = "Content";
		}
		
		protected void initGame(GameTime gameTime)
		{
			// Paddles start centred on their edges: a 120-pixel paddle at 360 - 60 = 300 spans 300
			// to 420.
			pphp = new Vector2((size / 2) - 60, size - 50);
			ppvp = new Vector2(size - 50, (size / 2) - 60);
			ephp = new Vector2((size / 2 ) - 60, 20);
			epvp = new Vector2(20, (size / 2) - 60);
			ballp = new Vector2(size / 2, size / 2);
			// Each component starts in -250 to 249. The checks below raise any nonzero magnitude
			// under 100 to 100, so a draw of -40 becomes -100, while an exact 0 stays 0.
			ballv = new Vector2(rand.Next(500) - 250, rand.Next(500) - 250);
			bounce = 6;
			if (ballv.X > 0 && ballv.X < 100)
				ballv.X = 100;
			if (ballv.X < 0 && ballv.X > -100)
				ballv.X = -100;
			if (ballv.Y > 0 && ballv.Y < 100)
				ballv.Y = 100;
			if (ballv.Y < 0 && ballv.Y > -100)
				ballv.Y = -100;
			pspeed = 500;
			origspeed = pspeed;
			curPowerup = powerup.none;
			powerupActivate = false;
			// Starting the power-up clock here gives a fresh game its full delay before the first
			// power-up.
			powerupTimer = gameTime.TotalGameTime.TotalSeconds;
		}
		protected override void Initialize()
		{
			base.Initialize();
		}
		protected override void LoadContent()
		{

			// Create a new SpriteBatch, which can be used to draw textures.
			spriteBatch = new SpriteBatch(GraphicsDevice);
			pph = Content.Load<Texture2D>("playerpaddlehorizontal");
			ppv = Content.Load<Texture2D>("playerpaddlevertical");
			ball = Content.Load<Texture2D>("ball");
			text = Content.Load<SpriteFont>("font");
			bar = Content.Load<Texture2D>("sizingbar");
			graphics.PreferredBackBufferHeight = size;
			graphics.PreferredBackBufferWidth = size;
			graphics.ApplyChanges();
		}
		protected override void UnloadContent()
		{
		}
		protected override void Update(GameTime gameTime)
		{

			if (gameState == states.Game)
			{
				float direction;
				// The 10 to 15 second threshold is drawn again on every frame, so the first
				// power-up may fire any time after 10 seconds and always fires once 15 have
				// passed. Flip lasts 5 seconds; slow and speed last 10.
				if (curPowerup == powerup.none && powerupTimer + rand.Next(10, 16) < gameTime.TotalGameTime.TotalSeconds ||
				   curPowerup == powerup.flip && powerupTimer + 5 < gameTime.TotalGameTime.TotalSeconds ||
				   curPowerup == powerup.slow && powerupTimer + 10 < gameTime.TotalGameTime.TotalSeconds ||
				   curPowerup == powerup.speed && powerupTimer + 10 < gameTime.TotalGameTime.TotalSeconds)
				{
					// Power-ups change only while the ball is in the central band, 250 to 470,
					// which is also checked on X in four-paddle mode.
					if (ballp.Y > 250 && ballp.Y < 470 && (gameType == types.two || (ballp.X > 250 && ballp.X < 470)))
					{
						// An expired power-up returns to none, and a new one is picked only from
						// none. rand.Next(1, 4) yields 1 to 3, which selects flip, slow or speed.
						if (curPowerup != powerup.none)
							curPowerup = powerup.none;
						else
							curPowerup = (powerup)rand.Next(1, 4);
						pspeed = origspeed;
						powerupTimer = gameTime.TotalGameTime.TotalSeconds;
						powerupActivate = true;
					}
				}
				direction = curPowerup == powerup.flip ? -1 : 1;
				// These adjustments apply once per frame, not per second: at 60 updates per
				// second, speed adds 420 per second and takes 500 to about 4700 over its 10
				// seconds, while slow stops at the floor of 100.
				pspeed = curPowerup == powerup.slow ? pspeed - 2 : pspeed;
				pspeed = curPowerup == powerup.speed ? pspeed + 7 : pspeed;
				pspeed = pspeed < 100 ? 100 : pspeed;
				pspeed = pspeed > 6000 ? 1800 : pspeed;
				handleball(gameTime);
				if(Keyboard.GetState().IsKeyDown(Keys.Left) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadLeft))
				{
					// Under flip, direction is -1, so each key moves its paddle the opposite way.
					pphp.X -= (float)(pspeed * gameTime.ElapsedGameTime.TotalSeconds) * direction;
				}
				if(Keyboard.GetState().IsKeyDown(Keys.Right) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadRight))
				{
					pphp.X += (float)(pspeed * gameTime.ElapsedGameTime.TotalSeconds) * direction;
				}
				if(pphp.X < 0)
					pphp.X = 0;
				// 600 is the window size minus the 120-pixel paddle length, keeping the whole
				// paddle on screen.
				if(pphp.X > 600)
					pphp.X = 600;
				if(Keyboard.GetState().IsKeyDown(Keys.A) || GamePad.GetState(PlayerIndex.Two).IsButtonDown(Buttons.DPadLeft))
				{
					ephp.X -= (float)(pspeed * gameTime.ElapsedGameTime.TotalSeconds) * direction;
				}
				if(Keyboard.GetState().IsKeyDown(Keys.D) || GamePad.GetState(PlayerIndex.Two).IsButtonDown(Buttons.DPadRight))
				{
					ephp.X += (float)(pspeed * gameTime.ElapsedGameTime.TotalSeconds * direction);
				}
				if(ephp.X < 0)
					ephp.X = 0;
				if(ephp.X > 600)
					ephp.X = 600;
				if (gameType == types.four)
				{
					if(Keyboard.GetState().IsKeyDown(Keys.Up) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadUp))
					{
						ppvp.Y -= (float)(pspeed * gameTime.ElapsedGameTime.TotalSeconds) * direction;
					}
					if(Keyboard.GetState().IsKeyDown(Keys.Down) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadDown))
					{
						ppvp.Y += (float)(pspeed * gameTime.ElapsedGameTime.TotalSeconds) * direction;
					}
					if(ppvp.Y < 0)
						ppvp.Y = 0;
					if(ppvp.Y > 600)
						ppvp.Y = 600;
					if(Keyboard.GetState().IsKeyDown(Keys.W) || GamePad.GetState(PlayerIndex.Two).IsButtonDown(Buttons.DPadUp))
					{
						epvp.Y -= (float)(pspeed * gameTime.ElapsedGameTime.TotalSeconds) * direction;
					}
					if(Keyboard.GetState().IsKeyDown(Keys.S) || GamePad.GetState(PlayerIndex.Two).IsButtonDown(Buttons.DPadDown))
					{
						epvp.Y += (float)(pspeed * gameTime.ElapsedGameTime.TotalSeconds) * direction;
					}
					if(epvp.Y < 0)
						epvp.Y = 0;
					if(epvp.Y > 600)
						epvp.Y = 600;
				}
				base.Update(gameTime);

			}
			else if (gameState == states.GameOver)
			{
				// Either the three-second timeout or a key press returns to the menu. Resetting
				// gameOverTime also starts the menu's 0.3-second delay, so the key that ended game
				// over does not act on the menu too.
				if (gameTime.TotalGameTime.TotalSeconds > gameOverTime + 3)
				{
					gameState = states.Menu;
					gameOverTime = gameTime.TotalGameTime.TotalSeconds;
				}
				// A key counts only if it is down now but was up in prevKeys, so a key still held
				// from play does not skip the game-over screen.
				if (Array.Exists(Keyboard.GetState().GetPressedKeys(), key => prevKeys.IsKeyUp(key)) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) || GamePad.GetState(PlayerIndex.Two).IsButtonDown(Buttons.A))
				{
					gameState = states.Menu;
					gameOverTime = gameTime.TotalGameTime.TotalSeconds;
				}
			}
			else if (gameState == states.Menu && ((Keyboard.GetState().IsKeyDown(Keys.Up) ||
				GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadUp) ||
				GamePad.GetState(PlayerIndex.Two).IsButtonDown(Buttons.DPadUp)) && 
					gameTime.TotalGameTime.TotalSeconds > gameOverTime + 0.3))
			{
				gameOverTime = gameTime.TotalGameTime.TotalSeconds;
				// Up moves the selection two, exit, four and back to two; down moves it the other
				// way.
				if (menuSel == menu.two)
					menuSel = menu.exit;
				else if (menuSel == menu.four)
					menuSel = menu.two;
				else if (menuSel == menu.exit)
					menuSel = menu.four;
				
			} else if (gameState == states.Menu && ((Keyboard.GetState().IsKeyDown(Keys.Down) ||
				GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.DPadDown) ||
				GamePad.GetState(PlayerIndex.Two).IsButtonDown(Buttons.DPadDown)) &&
					gameTime.TotalGameTime.TotalSeconds > gameOverTime + 0.3))
			{
				gameOverTime = gameTime.TotalGameTime.TotalSeconds;
				if (menuSel == menu.two)
					menuSel = menu.four;
				else if (menuSel == menu.four)
					menuSel = menu.exit;
				else if (menuSel == menu.exit)
					menuSel = menu.two;
			} else if (gameState == states.Menu && ((Keyboard.GetState().IsKeyDown(Keys.Enter) ||
				GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.A) ||
				GamePad.GetState(PlayerIndex.Two).IsButtonDown(Buttons.A)) && 
					gameTime.TotalGameTime.TotalSeconds > gameOverTime + 0.3))
			{
				if(menuSel == menu.two)
				{
					gameType = types.two;
					initGame(gameTime);
					gameState = states.Game;
				}
				else if (menuSel == menu.four)
				{
					gameType = types.four;
					initGame(gameTime);
					gameState = states.Game;
				}
				else if(menuSel == menu.exit)
				{
					this.Exit();
				}
			}
			// Saved on every frame in every state, so the game-over edge check always compares
			// against the frame just before.
			prevKeys = Keyboard.GetState();
		}

		protected void handleball(GameTime gameTime)
		{
			// Both limits are 75, so any nonzero rebound speed along the paddle is at least 75 in
			// magnitude.
			float speedMin = 75;
			float speedMax = 75;

			ballp.X += (float)(ballv.X * gameTime.ElapsedGameTime.TotalSeconds);
			ballp.Y += (float)(ballv.Y * gameTime.ElapsedGameTime.TotalSeconds);

			// The hit zone is a 10-pixel band around the bottom paddle's top at y = 670 and counts
			// only while the ball moves down, so one contact cannot reverse the ball twice.
			if(ballp.Y > size-55 && ballp.Y < size-45 && ballv.Y > 0 && ballp.X >= pphp.X && ballp.X <= pphp.X+120)
			{
				ballv.Y = -ballv.Y;
				// The rebound depends on where the ball meets the paddle. A ball 20 pixels right
				// of centre gets 20 * 6 = 120, while one 5 pixels off gets 30, which is raised to
				// 75. A dead-centre hit gives 0, which neither clamp changes.
				ballv.X = (ballp.X - pphp.X - 60) * bounce;
				if (ballv.X > 0 && ballv.X < speedMax)
					ballv.X = speedMax;
				else if (ballv.X < 0 && ballv.X > -speedMin)
					ballv.X = -speedMin;
			}
			// Mirror of the bottom test for the top paddle, whose lower edge sits near y = 50.
			if(ballp.Y < 55 && ballp.Y > 45 && ballv.Y < 0 && ballp.X >= ephp.X && ballp.X <= ephp.X+120)
			{
				ballv.Y = -ballv.Y;
				ballv.X = (ballp.X - ephp.X - 60) * bounce;
				if (ballv.X > 0 && ballv.X < speedMax)
					ballv.X = speedMax;
				else if (ballv.X < 0 && ballv.X > -speedMin)
					ballv.X = -speedMin;
			}
			if (gameType == types.four)
			{
				if(ballp.X > size-55 && ballp.X < size-45 && ballv.X > 0 && ballp.Y >= ppvp.Y && ballp.Y <= ppvp.Y+120)
				{
					ballv.X = -ballv.X;
					ballv.Y = (ballp.Y - ppvp.Y - 60) * bounce;
					if (ballv.Y > 0 && ballv.Y < speedMax)
						ballv.Y = speedMax;
					else if (ballv.Y < 0 && ballv.Y > -speedMin)
						ballv.Y = -speedMin;
				}
				if(ballp.X < 55 && ballp.X > 45 && ballv.X < 0 && ballp.Y >= epvp.Y && ballp.Y <= epvp.Y+120)
				{
					ballv.X = -ballv.X;
					ballv.Y = (ballp.Y - epvp.Y - 60) * bounce;
					if (ballv.Y > 0 && ballv.Y < speedMax)
						ballv.Y = speedMax;
					else if (ballv.Y < 0 && ballv.Y > -speedMin)
						ballv.Y = -speedMin;
				}
			}
			else
			{
				// With one paddle per player, the side walls reflect the ball instead of ending
				// the game.
				if(ballp.X < 0)
				{
					ballp.X = 0;
					ballv.X = -ballv.X;
				}
				if(ballp.X > size)
				{
					ballp.X = size;
					ballv.X = -ballv.X;
				}
				// Values 93 to 99 pass, a 7 percent chance per frame, and each pass adds 1 to the
				// ball's vertical speed away from zero. A vertical speed of 0 becomes -1.
				if (rand.Next(0, 100) > 92)
				{
					ballv.Y += ballv.Y > 0 ? 1 : -1;
				}
			}
			// Passing the bottom, or the right edge in four-paddle mode, counts against player
			// one, who owns those paddles. Draw then shows player 2 as the winner.
			if(ballp.Y > size-5 || (gameType == types.four && ballp.X > size-5))
			{
				curlose = loser.one;
				gameState = states.GameOver;
				gameOverTime = gameTime.TotalGameTime.TotalSeconds;
			}
			if(ballp.Y < 5 || (gameType == types.four && ballp.X < 5))
			{
				curlose = loser.two;
				gameState = states.GameOver;
				gameOverTime = gameTime.TotalGameTime.TotalSeconds;
			}
		}

		protected override void Draw(GameTime gameTime)
		{
			GraphicsDevice.Clear(Color.CornflowerBlue);
			spriteBatch.Begin();
			if (gameState == states.Game)
			{
				
				spriteBatch.Draw(pph, pphp, Color.White);
				spriteBatch.Draw(pph, ephp, Color.Red);
				// Origin (8,8) centres the ball sprite on ballp, so the collision tests measure
				// from the ball's middle.
				spriteBatch.Draw(ball, ballp, null, Color.White, 0, new Vector2(8,8), 1, SpriteEffects.None, 0);
				if (gameType == types.four)
				{
					spriteBatch.Draw(ppv, ppvp, Color.White);
					spriteBatch.Draw(ppv, epvp, Color.Red);
				}
				// Power-up text shows only while an effect is running; it is hidden again once
				// curPowerup returns to none.
				if (powerupActivate && curPowerup != powerup.none)
				{
					if (curPowerup == powerup.flip)
						spriteBatch.DrawString(text, "Control Flip!", new Vector2(320, 360), Color.White);
					if (curPowerup == powerup.slow)
						spriteBatch.DrawString(text, "Paddle Slow Down!", new Vector2(320, 360), Color.White);
					if (curPowerup == powerup.speed)
						spriteBatch.DrawString(text, "Paddle Speed Up!", new Vector2(320, 360), Color.White);
				}
			}
			else if (gameState == states.GameOver)
			{
				spriteBatch.DrawString(text, "Game Over", new Vector2(350, 300), Color.White);
				spriteBatch.DrawString(text, curlose == loser.one ? "Player 2 wins!" : "Player 1 wins!", new Vector2(320, 350), Color.Red);
			}
			else if (gameState == states.Menu)
			{
				spriteBatch.DrawString(text, "One paddle per player", new Vector2(300, 300), menuSel == menu.two ? Color.Red : Color.White);
				spriteBatch.DrawString(text, "Two paddles per player", new Vector2(300, 350), menuSel == menu.four ? Color.Red : Color.White);
				spriteBatch.DrawString(text, "Exit", new Vector2(300, 400), menuSel == menu.exit ? Color.Red : Color.White);
			}
			spriteBatch.End();
			base.Draw(gameTime);
		}
	}

}
