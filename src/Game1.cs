/*
 * Hosts the XNA game loop and the static state that other classes reach through Game1: random
 * numbers, the content manager, the player, fonts, textures, spawn points and the sound bank. The
 * constructor fixes the back buffer size and converts screen positions into data space.
 * LoadContent loads shared assets, then has each game class load its own. Update and Draw dispatch
 * on currentState between main menu, pause and game. Positions live in data space and are squashed
 * vertically by TransformToDraw just before drawing, which gives an isometric look.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Primeval
{
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Vertical squash applied around the screen's middle row, so data space is 1/0.6 times
        /// taller than the screen.
        /// </summary>
        const float isoFactor = 0.6f;

        static GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        public static MenuState currentState;

        public static Random random;
        public static ContentManager content;

        //Stuff
        public static Player player;

        public static SpriteFont readoutFont;
        public static SpriteFont exportsFont;
        public static Texture2D pixel;
        static Texture2D field;
        static Texture2D fieldbase;
        /// <summary>
        /// Picks the lid texture each time it is read, so the lid flips between its two images as
        /// GameState enters or leaves BATTLE with no extra bookkeeping.
        /// </summary>
        static Texture2D fieldlid { get { return GameState.CurrentState == State.BATTLE ? fieldlid_on : fieldlid_off; } }
        static Texture2D fieldlid_on;
        static Texture2D fieldlid_off;
        static Texture2D cursor;
        static Texture2D crosshair;
        public static Vector2 botSpawnPoint;
        public static Vector2 fieldCenter;
        public static Vector2 playerSpawnPoint;
        public static Rectangle map;

        /// <summary>
        /// Alpha of the black fade drawn over the whole frame, from 0 (none) to 1 (fully black),
        /// passed straight into new Color(0, 0, 0, float); Update lowers it and Draw paints it only
        /// while it is above zero.
        /// </summary>
        public static float transitionPosition = 0;

        //Audio
        static AudioEngine audioengine;
        static WaveBank wavebank;
        public static SoundBank soundbank;

        public Game1()
        {
            // graphics must be set before the TransformToData calls below, because they read its
            // back buffer height.
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            if (!Directory.Exists("Exports"))
                Directory.CreateDirectory("Exports");

            // The height has to be set before the spawn points are converted, because the
            // transforms pivot on half of it (768 / 2 = 384, integer division).
            graphics.PreferredBackBufferWidth = 1024;
            graphics.PreferredBackBufferHeight = 768;
            graphics.IsFullScreen = true;

            // For example, screen y 235 becomes (235 - 384) / 0.6 + 384, about 135.7 in data
            // space.
            botSpawnPoint = TransformToData(new Vector2(512, 235));
            fieldCenter = TransformToData(new Vector2(512, 460));
            playerSpawnPoint = TransformToData(new Vector2(512, 500));
            Vector2 bottomRight = TransformToData(new Vector2(1024, 768));
            // map is still an all-zero Rectangle here, so X and Y add nothing; bottomRight is
            // (1024, (768 - 384) / 0.6 + 384 = 1024), which gives a 1024 by 1024 data-space field.
            map = new Rectangle(map.X, map.Y, (int)bottomRight.X + map.X, (int)bottomRight.Y + map.Y);

            random = new Random();
            // Stored statically so the other classes' static LoadContent methods can load through
            // it.
            content = Content;
            player = new Player();
        }

        
        protected override void Initialize()
        {
            currentState = MenuState.MAINMENU;
            base.Initialize();
        }
        
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            audioengine = new AudioEngine(content.RootDirectory + "/Win/xact.xgs");
            wavebank = new WaveBank(audioengine, content.RootDirectory + "/Win/Wave Bank.xwb");
            soundbank=new SoundBank(audioengine, content.RootDirectory + "/Win/Sound Bank.xsb");

            readoutFont = content.Load<SpriteFont>("readout");
            exportsFont = content.Load<SpriteFont>("exportsfont");

            // A 1x1 white texture that can be stretched and tinted to draw solid rectangles, as
            // the fade overlay does.
            pixel = new Texture2D(graphics.GraphicsDevice, 1, 1);
            pixel.SetData<Color>(new Color[] { Color.White });

            field = content.Load<Texture2D>("field");
            fieldbase = content.Load<Texture2D>("fieldbase");
            fieldlid_on = content.Load<Texture2D>("fieldlid_go");
            fieldlid_off = content.Load<Texture2D>("fieldlid_stop");
            crosshair = content.Load<Texture2D>("crosshair");
            cursor = content.Load<Texture2D>("cursor");

            // These run after the shared fonts and textures above, and after content was stored in
            // the constructor.
            Player.LoadContent();
            Projectile.LoadContent();
            Bot.LoadContent();
            Particle.LoadContent();
            Laser.LoadContent();
            Rocket.LoadContent();
            MainMenu.LoadContent();
            PauseMenu.LoadContent();
            GenePool.LoadContent();
        }

        
        protected override void UnloadContent()
        {
        }

        
        protected override void Update(GameTime gameTime)
        {
            audioengine.Update();
            // && binds tighter than ||, so this reads as (player died while a message waits,
            // during GAME) or Escape held or Start held; holding either key forces PAUSE again
            // every frame.
            if (player.Die && MessageDisplay.Waiting && currentState == MenuState.GAME || Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Start))
                currentState = MenuState.PAUSE;

            switch (currentState)
            {
                case MenuState.MAINMENU:
                    MainMenu.Update(gameTime);
                    break;

                case MenuState.PAUSE:
                    if (transitionPosition > 0)
                    {
                        // Dividing elapsed seconds by 0.1 drains a full fade of 1 in a tenth of a
                        // second, and the clamp keeps it from going negative.
                        transitionPosition -= (float)gameTime.ElapsedGameTime.TotalSeconds / .1f;
                        if (transitionPosition < 0)
                            transitionPosition = 0;
                    }
                    PauseMenu.Update(gameTime);
                    break;

                case MenuState.GAME:
                    //Does an opacity transition
                    if (transitionPosition > 0)
                    {
                        transitionPosition -= (float)gameTime.ElapsedGameTime.TotalSeconds / .1f;
                        if (transitionPosition < 0)
                            transitionPosition = 0;
                    }

                    // GameState updates first, then bots, player, projectiles and particles, so
                    // each later system sees this frame's earlier changes.
                    GameState.Update(gameTime);
                    Bot.UpdateAll(gameTime);
                    player.Update(gameTime);
                    Projectile.UpdateAll(gameTime);
                    Particle.UpdateAll(gameTime);
                    break;
            }

            // Runs in every state, so messages keep timing out even in menus.
            MessageDisplay.Update(gameTime);
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            // Deferred sorting draws in call order, so each later Draw call lands on top of
            // earlier ones.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            switch (currentState)
            {
                case MenuState.MAINMENU:
                    MainMenu.Draw(spriteBatch);
                    break;

                case MenuState.GAME:
                case MenuState.PAUSE:
                    // PAUSE draws the same scene as GAME, frozen because Update skips the game
                    // systems, with the pause menu on top.
                    spriteBatch.Draw(field, Vector2.Zero, Color.White);
                    spriteBatch.Draw(fieldbase, TransformToDraw(botSpawnPoint) - new Vector2(fieldbase.Width, fieldbase.Height) / 2, Color.White);
                    Bot.DrawAll(spriteBatch);
                    Particle.DrawAll(spriteBatch);
                    player.Draw(spriteBatch);
                    Projectile.DrawAll(spriteBatch);

                    MessageDisplay.Draw(spriteBatch);
                    GenePool.Draw(spriteBatch);

                    // The lid is drawn after bots, particles, player and projectiles so it covers
                    // anything passing under it; it is centred horizontally on x 512.
                    spriteBatch.Draw(fieldlid, new Vector2(512, 100) - new Vector2(fieldlid.Width / 2, 0), Color.White);
                    Bot.DrawAllUI(spriteBatch);
                    GameState.Draw(spriteBatch);

                    if (currentState == MenuState.PAUSE)
                        PauseMenu.Draw(spriteBatch);
                    break;
            }

            // Both cursor images are offset by half the crosshair's size, so the plain cursor is
            // centred only if it has the same dimensions.
            spriteBatch.Draw(currentState == MenuState.GAME ? crosshair : cursor, new Vector2(Mouse.GetState().X, Mouse.GetState().Y) - new Vector2(crosshair.Width, crosshair.Height) / 2, Color.White);

            //Draws the opacity fade on top of everything
            if (transitionPosition > 0)
                spriteBatch.Draw(pixel, new Rectangle(0, 0, 1024, 768), new Color(0, 0, 0, transitionPosition));

            spriteBatch.End();

            base.Draw(gameTime);
        }

        //Just a simple way to collect all the reset methods in one place. Ideally, this method should be called as early as possible, we don't want any laggy memory leaks
        public static void Reset()
        {
            // Only the systems listed here are reset; currentState and transitionPosition keep
            // their values.
            Bot.Reset();
            Projectile.Reset();
            player.Reset();
            Particle.Reset();
            MessageDisplay.Clear();
            GenePool.Reset();
            GameState.Reset();
        }

        //Transforms a vector from data space (where things are weighted in the actual game) to draw space (where things appear on the screen)
        public static Vector2 TransformToDraw(Vector2 pos)
        {
            // Shrinks the distance from the middle row by isoFactor; for example, data y 1024
            // becomes (1024 - 384) * 0.6 + 384 = 768, the bottom of the screen.
            pos.Y = (pos.Y - graphics.PreferredBackBufferHeight / 2) * isoFactor + graphics.PreferredBackBufferHeight / 2;

            return pos;
        }

        //Opposite of above method
        public static Vector2 TransformToData(Vector2 pos)
        {
            // Exact inverse of TransformToDraw: it divides by isoFactor instead of multiplying.
            pos.Y = (pos.Y - graphics.PreferredBackBufferHeight / 2) / isoFactor + graphics.PreferredBackBufferHeight / 2;

            return pos;
        }
    }
}
