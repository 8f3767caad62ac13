/*
 * Runs the front end as three screens held in mode: 0 is the title letter, 1 the four-option main
 * menu, and 2 the list of exported products. Update reads the keyboard, the first gamepad and the
 * mouse, moves the highlighted menuOption and acts on a select press. Draw renders the current
 * screen faded by transitionPosition. Changing mode only requests a screen: the fade runs out to
 * 0, the screen swaps, then it fades back in. Choosing two products starts a game seeded with
 * their genomes, while the second menu entry starts an unseeded one.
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
    enum AtomType { SPEED, HEALTH, AGILITY, SMALLNESS, ARMOR, GUN, LASER, ROCKET, COLOR, AGGRO, JINK, FREQ, AMP };

    static class MainMenu
    {
        static Texture2D header, letter, menu, selector;
        static Vector2[] menuPositions;
        static String[] exports;
        
        static int cmode;
        /// <summary>
        /// Writes go to nextMode rather than cmode and reset the highlight to the first row; the
        /// visible screen changes only when Update finishes the fade-out.
        /// </summary>
        static int mode
        {
            get { return cmode; }
            set { nextMode = value; menuOption = 0; }
        }
        static int nextMode;

        /// <summary>
        /// The row of the first product picked on the products screen, or -1 for none; row 0 is
        /// Back, so real picks are 1 or more.
        /// </summary>
        static int firstSelectedExport;

        static int menuOption = 0;
        static float exportsLH
        {
            // One list row is the font's height for a sample with both an ascender and a
            // descender, plus 5 px of spacing.
            get { return Game1.exportsFont.MeasureString("Hj").Y + 5; }
        }

        /// <summary>
        /// Both flags start true so a key or button already held when the menu appears is not taken
        /// as a press; each acts as an edge detector.
        /// </summary>
        static bool selectPressed = true;
        static bool dirPressed = true;

        /// <summary>
        /// Screen opacity from 0 to 1; it moves at 20 per second, so a full fade takes 50 ms.
        /// </summary>
        static float transitionPosition;

        static Vector2 oldMousePos;

        /// <summary>
        /// Top-left of the products list; row n sits n*exportsLH below it.
        /// </summary>
        static Vector2 exportsTop = new Vector2(100, 220);

        static MainMenu()
        {
            firstSelectedExport = -1;

            menuPositions = new Vector2[] {
                new Vector2(80, 269 + 75),
                new Vector2(80, 269 + 150),
                new Vector2(80, 269 + 225),
                new Vector2(80, 269 + 300)
            };
        }

        public static void LoadContent()
        {
            header = Game1.content.Load<Texture2D>("header");
            letter = Game1.content.Load<Texture2D>("letter");
            menu = Game1.content.Load<Texture2D>("menu");
            selector = Game1.content.Load<Texture2D>("selector");
        }

        /// <summary>
        /// The rows the highlight can reach: the four menu entries, or Back plus one per export
        /// file; exports is filled only when the products screen is opened.
        /// </summary>
        static int maxMenu
        {
            get
            {
                if (mode == 1) 
                    return menuPositions.Length;
                return exports.Length + 1;
            }
        }

        public static void Update(GameTime gameTime)
        {
            KeyboardState keyboardState = Keyboard.GetState();
            GamePadState padState = GamePad.GetState(PlayerIndex.One);
            MouseState mouseState = Mouse.GetState();

            // mode reads cmode, so a nextMode that differs means a fade-out is under way.
            if (nextMode != mode)
            {
                transitionPosition -= (float)gameTime.ElapsedGameTime.TotalSeconds / 0.05f;
                if (transitionPosition <= 0)
                {
                    transitionPosition = 0;
                    cmode = nextMode;
                }
            }
            else
            {
                if (transitionPosition < 1)
                {
                    transitionPosition += (float)gameTime.ElapsedGameTime.TotalSeconds / 0.05f;
                    if (transitionPosition > 1)
                    {
                        transitionPosition = 1;
                    }
                }
            }

            // Hover follows the mouse only when it has moved since the last frame, so a still
            // cursor does not undo keyboard choices.
            if (mode == 1 || mode == 2)
            {
                if (oldMousePos != new Vector2(mouseState.X, mouseState.Y))
                {
                    if (mouseState.X > menuPositions[0].X && mouseState.X < menuPositions[0].X + selector.Width)
                    {
                        int num = menuOption;
                        if (mode == 1)
                        {
                            // Rows are 77 px apart with a 39 px lead-in; e.g. Y = 400 gives (400 -
                            // 344 + 39) / 77 = 1, the second entry.
                            num = (mouseState.Y - (int)menuPositions[0].Y + 39) / 77;
                        }
                        else if (mode == 2)
                        {
                            num = (mouseState.Y - (int)exportsTop.Y) / (int)exportsLH;
                        }
                        // Rows out of range are ignored, and the click sound plays only when the
                        // highlight actually changes.
                        if (num >= 0 && num < maxMenu)
                        {
                            if (num != menuOption)
                                Game1.soundbank.PlayCue("MenuClick");
                            menuOption = num;
                        }
                    }
                }
                if (keyboardState.IsKeyDown(Keys.Up) || padState.IsButtonDown(Buttons.DPadUp))
                {
                    if (!dirPressed)
                    {
                        dirPressed = true;

                        // Moving past either end clamps the highlight and plays no sound.
                        menuOption--;
                        if (menuOption < 0)
                        {
                            menuOption = 0;
                        }
                        else
                        {
                            Game1.soundbank.PlayCue("MenuClick");
                        }
                    }
                }
                else if (keyboardState.IsKeyDown(Keys.Down) || padState.IsButtonDown(Buttons.DPadDown))
                {
                    if (!dirPressed)
                    {
                        dirPressed = true;

                        menuOption++;
                        if (menuOption >= maxMenu)
                        {
                            menuOption = maxMenu-1;
                        }
                        else
                        {
                            Game1.soundbank.PlayCue("MenuClick");
                        }
                    }
                }
                else
                {
                    dirPressed = false;
                }
            }
            // Any left click counts as select, wherever the pointer is.
            if (keyboardState.IsKeyDown(Keys.Enter) || padState.IsButtonDown(Buttons.A) || padState.IsButtonDown(Buttons.Start) || mouseState.LeftButton == ButtonState.Pressed)
            {
                if (!selectPressed)
                {
                    selectPressed = true;

                    if (mode == 0)
                    {
                        mode = 1;
                    }
                    else if (mode == 1)
                    {
                        switch (menuOption)
                        {
                            case 0:
                                mode = 0;
                                break;
                            case 1:
                                {
                                    Game1.transitionPosition = 1;
                                    Game1.currentState = MenuState.GAME;
                                    Game1.Reset();
                                }
                                break;

                            case 2: // Products
                                {
                                    mode = 2;
                                    // The file list is read each time this screen opens, and it is
                                    // empty when there is no Exports folder.
                                    exports = System.IO.Directory.Exists("Exports") ? System.IO.Directory.GetFiles("Exports") : new string[0];
                                } break;
                            case 3:
                                Environment.Exit(0);
                                break;
                        }
                    }
                    else if (mode == 2)
                    {
                        if (menuOption > 0)
                        {
                            // A second pick starts the game; picking the same row twice seeds two
                            // copies of one genome.
                            if (firstSelectedExport > 0)
                            {
                                Game1.currentState = MenuState.GAME;
                                Game1.Reset();
                                // The exports index is the row minus one, because row 0 is Back.
                                GenePool.AddSeedBot(Genome.Read(exports[firstSelectedExport - 1]));
                                GenePool.AddSeedBot(Genome.Read(exports[menuOption - 1]));
                                Bot.Reset();
                                GameState.currentState = State.BREED;
                                // Setting the state raises newState; clearing it skips BREED's
                                // entry block, so NextGeneration does not replace the two seeds
                                // and the first SPAWN breeds from them.
                                GameState.newState = false;

                                firstSelectedExport = -1;
                                // Returns to the main menu, with no pick pending, for the next
                                // time the menu is shown.
                                mode = 1;
                            }
                            else
                            {
                                firstSelectedExport = menuOption;
                            }
                        }
                        else
                        {
                            mode = 1;
                        }
                    }
                }
            }
            else
            {
                selectPressed = false;
            }
            // Stored for next frame's check of whether the mouse has moved.
            oldMousePos = new Vector2(mouseState.X, mouseState.Y);
        }

        public static void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(header, Vector2.Zero, Color.White);
            if (mode == 0)
            {
                spriteBatch.Draw(letter, Vector2.Zero, new Color(1,1,1,transitionPosition));
            }
            else if (mode == 1)
            {
                spriteBatch.Draw(menu, Vector2.Zero, new Color(1, 1, 1, transitionPosition));
                spriteBatch.Draw(selector, menuPositions[menuOption], new Color(1, 1, 1, transitionPosition));
            }
            else if (mode == 2)
            {
                Vector2 pos = exportsTop;
                float lh = exportsLH;
                // Each selector sits 18 px below its row's top; a second selector marks the first
                // pick while the second is being chosen.
                spriteBatch.Draw(selector, pos + new Vector2(0, 18 + lh * menuOption), new Color(1, 1, 1, transitionPosition));
                if (firstSelectedExport > 0)
                    spriteBatch.Draw(selector, pos + new Vector2(0, 18 + lh * firstSelectedExport), new Color(1, 1, 1, transitionPosition));
                
                
                // Text is centred on x = 295 by subtracting half its measured width.
                pos.X = 295;
                spriteBatch.DrawString(Game1.exportsFont, "Back", pos - new Vector2(Game1.exportsFont.MeasureString("Back").X / 2, 0), Color.LightGray);
                pos.Y += lh;
                if (exports.Length > 0)
                {
                    for (int n = 0; n < exports.Length; n++)
                    {
                        string name = System.IO.Path.GetFileNameWithoutExtension(exports[n]);
                        spriteBatch.DrawString(Game1.exportsFont, name, pos - new Vector2(Game1.exportsFont.MeasureString(name).X / 2, 0), Color.LightGray);
                        pos.Y += lh;
                    }
                }
                else
                {
                    spriteBatch.DrawString(Game1.exportsFont, "No products.\nProducts are saved in the 'Exports' folder.", pos + new Vector2(-200,50), Color.LightGray);
                }
                
            }
        }
    }
}
