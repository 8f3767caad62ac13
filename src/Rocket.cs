/*
 * Rocket is a homing projectile. Each frame, while its owner lives, it accelerates toward the
 * player, with speed capped at the launch speed. It drops a smoke particle every polrate
 * milliseconds before the base class moves it and tests hits. When it dies it scatters flame and
 * smoke particles around the hit normal. Draw renders a shadow 30 pixels below the rocket body,
 * both rotated to the velocity.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Primeval {
    class Rocket : Projectile {
        private float maxVelocity;
        private float acceleration;
        private float launcherRadius;
        private static Texture2D rocketshadow;
        private TimeSpan totalSmokeSpawnTime, smokeSpawnTime;
        private Cue cue;

        protected override float radius {
            get { return launcherRadius; }
        }

        public Rocket(float velocity, float damage, float radius, Vector2 direction, Bot owner, float acceleration, int polrate)
            : base(velocity, damage, direction, owner) {
            launcherRadius = radius;
            // The launch speed doubles as the cap, so steering turns the rocket but never makes it
            // faster than at launch.
            maxVelocity = velocity;
            totalSmokeSpawnTime = TimeSpan.FromMilliseconds(polrate);
            this.acceleration = acceleration;
        }

        public static void LoadContent() {
            rocketshadow = Game1.content.Load<Texture2D>("rocketshadow");
        }

        public override void Update(GameTime gameTime) {
            // After the owner dies, steering stops and the rocket flies straight on.
            if (!owner.Die) {
                velocity += Vector2.Normalize(Game1.player.position - position) * acceleration * (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (velocity.Length() > maxVelocity) {
                    velocity = Vector2.Normalize(velocity) * maxVelocity;
                }
            }
            

            smokeSpawnTime -= gameTime.ElapsedGameTime;
            // smokeSpawnTime starts at zero, so the first puff appears on the first update.
            if (smokeSpawnTime <= TimeSpan.Zero) {
                smokeSpawnTime = totalSmokeSpawnTime;
                new Particle(ParticleType.SMOKE, position, TimeSpan.FromSeconds(1));
            }
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch) {
            // Adding π/2 points the texture's top along the velocity. Both sprites are scaled by
            // radius·2 over the rocket texture's width.
            spriteBatch.Draw(rocketshadow, Game1.TransformToDraw(position) + new Vector2(0, 30), null, Color.White, (float)(Math.Atan2(velocity.Y, velocity.X) + Math.PI / 2), new Vector2(rocketshadow.Width, rocketshadow.Height) / 2, radius * 2 / rocket.Width, SpriteEffects.None, 1);
            spriteBatch.Draw(rocket, Game1.TransformToDraw(position), null, Color.White, (float)(Math.Atan2(velocity.Y, velocity.X) + Math.PI / 2), new Vector2(rocket.Width, rocket.Height) / 2, radius * 2 / rocket.Width, SpriteEffects.None, 1);
        }

        protected override void Die(Vector2 normal) {
            for (int i = 0; i < 8; i++) {
                // A zero normal, as on leaving the map, gives Atan2(0,0) = 0, so the burst heads
                // toward +X. Each particle is offset 0 to 0.6 rad and moves at 20 to 169 units per
                // second.
                double a = Math.Atan2(normal.Y, normal.X);
                Vector2 d = new Vector2((float)Math.Cos(a + Game1.random.NextDouble()*0.6), (float)Math.Sin(a + Game1.random.NextDouble()*0.6)) * (Game1.random.Next(150) + 20);
                new Particle(ParticleType.FLAME, position, d, Vector2.Zero, TimeSpan.FromMilliseconds(500), false);
                new Particle(ParticleType.SMOKE, position, d, Vector2.Zero, TimeSpan.FromMilliseconds(1000), true);
            }
            base.Die(normal);
        }
    }
}
