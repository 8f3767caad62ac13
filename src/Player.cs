/*
 * Controls the user's craft. Each Update reads movement from a connected gamepad or else the
 * keyboard, then accelerates or brakes, caps the speed and clamps the position to the map. It
 * fires bullets on a fixed cooldown, aimed with the right stick or the mouse. Damage drains the
 * shield before health, and death posts closing messages and spawns debris. Reset restores health,
 * shield and spawn position, while NewRound refills only the shield.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Primeval
{
    public class Player
    {
        public Vector2 position;

        /// <summary>
        /// Fixed size, unlike a bot's radius, which comes from its genome.
        /// </summary>
        public const int radius = 25;
        Vector2 velocity;

        /// <summary>
        /// Units per second squared, so reaching maxspeed 450 from rest takes 0.225 s. Update also
        /// uses this value for braking.
        /// </summary>
        const float acceleration = 2000;
        const float deceleration = 2000;
        const float maxspeed = 450;

        TimeSpan fireCooldown;
        /// <summary>
        /// 0.2 s between shots, which allows at most five shots per second while fire is held.
        /// </summary>
        static TimeSpan fireCooldownTotal = TimeSpan.FromSeconds(0.2f);

        /// <summary>
        /// The shield absorbs damage first. Both start at 130.
        /// </summary>
        float health, shield;

        static Texture2D image;

        public bool Die
        {
            get
            {
                // Zero or below counts as dead, whereas Bot.Die needs a negative value.
                return health <= 0;
            }
        }

        public Player()
        {
            health = 130;
            shield = 130;
            position = Game1.playerSpawnPoint;
        }

        public void Reset()
        {
            shield = 130;
            health = 130;
            position = Game1.playerSpawnPoint;
        }

        public void NewRound()
        {
            // Health carries over between rounds, and only the shield is restored.
            shield = 130;
        }

        public void Damage(float damage)
        {
            // Ignores hits once dead, so the death effects play only once.
            if (Die)
                return;
            // Example: shield 130 and damage 150 leave the shield at 0 and health at 130 − 20 =
            // 110.
            if (shield >= damage)
                shield -= damage;
            else
            {
                health -= (damage - shield);
                shield = 0;
            }

            if (Die)
            {
                Game1.soundbank.PlayCue("BotDie");
                MessageDisplay.Clear();
                MessageDisplay.PostMessage("Exercise concluded.");
                MessageDisplay.PostMessage("Thank you for your time.");
                MessageDisplay.PostMessage("Reimbursement will be sent");
                MessageDisplay.PostMessage(" to the next-of-kin.");
                for (int i = 0; i < 2; i++)
                {
                    new Particle(ParticleType.FRAG1 + Game1.random.Next(3), position, new Vector2(Game1.random.Next(400) - 200, -Game1.random.Next(300) - 200), new Vector2(0, 250), TimeSpan.FromSeconds(1.5), (float)Game1.random.NextDouble() * 6, Color.White, ParticleType.SMOKE, TimeSpan.FromMilliseconds(60), 0.5f);
                }
                for (int i = 0; i < 8; i++)
                {
                    Vector2 vel = new Vector2(Game1.random.Next(100) - 50, -Game1.random.Next(300));
                    new Particle(ParticleType.FLAME, position, vel, new Vector2(0, 0), TimeSpan.FromMilliseconds(500), false);
                    new Particle(ParticleType.SMOKE, position, vel, new Vector2(0, 0), TimeSpan.FromMilliseconds(1000), true);
                }
            }
        }

        public static void LoadContent()
        {
            image = Game1.content.Load<Texture2D>("botbase");
        }

        public void Update(GameTime gameTime)
        {
            if (Die)
                return;

            KeyboardState ks = Keyboard.GetState();
            GamePadState gps = GamePad.GetState(PlayerIndex.One);
            MouseState ms = Mouse.GetState();

            bool move = false;
            // While a gamepad is connected, the keyboard is ignored for movement.
            if (gps.IsConnected)
            {
                if (gps.ThumbSticks.Left != Vector2.Zero)
                {
                    move = true;
                    // Stick Y is flipped because pushing the stick up gives a positive value while
                    // screen Y grows downward. Normalizing means any deflection gives full
                    // acceleration.
                    velocity += Vector2.Normalize(gps.ThumbSticks.Left * new Vector2(1, -1)) * acceleration * (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
            }
            else
            {
                // Opposing keys cancel each other. Diagonals add on both axes and are limited only
                // by the maxspeed clamp.
                if (ks.IsKeyDown(Keys.A) || ks.IsKeyDown(Keys.Left))
                {
                    move = true;
                    velocity.X -= acceleration * (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                if (ks.IsKeyDown(Keys.D) || ks.IsKeyDown(Keys.Right))
                {
                    move = true;
                    velocity.X += acceleration * (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                if (ks.IsKeyDown(Keys.W) || ks.IsKeyDown(Keys.Up))
                {
                    move = true;
                    velocity.Y -= acceleration * (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                if (ks.IsKeyDown(Keys.S) || ks.IsKeyDown(Keys.Down))
                {
                    move = true;
                    velocity.Y += acceleration * (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
            }

            if (!move)
            {

                // Brakes along the direction of motion. If either axis changes sign, the step
                // overshot zero, so velocity is set to rest instead of reversing.
                if (velocity != Vector2.Zero)
                {

                    int xSign = Math.Sign(velocity.X);
                    int ySign = Math.Sign(velocity.Y);

                    velocity -= Vector2.Normalize(velocity) * acceleration * (float)gameTime.ElapsedGameTime.TotalSeconds;

                    if (xSign != Math.Sign(velocity.X) || ySign != Math.Sign(velocity.Y))
                        velocity = Vector2.Zero;
                }
            }

            if (velocity.Length() > maxspeed)
                velocity = Vector2.Normalize(velocity) * maxspeed;

            position += velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Clamps the position to the map and leaves velocity unchanged.
            if (position.X < Game1.map.Left)
                position.X = Game1.map.Left;
            if (position.Y < Game1.map.Top)
                position.Y = Game1.map.Top;
            if (position.X > Game1.map.Right)
                position.X = Game1.map.Right;
            if (position.Y > Game1.map.Bottom)
                position.Y = Game1.map.Bottom;

            // The mouse button fires even with a gamepad connected, but aim then comes from the
            // right stick.
            if ((gps.IsConnected && (gps.IsButtonDown(Buttons.LeftTrigger) || gps.IsButtonDown(Buttons.RightTrigger))) || ms.LeftButton == ButtonState.Pressed)
            {
                // Counts down only while fire is held. It starts at zero, so the first press fires
                // at once.
                fireCooldown -= gameTime.ElapsedGameTime;
                if (fireCooldown <= TimeSpan.Zero)
                {
                    Vector2 aim;
                    if (gps.IsConnected)
                    {
                        aim = gps.ThumbSticks.Right * new Vector2(1, -1);
                    }
                    else
                    {
                        // Converts the mouse position from screen to world coordinates before
                        // subtracting the player's position.
                        aim = Game1.TransformToData(new Vector2(ms.X, ms.Y)) - position;
                    }
                    // A zero aim, such as a centred right stick, fires nothing but still resets
                    // the cooldown.
                    if (aim != Vector2.Zero)
                        new Bullet(650, 3, aim);
                    fireCooldown = fireCooldownTotal;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (Die)
                return;
            float d = Math.Min(512, Vector2.Distance(position, Game1.fieldCenter));
            // Same distance darkening as Bot.DrawColor: 1 − (d/512)².
            float fade = (1 - d / 512 * (d / 512));
            spriteBatch.Draw(image, Game1.TransformToDraw(position), null, new Color(fade, fade, fade, 1), 0, new Vector2(image.Width, image.Height) / 2, 0.5f, SpriteEffects.None, 1f);
            // Two pixels per point, so a full 130 health or shield bar is 260 pixels wide.
            spriteBatch.Draw(Game1.pixel, new Rectangle(20, 700, (int)(health * 2), 15), Color.Red);
            spriteBatch.Draw(Game1.pixel, new Rectangle(20, 680, (int)(shield * 2), 15), Color.Blue);
        }
    }
}
