/*
 * Keeps the bots spawned in the current generation and the sorted previous generation that new
 * bots are bred from. NextGeneration moves the current list into the previous slot and sorts it.
 * SpawnBot then either spawns a bot without a genome when there is no previous generation, or
 * breeds one from its first two entries by crossover and mutation. AddSeedBot lets imported
 * genomes stand in as that previous generation, SaveBot exports a genome to disk, and Draw shows
 * parents and recent products in the right-hand panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Primeval
{
    static class GenePool
    {
        public const int generationSize = 7;
        /// <summary>
        /// The number of bots spawned so far in this generation, as opposed to the fixed target of
        /// seven above.
        /// </summary>
        public static int GenerationSize { get { return generation.Count; } }
        public static bool GenerationOver { get { return generation.Count >= generationSize; } }

        static List<Bot> generation;
        static List<Bot> lastGeneration;
        public static int generationCount;

        public static void Reset()
        {
            generation = new List<Bot>();
            lastGeneration = null;
            generationCount = 0;
        }

        static Rectangle frame = new Rectangle(694, 50, 300, 170);
        /// <summary>
        /// lineheight is a const, so using it here before its declaration still reads 30; the text
        /// area is 140 px tall.
        /// </summary>
        static Rectangle textframe = new Rectangle(frame.X + 25, frame.Y + 20, frame.Width - 35, frame.Height - lineheight);
        const int lineheight = 30;

        static Texture2D laser, rocket, gun;

        static GenePool()
        {
            generation = new List<Bot>();
        }

        public static void LoadContent()
        {
            laser = Game1.content.Load<Texture2D>("laser");
            gun = Game1.content.Load<Texture2D>("bullet");
            rocket = Game1.content.Load<Texture2D>("rocket");
        }

        public static void NextGeneration()
        {
            lastGeneration = generation;
            // Sorting by Bot's own ordering decides which two bots sit at indices 0 and 1 and
            // become the parents.
            lastGeneration.Sort();
            generationCount++;
            generation = new List<Bot>();
        }

        public static void SpawnBot()
        {
            if (lastGeneration == null)
            {
                generation.Add(new Bot().Spawn());
            }
            else
            {
                // This branch needs at least two bots in lastGeneration, which a full generation
                // or two seeds provide.
                generation.Add(new Bot().Spawn(lastGeneration[0].Genome.Cross(lastGeneration[1].Genome).Mutate()));
            }
        }

        public static void AddSeedBot(Genome genome)
        {
            if (lastGeneration == null)
            {
                lastGeneration = new List<Bot>();
            }
            // Each call appends one seed; two calls give SpawnBot the pair of parents it reads.
            lastGeneration.Add(new Bot().Spawn(genome));
        }

        public static void SpawnBot(Genome genome)
        {
            generation.Add(new Bot().Spawn(genome));
        }

        public static bool SaveBot()
        {
            if (generation.Count == 0)
            {
                return false;
            }
            if (!System.IO.Directory.Exists("Exports"))
            {
                System.IO.Directory.CreateDirectory("Exports");
            }
            // The bot exported is the last one added to the current generation.
            Bot best = generation[generation.Count - 1];
            string filename;
            if (System.IO.File.Exists("Exports/" + best.Genome.name + ".product"))
            {
                int copyNumber = 0;
                // On a name clash, numbered copies are tried from 0000 upward; e.g. with
                // Alpha.product and "Alpha 0000.product" present, the file becomes "Alpha
                // 0001.product".
                filename = "Exports/" + best.Genome.name + " " + MessageDisplay.PadNum(copyNumber, 4) + ".product";
                while (System.IO.File.Exists(filename))
                {
                    copyNumber++;
                    filename = "Exports/" + best.Genome.name + " " + MessageDisplay.PadNum(copyNumber, 4) + ".product";
                }
            }
            else
            {
                filename = "Exports/" + best.Genome.name + ".product";
            }
            best.Genome.Write(filename);

            return true;
        }

        public static void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.DrawString(Game1.readoutFont, "Products", new Vector2(frame.Center.X - Game1.readoutFont.MeasureString("Products").X/2, 20), Color.White);
            
            // The green band is two 30 px rows, matching the two parent rows drawn first.
            spriteBatch.Draw(Game1.pixel, new Rectangle(frame.X, frame.Y, frame.Width, 60), new Color(0.8f, 1, 0.8f, 0.3f));
            spriteBatch.Draw(Game1.pixel, new Rectangle(frame.X, frame.Y + 60, frame.Width, frame.Height - 60), new Color(0.8f, 0.8f, 0.8f, 0.3f));
            for (int n = 0; n < 5; n++)
            {
                Bot bot;
                if (n < 2)
                {
                    if (lastGeneration == null)
                        continue;
                    bot = lastGeneration[n];
                }
                else
                {
                    if (generation.Count <= n-2)
                        break;
                    // Shows the newest three of the current generation: with five bots, rows 2 to
                    // 4 show indices 2, 3 and 4; with two bots, only rows 2 and 3 are drawn.
                    bot = generation[n-2 + Math.Max(0, generation.Count - 3)];
                }

                int y = textframe.Y + n * lineheight;
                // The scale radius*2/600 ties the icon size to the bot's diameter; e.g. radius 30
                // gives 0.1.
                spriteBatch.Draw(Bot.frame, new Vector2(textframe.X, y), null, bot.color, 0, new Vector2(Bot.frame.Width, Bot.frame.Height)/2, bot.radius * 2 / 600f, 0, 1);
                for (int m = 0; m < bot.weapons.Count; m++)
                {
                    if (bot.weapons[m] is Laser)
                    {
                        // A laser icon is stretched to the laser's radius in width and one row in
                        // height, and tinted with its colour.
                        spriteBatch.Draw(laser, new Rectangle(textframe.X + lineheight + m * lineheight, y - 15, (int)((Laser)bot.weapons[m]).radius, lineheight), ((Laser)bot.weapons[m]).color);
                    }
                    else if (bot.weapons[m] is RocketLauncher)
                    {
                        spriteBatch.Draw(rocket, new Vector2(textframe.X + lineheight + m * lineheight, y), null, Color.White, (float)((RocketLauncher)bot.weapons[m]).RocketDirection, new Vector2(rocket.Width, rocket.Height) / 2, ((RocketLauncher)bot.weapons[m]).Radius / 40f, 0, 1);
                    }
                    else if (bot.weapons[m] is Gun)
                    {
                        int x = textframe.X + lineheight + m * lineheight - 15;
                        for (int q = 0; q < ((Gun)bot.weapons[m]).SpreadCount; q++)
                        {
                            // A gun draws one bullet per spread shot, 8 px apart, so the width of
                            // its icon shows SpreadCount.
                            spriteBatch.Draw(gun, new Vector2(x, y), null, Color.White, 0, new Vector2(gun.Width, gun.Height) / 2, ((Gun)bot.weapons[m]).Radius / gun.Width, 0, 1);
                            x += 8;
                        }
                    }
                }
            }
        }
    }
}
