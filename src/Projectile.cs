/*
 * Projectile keeps a static list that each instance joins when it is constructed. UpdateAll moves
 * every projectile, tests it against all bots and the player, and removes the ones flagged die.
 * Subclasses supply radius and Draw, and may override Die for effects. A shooter is exempt from
 * its own projectile until the projectile stops overlapping it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Primeval {
    abstract class Projectile {
        protected static Texture2D bullet, rocket;
        private static List<Projectile> projectiles = new List<Projectile>();

        public static void Reset() {
            projectiles.Clear();
        }
        public static void Add(Projectile r) {
            projectiles.Add(r);
        }
        public static void UpdateAll(GameTime gameTime) {
            // Iterating backwards keeps RemoveAt from skipping an element. Projectiles added
            // during this loop land at the end and are not updated until the next frame.
            for (int i = projectiles.Count - 1; i >= 0; i--) {
                projectiles[i].Update(gameTime);
                if (projectiles[i].die) {
                    projectiles.RemoveAt(i);
                }
            }
        }
        public static void DrawAll(SpriteBatch spriteBatch) {
            foreach (Projectile r in projectiles) {
                r.Draw(spriteBatch);
            }
        }

        protected abstract float radius { get; }
        protected Vector2 position, velocity;
        protected float damage;
        public bool die = false;
        private Bot passing = null;
        private bool passingPlayer = false;
        protected Bot owner;

        /// <summary>
        /// For player shots: the projectile starts at the player with passingPlayer set, so it does
        /// not hit the player who fired it.
        /// </summary>
        public Projectile(float velocity, float damage, Vector2 direction) {
            this.velocity = velocity * Vector2.Normalize(direction);
            this.damage = damage;
            this.position = Game1.player.position;
            this.passingPlayer = true;
            Add(this);
        }

        /// <summary>
        /// For bot shots: the owner is the exempt bot and is also credited with damage dealt to the
        /// player.
        /// </summary>
        public Projectile(float velocity, float damage, Vector2 direction, Bot owner) {
            this.velocity = velocity * Vector2.Normalize(direction);
            this.damage = damage;
            this.position = owner.position;
            this.passing = owner;
            this.owner = owner;
            Add(this);
        }

        public static void LoadContent() {
            bullet = Game1.content.Load<Texture2D>("bullet");
            rocket = Game1.content.Load<Texture2D>("rocket");
        }
        
        public virtual void Update(GameTime gameTime) {
            position += velocity*(float)gameTime.ElapsedGameTime.TotalSeconds;

            bool passinghere = false;

            // The loop continues after a hit, so every overlapping bot other than the exempt one
            // is damaged in the same frame.
            foreach (Bot b in Bot.bots) {
                if (Vector2.Distance(position, b.position) < radius + b.radius) {
                    if (b == passing) {
                        passinghere = true;
                    } else {
                        b.Damage(damage);
                        Die(Vector2.Normalize(position - b.position));
                    }
                }
            }

            // Once the projectile stops overlapping the exempt bot, the exemption ends and a later
            // overlap counts as a hit.
            if (!passinghere) {
                passing = null;
            }

            if (Vector2.Distance(position, Game1.player.position) < radius + Player.radius) {
                if (!passingPlayer) {
                    Game1.player.Damage(damage);
                    Die(Vector2.Normalize(position - Game1.player.position));
                    // Owner is null for player shots, so no one is credited.
                    if (owner != null) owner.DealtDamage(damage);
                }
            } else {
                // The player exemption likewise ends once the projectile is clear of the player.
                passingPlayer = false;
            }

            // A projectile outside the map rectangle dies with a zero normal.
            if (!Game1.map.Contains(new Point((int)position.X, (int)position.Y))) {
                Die(Vector2.Zero);
            }
        }
        
        protected virtual void Die(Vector2 normal) {
            die = true;
        }

        public virtual void Draw(SpriteBatch spriteBatch) {
        }
    }
}
