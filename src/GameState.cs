/*
 * Drives the round cycle as a four-state machine. WAIT leads to SPAWN, or to BREED once the
 * generation is full; BREED builds the next generation and leads to SPAWN; SPAWN releases one bot
 * and leads to BATTLE; BATTLE returns to WAIT when no bots remain. Assigning currentState raises
 * newState and zeroes currentStateLength, so each case runs its entry block once and then times
 * itself from the switch. Three of the four transitions also wait for MessageDisplay.Waiting, so
 * the console finishes typing before play moves on.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Primeval
{
    static class GameState
    {
        static GameState()
        {
            // Play starts in WAIT, whose 2-second pause then picks BREED or SPAWN.
            currentState = State.WAIT;
        }
        public static void Reset()
        {
            currentState = State.WAIT;
        }

        static State mcurstate;
        public static State currentState
        {
            get { return mcurstate; }
            // Every assignment, even to the same state, reruns that state's entry block and
            // restarts the timer.
            set
            {
                mcurstate = value;
                newState = true;
                currentStateLength = TimeSpan.Zero;
            }
        }
        public static State CurrentState { get { return currentState; } }

        /// <summary>
        /// Time spent in the current state; Update adds to it each frame and the setter zeroes it.
        /// </summary>
        public static TimeSpan currentStateLength;
        public static bool newState;

        public static void Update(GameTime gameTime)
        {
            currentStateLength += gameTime.ElapsedGameTime;
            switch (currentState)
            {
                case State.BREED:
                    {
                        if (newState)
                        {
                            GenePool.NextGeneration();
                            Game1.player.NewRound();
                            MessageDisplay.Clear();
                            MessageDisplay.PostMessage("Thank you, subject.");
                            MessageDisplay.PostMessage("Subject shields recharged.");
                            MessageDisplay.PostMessage("");
                            // NextGeneration has just raised generationCount, so after a Reset the
                            // first bred generation prints as 0001.
                            MessageDisplay.PostMessage("Breeding Generation " + MessageDisplay.PadNum(GenePool.generationCount, 4));
                            MessageDisplay.PostMessage("  Selected products:");
                            MessageDisplay.PostMessage("   [Right Panel]");
                            newState = false;
                        }
                        if (currentStateLength.TotalSeconds > 5 && MessageDisplay.Waiting)
                        {
                            currentState = State.SPAWN;
                            // This line is posted after the switch but before SPAWN's entry block
                            // runs Clear, so it is typed out before the console is wiped.
                            MessageDisplay.PostMessage("Breeding threads complete.");
                        }
                    } break;
                case State.SPAWN:
                    {
                        if (newState)
                        {
                            GenePool.SpawnBot();
                            MessageDisplay.Clear();
                            MessageDisplay.PostMessage("Generation " + MessageDisplay.PadNum(GenePool.generationCount, 4));
                            // GenerationSize is the count after SpawnBot has added this bot, so
                            // the first spawn reads 1/7.
                            MessageDisplay.PostMessage("Dispensing product " + GenePool.GenerationSize + "/" + GenePool.generationSize + ".");
                            newState = false;
                        }
                        if (currentStateLength.TotalSeconds > 4 && MessageDisplay.Waiting)
                        {
                            currentState = State.BATTLE;
                        }
                    } break;
                case State.BATTLE:
                    {
                        if (newState)
                        {
                            newState = false;
                        }
                        if (Bot.BotCount == 0 && !Game1.player.Die)
                        {
                            currentState = State.WAIT;
                            MessageDisplay.PostMessage("Product destroyed.");
                        }
                    } break;
                case State.WAIT:
                    {
                        if (newState)
                        {
                            newState = false;
                        }
                        if (currentStateLength.TotalSeconds > 2 && MessageDisplay.Waiting)
                        {
                            // GenerationOver turns true once seven bots have been spawned, and
                            // each SPAWN adds one, so a generation is seven battles before
                            // breeding.
                            if (GenePool.GenerationOver)
                            {
                                currentState = State.BREED;
                            }
                            else
                            {
                                currentState = State.SPAWN;
                            }
                        }
                    } break;
            }
        }

        public static void Draw(SpriteBatch spriteBatch)
        {
            switch (currentState)
            {
                case State.BREED:
                    break;
                case State.SPAWN:
                    break;
                case State.BATTLE:
                    break;
                case State.WAIT:
                    break;
            }
        }
    }
}
