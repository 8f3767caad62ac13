/*
 * Keeps every constructed bot in a shared static list and runs the whole population each frame:
 * UpdateAll moves each bot and drops dead ones, and DrawAll and DrawAllUI render bodies and
 * status. A bot gets its stats, weapons, armor, color and behaviour ratings from a Genome through
 * Spawn, which calls Build. Build must finish before Update or Draw, because both read the derived
 * ratings. In battle a bot orbits the player. One timer swings its distance by an amplitude and
 * another reverses its direction. Time alive plus weighted damage dealt gives a success score, and
 * CompareTo orders bots from best to worst.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Primeval
{
    class Bot : IComparable
    {
        /// <summary>
        /// The constructor adds each Bot to this list. UpdateAll, DrawAll and DrawAllUI walk it,
        /// and Reset empties it.
        /// </summary>
        public static List<Bot> bots = new List<Bot>();
        /// <summary>
        /// Shared body texture set by LoadContent, which must run before any Draw call.
        /// </summary>
        public static Texture2D frame;

        Genome genome;
        public List<Weapon> weapons;
        List<ArmorPlate> armor;
        /// <summary>
        /// Speed, health, agility and smallness start at 15 in Build and genome atoms add to them.
        /// The other four are set directly from mandatory atoms and steer the orbiting behaviour.
        /// </summary>
        int speedRating, healthRating, agilityRating, smallnessRating,
            aggroRating, jinkRating, freqRating, ampRating;

        float currentHealth;
        public Vector2 position; 
        Vector2 velocity;

        /// <summary>
        /// Battle time survived and damage dealt, combined by GetSuccess into the score.
        /// </summary>
        TimeSpan lifeTime;
        float damageDealt;

        public static void Reset()
        {
            bots.Clear();
        }

        public static int BotCount
        {
            get { return bots.Count; }
        }

        public static void AddBot(Bot r)
        {
            bots.Add(r);
        }

        public static void UpdateAll(GameTime gameTime)
        {
            // Walks backward so that RemoveAt(i) never shifts an unvisited bot into a slot already
            // passed.
            for (int i = bots.Count - 1; i >= 0; i--)
            {
                bots[i].Update(gameTime);
                if (bots[i].Die)
                    bots.RemoveAt(i);
            }
        }

        public static void DrawAll(SpriteBatch spriteBatch)
        {
            foreach(Bot b in bots)
                b.Draw(spriteBatch);
        }

        public static void DrawAllUI(SpriteBatch spriteBatch)
        {
            foreach (Bot b in bots)
                b.DrawUI(spriteBatch);
        }

        public static void LoadContent()
        {
            frame = Game1.content.Load<Texture2D>("botbase");
        }

        float maxSpeed
        {
            get
            {
                // Example: the base rating 15 gives a top speed of 52.5 units per second, because
                // Update moves by velocity times elapsed seconds.
                return speedRating * 3.5f;
            }
        }

        float maxHealth
        {
            get
            {
                // Example: the base rating 15 gives 15 / 2.4 + 50 = 56.25 health. For non-negative
                // ratings the result never falls below 50.
                return healthRating / 2.4f + 50;
            }
        }

        float acceleration
        {
            get
            {
                // Update adds this to velocity once per call without scaling by elapsed time, so
                // it acts as a per-frame increment.
                return agilityRating * 1.2f;
            }
        }

        public int radius
        {
            get
            {
                // Log base 8 means a larger smallnessRating gives a smaller bot: 15 gives 100 /
                // 1.302 ≈ 76, and 64 gives 100 / 2 = 50.
                return (int)(100f / (float)Math.Log(smallnessRating, 8));
            }
        }

        /// <summary>
        /// Sign of the small angular lead added in Update. It flips between +1 and -1 whenever the
        /// jink timer runs out, which reverses the orbit direction.
        /// </summary>
        int currentCircleDir = 1;
        int TargetRadius
        {
            get
            {
                // Base orbit distance from the player. Example: aggroRating 40 gives 200.
                return (int)(aggroRating * 2.5f + 100);
            }
        }

        /// <summary>
        /// Counts down in Update. It starts at zero, so the first battle frame flips
        /// currentCircleDir to -1 and arms the timer.
        /// </summary>
        TimeSpan timeToJink;
        TimeSpan TotalJinkTime
        {
            get
            {
                // 200 / jinkRating is integer division, so jinkRating 30 gives 6 + 0.8 = 6.8
                // seconds. jinkRating must be nonzero.
                return TimeSpan.FromSeconds(200 / jinkRating + 0.8f);
            }
        }

        /// <summary>
        /// Holds +Amplitude or -Amplitude and is added to TargetRadius. timeToAmp flips it every
        /// Period, and because that timer also starts at zero, the first battle frame makes it
        /// negative.
        /// </summary>
        int currentDistOffset;
        TimeSpan timeToAmp;
        int Amplitude
        {
            get
            {
                return ampRating;
            }
        }

        TimeSpan Period
        {
            get
            {
                // Example: freqRating 20 gives 4 seconds between flips of currentDistOffset.
                return TimeSpan.FromSeconds(80f / freqRating);
            }
        }

        /// <summary>
        /// Angle in radians of the target point around the player, recomputed on every Update.
        /// </summary>
        double orbitPosition;

        /// <summary>
        /// Body tint set from the COLOR atom in Build. GenerateName and the death fragments also
        /// use it.
        /// </summary>
        public Color color;

        public Bot()
        {
            weapons = new List<Weapon>();
            armor = new List<ArmorPlate>();
            // Registration happens at construction rather than in Spawn. Spawn or Build must
            // therefore follow before the first UpdateAll or draw call reads genome-derived state.
            AddBot(this);
        }

        public Bot Spawn()
        {
            genome = new Genome().Spawn();
            Build();
            return this;
        }

        public Bot Spawn(Genome genome)
        {
            this.genome = genome;
            Build();
            return this;
        }

        public bool Die
        {
            get
            {
                // Strictly below zero, so a bot at exactly 0 health still counts as alive.
                return currentHealth < 0;
            }
        }

        public int GetSuccess
        {
            get
            {
                // Example: 20 s alive and 10 damage dealt score 20000 + 7000 = 27000. Each point
                // of damage weighs as much as 0.7 s of survival.
                return (int)(lifeTime.TotalMilliseconds + damageDealt * 700);
            }
        }

        public Bot Build()
        {
            // Only these four get the base of 15. Atoms add to them, so repeated SPEED atoms
            // stack.
            speedRating = healthRating = agilityRating = smallnessRating = 15;

            // Stat atoms add their "value" entry. Equipment atoms create parts, and each part
            // receives this bot and the atom's value table.
            foreach (Atom atom in genome.atoms)
            {
                switch (atom.type)
                {
                    case AtomType.SPEED: speedRating += atom.values["value"]; break;
                    case AtomType.HEALTH: healthRating += atom.values["value"]; break;
                    case AtomType.AGILITY: agilityRating += atom.values["value"]; break;
                    case AtomType.SMALLNESS: smallnessRating += atom.values["value"]; break;
                    case AtomType.ARMOR: armor.Add(new ArmorPlate(this, atom.values)); break;
                    case AtomType.GUN: weapons.Add(new Gun(this, atom.values)); break;
                    case AtomType.LASER: weapons.Add(new Laser(this, atom.values)); break;
                    case AtomType.ROCKET: weapons.Add(new RocketLauncher(this, atom.values)); break;
                }
            }

            // Mandatory atoms overwrite instead of adding, so if a type appears twice the later
            // atom wins.
            foreach (Atom atom in genome.mandatoryAtoms)
            {
                switch (atom.type)
                {
                    // Each channel is inverted, so 0 gives full intensity and 100 gives none.
                    // Example: r = 25 gives 0.75.
                    case AtomType.COLOR: color = new Color(1 - atom.values["r"] / 100.0f, 1 - atom.values["g"] / 100.0f, 1 - atom.values["b"] / 100.0f, 1.0f); break;
                    case AtomType.AGGRO: aggroRating = atom.values["value"]; break;
                    case AtomType.JINK: jinkRating = atom.values["value"]; break;
                    case AtomType.FREQ: freqRating = atom.values["value"]; break;
                    case AtomType.AMP: ampRating = atom.values["value"]; break;
                }
            }

            // Spawns one radius above the spawn point. radius depends on smallnessRating, so this
            // line must come after the atom loop.
            position = Game1.botSpawnPoint - new Vector2(0, radius);
            currentHealth = maxHealth;

            currentDistOffset = Amplitude;

            // Runs last because it reads the ratings, the color and the weapon list.
            GenerateName();

            return this;
        }

        void GenerateName()
        {
            // The spaces inside these fragments decide where the capitalization pass below starts
            // new words.
            List<string> components = new List<string>();

            components.Add(" sky");
            components.Add("warrior ");
            components.Add("agent ");
            components.Add("orb");
            components.Add("sphere");
            components.Add("bot ");
            components.Add("frame ");
            
            // Thresholds are tested independently, so a speedRating above 100 adds celer, light
            // and hermes together.
            if(speedRating > 85)
            {
                components.Add("celer");
                components.Add(" light ");
            }

            if(speedRating > 100)
            {
                components.Add("hermes ");
            }

            if(healthRating > 200)
            {
                components.Add(" heavy ");
            }
            else if (healthRating > 100)
            {
                components.Add("zeus ");
                components.Add("bull ");
            }
            else if (healthRating > 85)
            {
                components.Add("magnus");
            }

            if (agilityRating < 20)
            {
                components.Add("moose ");
            }

            if (agilityRating > 100)
            {
                components.Add("hawk ");
                components.Add("striker ");
            }
            else if (agilityRating > 85)
            {
                components.Add("volo");
            }

            // A low smallnessRating means a large radius, which is why the size words go to low
            // values.
            if (smallnessRating > 200)
            {
                components.Add("kitten ");
            }
            else if (smallnessRating < 14)
            {
                components.Add(" maximus ");
            }
            else if(smallnessRating < 25)
            {
                components.Add("amplus");
            }
            else if (smallnessRating < 40)
            {
                components.Add("tantus");
            }

            if (speedRating > 85 && agilityRating < 30)
            {
                components.Add(" charging ");
            }

            // Channels are bytes from 0 to 255. If all three are under 40 the bot counts as black.
            // Otherwise the single strongest channel picks a hue family and the gap between the
            // other two refines it. Example: R 200, G 100, B 50 is red-led with G − B = 50, giving
            // yellow. If two channels tie for strongest, no color word is added.
            if (color.R < 40 && color.G < 40 && color.B < 40)
            {
                components.Add(" black");
            }
            else
            {
                if (color.R > color.G && color.R > color.B)
                {
                    if (color.G - color.B > 30)
                        components.Add(" yellow");
                    else if (color.G - color.B < -30)
                    {
                        if (color.R > 220)
                            components.Add(" pink");
                        else
                            components.Add(" purple");
                    }
                    else if (color.R < 180 && color.R > 40)
                        components.Add(" crimson");
                    else components.Add(" red");
                }
                if (color.G > color.R && color.G > color.B)
                {
                    if (color.R - color.B > 30)
                        components.Add(" yellow");
                    else if (color.R - color.B < -30)
                        components.Add(" cyan");
                    else components.Add(" green");
                }
                if (color.B > color.R && color.B > color.G)
                {
                    if (color.R - color.G > 30)
                    {
                        if (color.B > 220)
                            components.Add(" pink");
                        else
                            components.Add(" purple");
                    }
                    else if (color.R - color.G < -30)
                        components.Add(" cyan");
                    else components.Add(" blue");
                }
            }

            int lCount = 0, rCount = 0, gCount = 0;
            foreach (Weapon w in weapons)
            {
                if (w is Laser)
                    lCount++;
                if (w is RocketLauncher)
                    rCount++;
                if (w is Gun)
                    gCount++;
            }

            // Five or more lasers also pass the next test, so they add both panic and disco.
            if (lCount > 4)
            {
                components.Add("panic");
            }

            if (lCount > 3)
            {
                components.Add("disco");
            }
            else if (lCount > 2)
            {
                components.Add("fractal");
            }
            else if (lCount > 1)
            {
                components.Add(" scintillating ");
            }

            if (rCount > 3)
            {
                components.Add("titan ");
            }
            else if (rCount > 2)
            {
                components.Add("saber ");
            }
            else if (rCount > 1)
            {
                components.Add("rocket");
            }

            if (gCount > 3)
            {
                components.Add("hell");
            }
            else if (gCount > 2)
            {
                components.Add("scatter");
            }
            else if (gCount > 1)
            {
                components.Add("bullet");
            }

            // More than 8 weapons in total adds armageddon and 7 or 8 adds fortress. The separate
            // test below adds harmless for fewer than 2.
            if (gCount + rCount + lCount > 8)
            {
                components.Add(" armageddon ");
            }
            else if (gCount + rCount + lCount > 6)
            {
                components.Add(" fortress ");
            }
            if (gCount + rCount + lCount < 2)
            {
                components.Add(" harmless ");
            }

            string name = "";

            // The bound is redrawn on every check, so passes 0 and 1 always run and a third runs
            // half the time, giving two or three fragments.
            for (int i = 0; i < Game1.random.Next(2) + 2; i++)
            {
                // Picks without replacement. The pool always holds at least the seven base
                // fragments, so three picks never empty it.
                int c = Game1.random.Next(components.Count);
                if (c < components.Count)
                {
                    name += components[c];
                    components.RemoveAt(c);
                }
                // A one-in-eight chance of an extra space after each fragment, which splits words
                // that would otherwise run together.
                if (Game1.random.Next(8) == 0)
                    name += " ";
            }

            // Example: a genome length of 13 appends " Mk. 3".
            if (genome.Length > 10)
                name += " Mk. " + (genome.Length - 10);

            // Capitalization pass. The first character and each character after a space are
            // upper-cased if they are ASCII a to z. A space in those positions is dropped, so runs
            // of spaces collapse to one. Example: " bot  sky" becomes "Bot Sky".
            bool skip = false;
            string finalName = "";
            for (int i = 0; i < name.Length; i++)
            {
                if (skip || i == 0)
                {
                    skip = false;
                    if (name[i] >= 'a' && name[i] <= 'z')
                        finalName += (char)(name[i] - 32);
                    else if (name[i] != ' ')
                        finalName += name[i];
                    else skip = true;
                }
                else
                {
                    if (name[i] == ' ')
                    {
                        skip = true;
                        finalName += name[i];
                    }
                    else
                        finalName += name[i];
                }
            }
            // The name is stored on the genome, and DrawUI reads it from there.
            genome.name = finalName;
        }

        float FinalTargetRadius
        {
            get
            {
                // Example: TargetRadius 200 and Amplitude 30 alternate between 230 and 170.
                return TargetRadius + currentDistOffset;
            }
        }

        private Vector2 targetPos;

        public void Update(GameTime gameTime)
        {
            // Bots freeze outside BATTLE and once dead, so lifeTime counts battle time only.
            if (GameState.CurrentState != State.BATTLE || Die)
                return;

            lifeTime += gameTime.ElapsedGameTime;

            // Atan2 gives the angle from bot to player, and subtracting pi turns it into the angle
            // from player to bot. The ±0.1 rad lead puts the target slightly ahead along the
            // circle, so chasing it makes the bot orbit.
            orbitPosition = (Math.Atan2(Game1.player.position.Y - position.Y, Game1.player.position.X - position.X) - MathHelper.Pi) + (currentCircleDir * 0.1f);

            timeToJink -= gameTime.ElapsedGameTime;
            if(timeToJink <= TimeSpan.Zero)
            {
                currentCircleDir *= -1;
                timeToJink = TotalJinkTime;
            }

            timeToAmp -= gameTime.ElapsedGameTime;
            if(timeToAmp <= TimeSpan.Zero)
            {
                currentDistOffset *= -1;
                timeToAmp = Period;
            }

            targetPos = new Vector2((float)(Math.Cos(orbitPosition) * FinalTargetRadius), (float)(Math.Sin(orbitPosition) * FinalTargetRadius)) + Game1.player.position;

            // Steers with a fixed-length push toward the target each frame, then caps the speed
            // below.
            velocity += acceleration * Vector2.Normalize(targetPos - position);

            if (velocity.Length() > maxSpeed)
                velocity = Vector2.Normalize(velocity) * maxSpeed;

            position += velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Clamps the centre to the map rectangle but keeps the velocity, so the bot keeps
            // pressing against the edge.
            if (position.X < Game1.map.Left)
                position.X = Game1.map.Left;
            if (position.Y < Game1.map.Top)
                position.Y = Game1.map.Top;
            if (position.X > Game1.map.Right)
                position.X = Game1.map.Right;
            if (position.Y > Game1.map.Bottom)
                position.Y = Game1.map.Bottom;

            // Weapons stop updating once the player is dead, while the bot keeps moving.
            if (!Game1.player.Die)
            {
                foreach (Weapon w in weapons)
                    w.Update(gameTime);
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Centred on position and scaled so that radius 50 draws at scale 1.
            spriteBatch.Draw(frame, Game1.TransformToDraw(position), null, DrawColor, 0, new Vector2(frame.Width, frame.Height) / 2, radius * 2 / 100f, SpriteEffects.None, 1f);
            foreach (Weapon w in weapons)
                w.Draw(spriteBatch);
        }

        public void DrawUI(SpriteBatch spriteBatch)
        {
            // Health bar centred at x = 512, two pixels per point of health. Every bot draws its
            // bar and name at the same place.
            spriteBatch.Draw(Game1.pixel, new Rectangle(512 - (int)currentHealth, 140, (int)(currentHealth * 2), 20), Color.Red);
            spriteBatch.DrawString(Game1.readoutFont, genome.name, new Vector2(512, 80) - Game1.readoutFont.MeasureString(genome.name) / 2, Color.White);
        }

        public Color DrawColor
        {
            get
            {
                // During SPAWN, l stays at 1 for the first 2500 ms and then falls linearly to 0 at
                // 5000 ms. Taking the max with each channel starts the bot white and fades it to
                // its own color.
                float l = (float)Math.Min(1.0, (5000 - GameState.currentStateLength.TotalMilliseconds) / 2500);
                if (GameState.CurrentState != State.SPAWN)
                    l = 0;

                float d = Math.Min(512, Vector2.Distance(position, Game1.fieldCenter));
                // fade = 1 − (d/512)², with d capped at 512. A bot 256 from the field centre is at
                // most 0.75 bright, and one at 512 or more is black.
                float fade = (1 - d / 512 * (d / 512));

                // Alpha ramps from 0 to 1 over the first 2500 ms of SPAWN and is 1 in every other
                // state.
                return new Color(Math.Min(fade, Math.Max(color.R / 255.0f, l)),
                    Math.Min(fade, Math.Max(color.G / 255.0f, l)),
                     Math.Min(fade, Math.Max(color.B / 255.0f, l)),
                     GameState.CurrentState == State.SPAWN ? (float)Math.Min(1, GameState.currentStateLength.TotalMilliseconds / 2500) : 1.0f);
            }
        }

        public void Damage(float damage)
        {
            // Health drops only in BATTLE, but the death check below runs on every call.
            if (GameState.CurrentState == State.BATTLE)
                currentHealth -= damage;
            if (Die)
            {
                Game1.soundbank.PlayCue("BotDie");
                foreach (Weapon w in weapons)
                    w.Kill();
                // One fragment per 10 units of radius, so radius 76 gives 7. Fragments are tinted
                // with the bot's color and scaled like the body.
                for (int i = 0; i < radius / 10; i++)
                {
                    new Particle(ParticleType.FRAG1 + Game1.random.Next(3), position, new Vector2(Game1.random.Next(400) - 200, -Game1.random.Next(300) - 200), new Vector2(0, 250), TimeSpan.FromSeconds(1.5), (float)Game1.random.NextDouble() * 6, color, ParticleType.SMOKE, TimeSpan.FromMilliseconds(60), radius * 2 / 100f);
                }
                // Each pass makes a flame and a smoke particle that share one upward-biased
                // velocity.
                for (int i = 0; i < 8; i++)
                {
                    Vector2 vel = new Vector2(Game1.random.Next(100) - 50, -Game1.random.Next(300));
                    new Particle(ParticleType.FLAME, position, vel, new Vector2(0, 0), TimeSpan.FromMilliseconds(500), false);
                    new Particle(ParticleType.SMOKE, position, vel, new Vector2(0, 0), TimeSpan.FromMilliseconds(1000), true);
                }
            }
        }

        public void DealtDamage(float damage)
        {
            damageDealt += damage;
        }

        public int CompareTo(object obj)
        {
            // Compares the other bot's score with this one, reversing the usual order so that a
            // sort puts the highest score first. obj must be a Bot.
            return ((Bot)obj).GetSuccess.CompareTo(GetSuccess);
        }

        public Genome Genome
        {
            get { return genome; }
        }

    }

}
