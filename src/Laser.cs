/*
 * Laser sweeps a beam from its owner and damages the player every frame while the player lies near
 * the beam line on the side it points to. After the cooldown ends, the first Update only loads
 * currentDuration. Later updates start the sound cue and count the duration down. At zero they
 * restart the cooldown and release the cue. currentDuration equal to zero marks the idle state.
 * Draw tiles a beam texture along the line while a burst is active. LoadContent must run before
 * Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

namespace Primeval {
    class Laser : Weapon {
        private int durationRating, cooldownRating, damageRating, arcstartRating, arcendRating;
        public Color color;
        private TimeSpan currentCooldown, currentDuration;
        private static Texture2D beamimage;

        private Cue cue;

        public TimeSpan Duration {
            // Example: rating 64 gives 0.8·2 = 1.6 s.
            get { return TimeSpan.FromSeconds(0.8f * (float)Math.Log(durationRating, 8)); }
        }

        public TimeSpan Cooldown {
            get { return TimeSpan.FromSeconds(5.5f / (float)Math.Log(cooldownRating, 8)); }
        }

        public float DPS {
            // A rating of 2 to 101 gives about 0.67 to 33.7 damage per second. The beam's
            // half-width, radius, is DPS/1.5.
            get { return damageRating / 3.0f; }
        }

        public float ArcStart {
            // Rating/100·π maps 2 to 101 onto about 0.06 to 3.17 radians, as a world angle.
            get { return arcstartRating / 100.0f * (float)Math.PI; }
        }

        public float ArcEnd {
            get { return arcendRating / 100.0f * (float)Math.PI; }
        }

        public double Angle {
            // currentDuration counts down, so the angle is ArcStart + (ArcStart −
            // ArcEnd)·remaining seconds. With ArcStart 1, ArcEnd 0.5 and 1 s left it is 1.5 rad,
            // and it reaches 1.0 when time runs out.
            get { return (ArcStart - ArcEnd) * currentDuration.TotalSeconds + ArcStart; }
        }

        public Vector2 Firedir {
            get { return Vector2.Normalize(new Vector2((float)Math.Cos(Angle), (float)Math.Sin(Angle))); }
        }

        public float radius
        {
            get { return DPS / 1.5f; }
        }

        public static void LoadContent() {
            beamimage = Game1.content.Load<Texture2D>("laser");
        }

        public Laser(Bot owner, Dictionary<string, AtomValue> values)
            : base(owner) {
            durationRating = values["duration"];
            cooldownRating = values["cooldown"];
            damageRating = values["damage"];
            arcstartRating = values["arcstart"];
            arcendRating = values["arcend"];
            // Each channel is 1 − v²/1000. A rating of 10 gives 0.9. Ratings above about 31.6 give
            // negative values, which Color clamps to 0.
            color = new Color(1.0f - values["r"]*values["r"]/1000.0f, 
                        1.0f - values["g"]*values["g"]/1000.0f, 
                        1.0f - values["b"]*values["b"]/1000.0f, 1.0f);

        }

        public override void Update(GameTime gameTime) {
            currentCooldown -= gameTime.ElapsedGameTime;
            if (currentCooldown <= TimeSpan.Zero) {
                // The first frame after the cooldown only loads the duration, so the sound and
                // countdown begin on the following frame.
                if (currentDuration == TimeSpan.Zero) {
                    currentDuration = Duration;
                } else {
                    // One cue is created per burst. It is set back to null at the end so the next
                    // burst gets a fresh one.
                    if (cue == null)
                    {
                        cue = Game1.soundbank.GetCue("Laser");
                        cue.Play();
                    }
                    currentDuration -= gameTime.ElapsedGameTime;
                }
                // d is the perpendicular distance from the player to the line through the owner
                // along Firedir: the offset minus its projection onto Firedir.
                float d = (owner.position - Game1.player.position - Vector2.Dot(owner.position - Game1.player.position, Firedir) * Firedir).Length();
                // The line test covers both directions, so the sign checks also require each
                // component of Firedir to point the same way as the offset from owner to player.
                if (d <= Player.radius + radius && Math.Sign(Firedir.Y) == Math.Sign(Game1.player.position.Y - owner.position.Y) && Math.Sign(Firedir.X) == Math.Sign(Game1.player.position.X - owner.position.X)) {
                    // Damage is scaled by frame time, so one second of contact deals DPS in total.
                    Game1.player.Damage(DPS * (float)gameTime.ElapsedGameTime.TotalSeconds);
                    owner.DealtDamage(DPS * (float)gameTime.ElapsedGameTime.TotalSeconds);
                    Vector2 n = Vector2.Normalize(owner.position - Game1.player.position);
                    // Sparks appear on about one frame in three, 40 units from the player toward
                    // the owner, tinted with the beam colour.
                    if (Game1.random.Next(3)==0) new Particle(ParticleType.SPARK, Game1.player.position+n*40, n * (float)Game1.random.NextDouble()*300 + new Vector2((float)Game1.random.NextDouble()*60, (float)Game1.random.NextDouble()*60), Vector2.Zero, TimeSpan.FromMilliseconds(550), 0, color);
                }

                if (currentDuration <= TimeSpan.Zero) {
                    // Clamping to exactly zero restores the idle marker that the check at the
                    // start of the next burst needs.
                    currentDuration = TimeSpan.Zero;
                    currentCooldown = Cooldown;
                    cue.Stop(AudioStopOptions.AsAuthored);
                    cue.Dispose();
                    cue = null;
                }
            }

        }

        /// <summary>
        /// The cue exists only from the second frame of a burst until its end, so it is stopped and
        /// released only when present.
        /// </summary>
        public override void Kill() {
            if (cue != null) {
                cue.Stop(AudioStopOptions.AsAuthored);
                cue.Dispose();
                cue = null;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            if (currentDuration > TimeSpan.Zero)
            {
                // The far end lies 2000 world units along the beam. Both ends are converted to
                // screen space before measuring.
                Vector2 cBeamEnd = Game1.TransformToDraw(new Vector2((float)Math.Cos(Angle), (float)Math.Sin(Angle)) * 2000 + owner.position);
                Vector2 cBeamBegin = Game1.TransformToDraw(owner.position);
                Vector2 cDir = new Vector2(cBeamEnd.X - cBeamBegin.X, cBeamEnd.Y - cBeamBegin.Y);

                float beamLengthFloat = cDir.Length();

                cDir.Normalize();
                // The texture's height runs along the beam. Rotating its +Y axis by atan2 − π/2
                // lines it up with cDir.
                float cAngle = (float)Math.Atan2(cDir.Y, cDir.X) - (float)Math.PI / 2.0f;

                // The width ramps from 0 to 1 over the first 100 ms and back down over the last
                // 100 ms. For example, 50 ms into a burst gives 0.5.
                float relDuration = (float)Math.Min(1, Math.Min(currentDuration.TotalMilliseconds, (Duration - currentDuration).TotalMilliseconds) / 100.0);

                // Segments advance by Height − 2, so neighbours overlap by two pixels. The last
                // segment is cut to the remaining length.
                for (int i = 0; i < beamLengthFloat; i += beamimage.Height - 2)
                {
                    spriteBatch.Draw(beamimage,
                                 new Rectangle(
                                   (int)(cBeamBegin.X + (cDir.X * i)),
                                   (int)(cBeamBegin.Y + (cDir.Y * i)),
                                            (int)(radius * 2 * relDuration),
                                            (int)Math.Min(beamLengthFloat - i, beamimage.Height)),
                                            null,
                                            color,
                                            cAngle, //Angle
                                            new Vector2(beamimage.Width / 2, 0),
                                            SpriteEffects.None, 1.0f);
                }
            }
        }
    }
}
