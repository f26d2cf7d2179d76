/*
 * Maps a MIDP-style game canvas onto an XNA DrawableGameComponent. Each Update polls gamepads
 * through XInputHelper and turns their press and release states into key bits, both in one mask
 * for the whole canvas and in per-player masks in Players.P. It also records how many draw actions
 * the shared Graphics recorded, and Draw replays that many actions in one SpriteBatch pass. Pads
 * join in order: the first to press Start or A becomes player 0, one more can join as player 1,
 * and only pads that have joined are polled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Sasquatch.helpers;
using Sasquatch.helpers.effects;
using Sasquatch.helpers.input;
using Sasquatch.fx;

namespace javax.microedition.lcdui.game
{
	public class GameCanvas : DrawableGameComponent
	{
		/// <summary>
		/// Key codes are bit positions: code k sets bit 1 &lt;&lt; k, so FIRE (16) becomes
		/// FIRE_PRESSED, 65536.
		/// </summary>
		public static int UP = 1;
		public static int DOWN = 2;
		public static int LEFT = 4;
		public static int RIGHT = 8;

		public static int FIRE = 16;
		public static int KEY_A = FIRE;
		public static int KEY_B = 5;
		public static int KEY_Y = 6;
		public static int KEY_X = 7;
		public static int STICK_LEFT = 10;

		/// <summary>
		/// These match the bits keyPressed sets, because getGameAction returns the code unchanged.
		/// </summary>
		public static int UP_PRESSED = 1 << UP;
		public static int DOWN_PRESSED = 1 << DOWN;
		public static int LEFT_PRESSED = 1 << LEFT;
		public static int RIGHT_PRESSED = 1 << RIGHT;
		public static int FIRE_PRESSED = 1 << FIRE;
		public static int A_PRESSED = FIRE_PRESSED;
		public static int B_PRESSED = 1 << KEY_B;
		public static int Y_PRESSED = 1 << KEY_Y;
		public static int X_PRESSED = 1 << KEY_X;

		public static int STICK_LEFT_PRESSED = 1 << STICK_LEFT;

		/// <summary>
		/// Shared by every canvas; the constructor creates it only once.
		/// </summary>
		public static Graphics g;
		/// <summary>
		/// Join order of the pads: P[i] is the pad polled for Players.P[i].
		/// </summary>
		public static List<PlayerIndex> P = new List<PlayerIndex>();
		public int player;
		
		/// <summary>
		/// Stick axes of the most recently polled connected player, on a scale of -255 to 255.
		/// </summary>
		public static int STICK_LEFT_V_value;
		public static int STICK_LEFT_H_value;
		public static int STICK_RIGHT_V_value;
		public static int STICK_RIGHT_H_value;

		/// <summary>
		/// Mask for the whole canvas that merges presses from every joined pad; keyReleaseState
		/// holds bits released since the last getKeyStates call.
		/// </summary>
		private int keyState = 0;
		private int keyReleaseState = 0;
		/// <summary>
		/// Marks whether player 0 and player 1 have joined; only the first two entries are read.
		/// </summary>
		private bool[] foundP = new bool[4];
		public static int kCode;
		public SpriteBatch spriteBatch;
		/// <summary>
		/// How far a stick must move from centre, on the -255 to 255 scale, before it counts as a
		/// direction press.
		/// </summary>
		private static int STICKSENS = 32;

		public bool ISTRIAL;
		public bool CANBUY;
		public bool canSendMessage;
		public bool BUYMENOW;
		private bool stopdraw = false;
		public Game mainGame;

		//renderer
		public Viewport defaultViewport;

		RenderTarget2D renderTarget;
		RenderTarget2D fxBuffer;
		List<RenderTarget2D> renderTargetBuffer;
		Texture2D capturedTexture;
		public int bloomSettingsIndex = 0;
		private int drawActionCount;

		/// <summary>
		/// The player that the one-argument keyPressed and keyReleased forward to; keyPoll(i) sets
		/// it before passing on that player's buttons.
		/// </summary>
		private static int POLLEDPLAYER = 0;

		/// <summary>
		/// Each connected player polled in a tick overwrites these mirrors, so afterwards they hold
		/// the last such player's values.
		/// </summary>
		public static float P1_ANGLE = 0f;

		public static Vector2 P1_LSTICK = new Vector2(0f, 0f);
		public static Vector2 P1_RSTICK = new Vector2(0f, 0f);

		public static bool P1_LT = false;

		public static bool P1_RT = false;

		public static bool disableKeyPoll = false;

		int pointerX;
		int pointerY;

		protected GameCanvas(Game game) : base(game)
		{
			// Sets the frame interval from GameConstants.FPS; a value of 60 would give about 16.67
			// ms.
			game.TargetElapsedTime = TimeSpan.FromMilliseconds(1000.0 / GameConstants.FPS);
			P = new List<PlayerIndex>();
			if (g == null)
			{
				g = new Graphics(game);
			}
			mainGame = game;
		}
		
		protected Graphics getGraphics()
		{
			return g;
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		protected override void LoadContent()
		{
			spriteBatch = new SpriteBatch(GraphicsDevice);
			g.setSpriteBatch(spriteBatch);

			defaultViewport = spriteBatch.GraphicsDevice.Viewport;
			defaultViewport.X = 0;
			defaultViewport.Y = 0;
			// The viewport uses the GameConstants back buffer size, while the render targets below
			// use the device's presentation size.
			defaultViewport.Width = GameConstants.BackBufferW;
			defaultViewport.Height = GameConstants.BackBufferH;


			// -----------------------------------  BLOOM -- RELATED  --------------------//

			PresentationParameters pp = g.GraphicsDevice.PresentationParameters;
			pp.BackBufferFormat = SurfaceFormat.Color;

			renderTargetBuffer = new List<RenderTarget2D> ();

			renderTargetBuffer.Add(new RenderTarget2D(g.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, pp.BackBufferFormat));
			renderTargetBuffer.Add(new RenderTarget2D(g.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, pp.BackBufferFormat));
			renderTargetBuffer.Add(new RenderTarget2D(g.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, 1, pp.BackBufferFormat));

			renderTarget = renderTargetBuffer [0];

			//-----------------------------------------------------------------------------------

			g.setFrameBuffers (renderTargetBuffer);

			// Effects are loaded by asset name and passed to Graphics statics, and Graphics.init
			// runs after all of them are set.
			Effect rectangleGeom = base.Game.Content.Load<Effect> ("rectangle");
			Graphics.setGeometryFX (rectangleGeom);

			Effect dummyFX = base.Game.Content.Load<Effect> ("dummies");
			Graphics.setDummyFX (dummyFX);

			Effect spriteFX = base.Game.Content.Load<Effect> ("spriteFX");
			Graphics.setSpriteFX (spriteFX);

			Effect maskFX = base.Game.Content.Load<Effect> ("maskFX");
			Graphics.setMaskFX (maskFX);

			Graphics.init (g.GraphicsDevice);
		}

		protected override void UnloadContent()
		{
			// tidy up
			spriteBatch.Dispose();
			// renderTarget is the same object as renderTargetBuffer[0], so these three calls free
			// all three targets.
			renderTarget.Dispose ();
			renderTargetBuffer [1].Dispose ();
			renderTargetBuffer [2].Dispose ();
		}
		
		/// <summary>
		/// Returns the logical screen size held by Graphics, not the viewport or back buffer size.
		/// </summary>
		public int getWidth() 
		{
			return Graphics.SCREENSIZEW;
		}
		
		public int getHeight() 
		{
			return Graphics.SCREENSIZEH;
		}
		
		public override void Update(GameTime time) 
		{
			if(GraphicsDevice == null || g == null)
				return;

			keyPoll();
			// Records this tick's count of recorded draw actions for Draw, then resets the counter
			// so the next tick records from the start.
			drawActionCount = g.lastDrawAction;
			g.lastDrawAction = 0;
		}


		/// <summary>
		/// Polls the key states since the last call to this method and returns a bit mask for the given keys that
		/// indicates which keys have been pressed.
		/// It also clears the key release; so calling this method twice only gets any change the second time.
		/// </summary>
		/// <returns>bit mask containing the pressed keys</returns>
		public int getKeyStates() 
		{
			int result = keyState;
			// clear release state buffer
			
			keyState &= ~keyReleaseState;
			// Resetting here means each release bit covers only the time between two calls.
			keyReleaseState = 0;
			
			return result;
		}

		/// <summary>
		/// Same read-and-clear as getKeyStates, applied to the masks of player i in Players.P.
		/// </summary>
		public int getKeyStates (int i)
		{
			int result = Players.P [i].inputStatus.keyState;
			// clear release state buffer
			
			Players.P [i].inputStatus.keyState &= ~Players.P [i].inputStatus.keyReleaseState;
			Players.P [i].inputStatus.keyReleaseState = 0;
			
			return result;
		}

		protected virtual void keyPressed(int keyCode) 
		{
			
			// A code of 0 sets no bit.
			int gameAction = getGameAction(keyCode);
			
			if (gameAction != 0) 
			{
				int keyMask = 1 << gameAction;
				keyState |= keyMask;
				// also clear release bit, so polling will not return 'just released'
				keyReleaseState &= ~keyMask;
			}

			kCode = keyCode;

			// Each press on the canvas mask is also recorded on the masks of player POLLEDPLAYER.
			keyPressed (POLLEDPLAYER, keyCode);
		}

		protected virtual void keyPressed(int i, int keyCode) 
		{
			
			int gameAction = getGameAction(keyCode);
			
			if (gameAction != 0) 
			{
				int keyMask = 1 << gameAction;
				Players.P [i].inputStatus.keyState |= keyMask;
				// also clear release bit, so polling will not return 'just released'
				Players.P [i].inputStatus.keyReleaseState &= ~keyMask;
			}
			
			Players.P [i].inputStatus.kCode = keyCode;

		}
		
		protected virtual void keyReleased(int keyCode) 
		{
			
			int gameAction = getGameAction(keyCode);
			
			if (gameAction != 0) 
			{
				int keyMask = 1 << gameAction;
				keyReleaseState |= keyMask;
				keyState &= ~keyMask;
			}

			keyReleased (POLLEDPLAYER, keyCode);
		}

		protected virtual void keyReleased(int i, int keyCode) 
		{
			
			int gameAction = getGameAction(keyCode);
			
			if (gameAction != 0) 
			{
				int keyMask = 1 << gameAction;
				Players.P [i].inputStatus.keyReleaseState |= keyMask;
				Players.P [i].inputStatus.keyState &= ~keyMask;
			}
		}
		
		
		protected int getGameAction(int keyCode) 
		{
			return keyCode;
		}

		protected void keyPoll()
		{
			// While disableKeyPoll is set, no pad is read and every mask keeps its last value.
			if (disableKeyPoll)
				return;
			int count;

			KeyboardState kS = Keyboard.GetState();
			XInputHelper.Update (Game, kS);
			
			// Join step: until player 0 exists, the first pad from One to Four that presses Start
			// or A is added. A FIRE press is sent for it, and the method returns, so no pad is
			// polled until the next tick.
			if (!foundP [0]) 
			{
			if (XInputHelper.GamePads [PlayerIndex.One].StartPressed || XInputHelper.GamePads [PlayerIndex.One].APressed ) 
			{
				P.Add (PlayerIndex.One);
				keyPressed (FIRE);
				foundP [0] = true;
			} else
			if (XInputHelper.GamePads [PlayerIndex.Two].StartPressed || XInputHelper.GamePads [PlayerIndex.Two].APressed ) 
			{
				P.Add (PlayerIndex.Two);
				keyPressed (FIRE);
				foundP [0] = true;
			} else
			if (XInputHelper.GamePads [PlayerIndex.Three].StartPressed || XInputHelper.GamePads [PlayerIndex.Three].APressed ) 
			{
				P.Add (PlayerIndex.Three);
				keyPressed (FIRE);
				foundP [0] = true;
			} else
			if (XInputHelper.GamePads [PlayerIndex.Four].StartPressed || XInputHelper.GamePads [PlayerIndex.Four].APressed ) 
			{
				P.Add (PlayerIndex.Four);
				keyPressed (FIRE);
				foundP [0] = true;
			}
			return;

			} else 
			if(!foundP[1])
			{
				// Another pad pressing Start or A joins as player 1 and becomes POLLEDPLAYER for
				// its FIRE press.
				for (count = 0; count < 4; count++) 
				{
					// The cast works because PlayerIndex.One to Four have the values 0 to 3.
					if (((int)(P [0]) != count) && (XInputHelper.GamePads [(PlayerIndex)(count)].StartPressed || XInputHelper.GamePads [(PlayerIndex)(count)].APressed)) 
					{
						P.Add ((PlayerIndex)(count));
						POLLEDPLAYER = P.Count - 1;
						keyPressed (FIRE);
						foundP [1] = true;
					}
				}
			}
			// Polls every joined pad in join order.
			for (count = 0; count < P.Count; count++) 
			{
				keyPoll (count);
			}
		}
		
		/// <summary>
		/// Copies the pad index, connection state and gamepad into Players.P[i]. It returns early
		/// for a disconnected pad, so that player's masks and the static mirrors keep their old
		/// values. Otherwise a status of -1 calls keyPressed and 1 calls keyReleased, both routed
		/// to player i through POLLEDPLAYER.
		/// </summary>
		protected void keyPoll(int i) 
		{
			if (disableKeyPoll)
				return;
			Players.P [i].playerStatus.playerIndex = P [i];
			Players.P [i].playerStatus.isPadConnected = XInputHelper.GamePads [P [i]].State.IsConnected;
			Players.P [i].inputStatus.gamepad = XInputHelper.GamePads [P [i]];

			if (!Players.P [i].playerStatus.isPadConnected)
				return;

			POLLEDPLAYER = i;


			// Axes from -1 to 1 become whole numbers from -255 to 255, cut toward zero, so half
			// tilt gives 127.
			STICK_LEFT_V_value = (int)(XInputHelper.GamePads [P [i]].ThumbStickLeftY*255);
			Players.P [i].inputStatus.STICK_LEFT_V_value = (int)(XInputHelper.GamePads [P [i]].ThumbStickLeftY*255);

			STICK_LEFT_H_value = (int)(XInputHelper.GamePads [P [i]].ThumbStickLeftX*255);
			Players.P [i].inputStatus.STICK_LEFT_H_value = (int)(XInputHelper.GamePads [P [i]].ThumbStickLeftX*255);
			
			STICK_RIGHT_V_value = (int)(XInputHelper.GamePads [P [i]].ThumbStickRightY*255);
			Players.P [i].inputStatus.STICK_RIGHT_V_value = (int)(XInputHelper.GamePads [P [i]].ThumbStickRightY*255);

			STICK_RIGHT_H_value = (int)(XInputHelper.GamePads [P [i]].ThumbStickRightX*255);
			Players.P [i].inputStatus.STICK_RIGHT_H_value = (int)(XInputHelper.GamePads [P [i]].ThumbStickRightX*255);
			
			if(XInputHelper.GamePads[P[i]].kbAstatus == -1)
				keyPressed(FIRE);
			if(XInputHelper.GamePads[P[i]].kbLeftstatus == -1)
				keyPressed(LEFT);
			if(XInputHelper.GamePads[P[i]].kbRightstatus == -1)
				keyPressed(RIGHT);
			if(XInputHelper.GamePads[P[i]].kbUpstatus == -1)
				keyPressed(UP);
			if(XInputHelper.GamePads[P[i]].kbDownstatus == -1)
				keyPressed(DOWN);
			if(XInputHelper.GamePads[P[i]].kbBstatus == -1)
				keyPressed(KEY_B);
			// Start is passed on as KEY_B, both on press and on release.
			if(XInputHelper.GamePads[P[i]].kbStartstatus == -1)
				keyPressed(KEY_B);
			if (XInputHelper.GamePads [P [i]].kbXstatus == -1)
				keyPressed (KEY_X);
			if (XInputHelper.GamePads [P [i]].kbYstatus == -1)
				keyPressed (KEY_Y);

			
			// A stick press counts as a direction only when that axis is at least STICKSENS from
			// centre, so a diagonal tilt can set two directions.
			if(XInputHelper.GamePads[P[i]].LeftStickStatus == -1 && STICK_LEFT_H_value <= -STICKSENS)
				keyPressed(LEFT);
			if(XInputHelper.GamePads[P[i]].LeftStickStatus == -1 && STICK_LEFT_H_value >= STICKSENS)
				keyPressed(RIGHT);
			if(XInputHelper.GamePads[P[i]].LeftStickStatus == -1 && STICK_LEFT_V_value <= -STICKSENS)
				keyPressed(DOWN);
			if(XInputHelper.GamePads[P[i]].LeftStickStatus == -1 && STICK_LEFT_V_value >= STICKSENS)
				keyPressed(UP);
			if(XInputHelper.GamePads[P[i]].RightStickStatus == -1 && STICK_RIGHT_H_value <= -STICKSENS)
				keyPressed(LEFT);
			if(XInputHelper.GamePads[P[i]].RightStickStatus == -1 && STICK_RIGHT_H_value >= STICKSENS)
				keyPressed(RIGHT);
			if(XInputHelper.GamePads[P[i]].RightStickStatus == -1 && STICK_RIGHT_V_value <= -STICKSENS)
				keyPressed(DOWN);
			if(XInputHelper.GamePads[P[i]].RightStickStatus == -1 && STICK_RIGHT_V_value >= STICKSENS)
				keyPressed(UP);
			
			if(XInputHelper.GamePads[P[i]].kbAstatus == 1)
				keyReleased(FIRE);
			if(XInputHelper.GamePads[P[i]].kbLeftstatus == 1)
				keyReleased(LEFT);
			if(XInputHelper.GamePads[P[i]].kbRightstatus == 1)
				keyReleased(RIGHT);
			if(XInputHelper.GamePads[P[i]].kbUpstatus == 1)
				keyReleased(UP);
			if(XInputHelper.GamePads[P[i]].kbDownstatus == 1)
				keyReleased(DOWN);
			
			// Releasing a stick clears all four direction bits at once.
			if(XInputHelper.GamePads[P[i]].LeftStickStatus == 1){
				keyReleased(RIGHT);
				keyReleased(DOWN);
				keyReleased(UP);
				keyReleased(LEFT);
			}
			
			if(XInputHelper.GamePads[P[i]].RightStickStatus == 1){
				keyReleased(RIGHT);
				keyReleased(DOWN);
				keyReleased(UP);
				keyReleased(LEFT);
			}

			if(XInputHelper.GamePads[P[i]].kbBstatus == 1)
				keyReleased(KEY_B);
			if(XInputHelper.GamePads[P[i]].kbStartstatus == 1)
				keyReleased(KEY_B);
			if(XInputHelper.GamePads[P[i]].kbXstatus == 1)
				keyReleased(KEY_X);
			if(XInputHelper.GamePads[P[i]].kbYstatus == 1)
				keyReleased(KEY_Y);
			
			// RIGHTANGLE is treated as radians and converted to degrees.
			P1_ANGLE = MathHelper.ToDegrees((float)XInputHelper.GamePads[P[i]].RIGHTANGLE);
			Players.P [i].inputStatus.P1_ANGLE = MathHelper.ToDegrees((float)XInputHelper.GamePads[P[i]].RIGHTANGLE);

			P1_LSTICK = XInputHelper.GamePads[P[i]].LSTICK;
			Players.P [i].inputStatus.P1_LSTICK = XInputHelper.GamePads[P[i]].LSTICK;

			P1_RSTICK = XInputHelper.GamePads[P[i]].RSTICK;
			Players.P [i].inputStatus.P1_RSTICK = XInputHelper.GamePads[P[i]].RSTICK;

			P1_LT = XInputHelper.GamePads[P[i]].LeftTriggerPressed;
			Players.P [i].inputStatus.P1_LT = XInputHelper.GamePads[P[i]].LeftTriggerPressed;

			P1_RT = XInputHelper.GamePads[P[i]].RightTriggerPressed;
			Players.P [i].inputStatus.P1_RT = XInputHelper.GamePads[P[i]].RightTriggerPressed;

		}

		/// <summary>
		/// Any exception while reading Players.P counts as not connected.
		/// </summary>
		public bool isPADconnected(int player)
		{
			try 
			{
			if (Players.P [player].playerStatus.isPadConnected)	
				return true;
			} catch(Exception)
			{
			}
			return false;
		}

		protected void pointerDragged (int x, int y)
		{
			pointerX = x;
			pointerY = y;
		}

		public int getPointerX ()
		{
			return pointerX;
		}

		public int getPointerY ()
		{
			return pointerY;
		}

		public override void Draw (GameTime gameTime)
		{
			// With stopdraw set, the whole frame is skipped, including the clear.
			if (stopdraw)
				return;

			//********************* RENDERING  ***********************************

			GraphicsDevice.Viewport = defaultViewport;
			// Alpha test and blending are turned on before the batch starts; SaveStateMode.None
			// means the batch does not restore device state afterwards.
			GraphicsDevice.Clear (Microsoft.Xna.Framework.Graphics.Color.Black);
			GraphicsDevice.RenderState.AlphaTestEnable = true;
			GraphicsDevice.RenderState.AlphaBlendEnable = true;
			spriteBatch.Begin (SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

			// Only the first drawActionCount actions run. Any action past that count is left over from
			// earlier ticks.
			for (int i = 0; i < drawActionCount; i++) {
				g.drawActions [i]();
			}
			
			spriteBatch.End ();

			base.Draw (gameTime);
		}

		protected FileStream getResourceAsStream(string filename)
		{
			// Looks up filename under the Content folder of the title location and opens it
			// read-only; FileMode.Open throws if the file is missing.
			var path = Path.Combine (StorageContainer.TitleLocation, "Content", filename);	
			return File.Open(path, FileMode.Open, FileAccess.Read);

		}
	}
}
