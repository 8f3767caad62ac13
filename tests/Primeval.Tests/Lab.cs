using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Primeval;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Primeval.Tests
{
    // The one real Game1 of the test run, started as Program.Main starts it and run for a frame;
    // then driven frame by frame through its own Update, with keys held down as a player would.
    static class Lab
    {
        public static readonly Game1 Game;
        public static readonly MenuState StartState;
        public static readonly int StartMode;
        /// <summary>
        /// Game.Update is protected, so it is called through reflection, frame by frame, with a
        /// made-up GameTime.
        /// </summary>
        static readonly MethodInfo update = typeof(Game).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly List<Keys> keys;
        static TimeSpan total;

        static Lab()
        {
            // A fresh temp directory holds Exports and product files, and it must be current
            // before Game1 is built.
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("primeval").FullName);
            Game = new Game1();
            Game.RunOneFrame();
            StartState = Game1.currentState;
            StartMode = MenuMode;
            // GetState reports what is in MonoGame's private static _keys list, so adding to it
            // holds a key down.
            keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        public static void Tick(double seconds = 0.1)
        {
            // The total keeps growing, so every GameTime moves forward by the elapsed time.
            total += TimeSpan.FromSeconds(seconds);
            update.Invoke(Game, new object[] { new GameTime(total, TimeSpan.FromSeconds(seconds)) });
        }

        /// <summary>
        /// Two frames down and one up give menus both the press and the release.
        /// </summary>
        public static void Press(Keys key)
        {
            keys.Add(key);
            Tick();
            Tick();
            keys.Remove(key);
            Tick();
        }

        // Moves any of the menus' selectors to the option and picks it, as Up, Down and Enter do.
        public static void Choose(int option)
        {
            // Eight Ups reach the top option from anywhere, which relies on the selector stopping
            // there.
            for (int n = 0; n < 8; n++)
                Press(Keys.Up);
            for (int n = 0; n < option; n++)
                Press(Keys.Down);
            Press(Keys.Enter);
        }

        public static void RunUntil(Func<bool> condition, double seconds = 30)
        {
            // The timeout is in game time: 30 s is 300 ticks.
            for (double t = 0; !condition(); t += 0.1)
            {
                Assert.True(t < seconds, "timed out");
                Tick();
            }
        }

        // Runs the round until it is in the state and has done what the state does on entry.
        public static void RunUntil(State state)
        {
            // newState stays true until the state's entry work is done.
            RunUntil(() => GameState.CurrentState == state && !GameState.newState);
        }

        public static void OpenMainMenu()
        {
            Game1.currentState = MenuState.MAINMENU;
            Tick();
        }

        public static void NewGame()
        {
            Game1.Reset();
            Game1.currentState = MenuState.GAME;
        }

        // A genome of the atoms and the five mandatory atoms, as a product file holds one.
        public static Genome Genome(params Atom[] atoms)
        {
            Genome genome = new Genome();
            foreach (Atom atom in atoms)
                genome.AddAtom(atom);
            for (AtomType type = AtomType.COLOR; type <= AtomType.AMP; type++)
                genome.AddMandatoryAtom(new Atom().Spawn(type));
            return genome;
        }

        public static Bot Product(params Atom[] atoms)
        {
            return new Bot().Spawn(Genome(atoms));
        }

        // Runs the projectiles alone, a frame at a time, as Game1.Update does in a round.
        public static void Fly(Func<bool> condition)
        {
            // 600 frames of 1/60 s is ten seconds. The total does not move here.
            for (int frame = 0; !condition(); frame++)
            {
                Assert.True(frame < 600, "timed out");
                Projectile.UpdateAll(new GameTime(total, TimeSpan.FromSeconds(1 / 60.0)));
            }
        }

        public static T Private<T>(Type type, string name)
        {
            // Only non-public static fields can be read this way.
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        public static int MenuMode { get { return Private<int>(typeof(MainMenu), "cmode"); } }

        public static List<string> Console { get { return Private<List<string>>(typeof(MessageDisplay), "messages"); } }

        public static List<Projectile> Projectiles { get { return Private<List<Projectile>>(typeof(Projectile), "projectiles"); } }

        public static void ClearExports()
        {
            foreach (string file in Directory.GetFiles("Exports"))
                File.Delete(file);
        }
    }
}
