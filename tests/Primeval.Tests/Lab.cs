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
        static readonly MethodInfo update = typeof(Game).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly List<Keys> keys;
        static TimeSpan total;

        static Lab()
        {
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("primeval").FullName);
            Game = new Game1();
            Game.RunOneFrame();
            keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        public static void Tick(double seconds = 0.1)
        {
            total += TimeSpan.FromSeconds(seconds);
            update.Invoke(Game, new object[] { new GameTime(total, TimeSpan.FromSeconds(seconds)) });
        }

        public static void Press(Keys key)
        {
            keys.Add(key);
            Tick();
            keys.Remove(key);
            Tick();
        }

        public static void RunUntil(Func<bool> condition, double seconds = 30)
        {
            for (double t = 0; !condition(); t += 0.1)
            {
                Assert.True(t < seconds, "timed out");
                Tick();
            }
        }

        public static void NewGame()
        {
            Game1.Reset();
            Game1.currentState = MenuState.GAME;
        }

        public static T Private<T>(Type type, string name)
        {
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        public static List<string> Console { get { return Private<List<string>>(typeof(MessageDisplay), "messages"); } }

        public static string[] Exports()
        {
            Directory.CreateDirectory("Exports");
            return Directory.GetFiles("Exports");
        }
    }
}
