/*
 * Types queued console messages out one character at a time in the left panel. PostMessage queues
 * a line. Update moves a cursor made of currentLine and currentChar every 70 ms, pauses 600 ms
 * between lines, scrolls off the oldest line when the panel is full and handles the Clear marker.
 * Draw shows finished lines plus the partial current one with a blinking underscore, and Waiting
 * tells callers such as the game state machine when everything posted has been shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Primeval
{
    static class MessageDisplay
    {
        static List<string> messages;
        static Rectangle frame;
        static Rectangle textframe;

        static MessageDisplay()
        {
            messages = new List<string>();
            frame = new Rectangle(30, 50, 300, 170);
            textframe = new Rectangle(frame.X + 10, frame.Y + 10, frame.Width - 20, frame.Height - 20);
        }

        public static void PostMessage(string message)
        {
            messages.Add(message);
        }

        public static void Clear()
        {
            // A tab line is a deferred clear: it waits its turn in the queue, and when typing
            // reaches it, it and every line above it are removed.
            PostMessage("\t");
        }

        public static void Update(GameTime gameTime)
        {
            currentCharTime -= gameTime.ElapsedGameTime;
            currentLineWaitTime -= gameTime.ElapsedGameTime;
            // Both timers must have run out, so a pause between lines also holds back the next
            // character.
            if (currentCharTime <= TimeSpan.Zero && currentLineWaitTime <= TimeSpan.Zero && messages.Count > 0)
            {
                currentCharTime = charTime;
                if (advanceLine)
                {
                    currentChar = 0;
                    currentLine++;

                    // When the next line would fall below the panel, the top message is dropped
                    // and the cursor stays on the last visible row, which scrolls the text up.
                    if (currentLine >= LineCapacity)
                    {
                        messages.RemoveAt(0);
                        currentLine--;
                    }
                    advanceLine = false;
                }
                if (messages[currentLine] == "\t")
                {
                    messages.RemoveRange(0, currentLine + 1);
                    currentChar = 0;
                    currentLine = 0;
                }
                else
                {
                    currentChar++;

                    // An empty line ends here at once, since currentChar is already 1.
                    if (currentChar >= messages[currentLine].Length)
                    {
                        if (messages.Count - 1 > currentLine)
                        {
                            advanceLine = true;
                            currentLineWaitTime = lineWaitTime;
                        }
                        else
                        {
                            // With nothing queued after it, the cursor parks at the end of the
                            // last line, which is what Waiting checks; a later PostMessage lets
                            // typing go on.
                            currentChar = messages[currentLine].Length;
                        }
                    }
                }
            }

            currentCursorFlashTime -= gameTime.ElapsedGameTime;
            if(currentCursorFlashTime < TimeSpan.Zero)
            {
                cursorState = !cursorState;
                currentCursorFlashTime = cursorFlashTime;
            }
        }

        static TimeSpan charTime = TimeSpan.FromMilliseconds(70);
        static TimeSpan currentCharTime;

        static TimeSpan lineWaitTime = TimeSpan.FromMilliseconds(600);
        static TimeSpan currentLineWaitTime;

        static bool cursorState;
        static TimeSpan cursorFlashTime = TimeSpan.FromMilliseconds(250);
        static TimeSpan currentCursorFlashTime;

        static bool advanceLine;

        static float LineHeight { get { return Game1.readoutFont.MeasureString("Hj").Y; } }
        /// <summary>
        /// The whole lines that fit in the 150 px text area at the current font height.
        /// </summary>
        static int LineCapacity { get { return (int)(textframe.Height / LineHeight); } }

        static int currentLine;
        static int currentChar;

        public static bool Waiting
        {
            get
            {
                // A clear marker still waiting in the queue keeps this false until Update reaches
                // it.
                return messages.Count == 0 || (currentLine == messages.Count-1 && currentChar == messages[currentLine].Length);
            }
        }

        public static void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.DrawString(Game1.readoutFont, "Console", new Vector2(frame.Center.X - Game1.readoutFont.MeasureString("Console").X/2, 20), Color.White);
            
            spriteBatch.Draw(Game1.pixel, frame, new Color(0.8f, 0.8f, 0.8f, 0.3f));
            
            for (int n = 0; n < currentLine; n++)
            {
                spriteBatch.DrawString(Game1.readoutFont, messages[n], new Vector2(textframe.Left, textframe.Top + n * LineHeight), Color.White);
            }
            if (messages.Count > 0)
            {
                string str = messages[currentLine].Substring(0, Math.Min(messages[currentLine].Length, currentChar));
                if (cursorState)
                {
                    str += "_";
                }
                spriteBatch.DrawString(
                    Game1.readoutFont,
                    str,
                    new Vector2(textframe.Left, textframe.Top + currentLine * LineHeight),
                    Color.White);
            }
        }

        public static string PadNum(int num, int length)
        {
            string str = num.ToString();
            while(str.Length < length)
            {
                // Left-pads with zeros to the given width; e.g. PadNum(7, 4) is "0007", and longer
                // numbers are left as they are.
                str = "0" + str;
            }
            return str;
        }
    }
}
