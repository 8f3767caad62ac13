/*
 * PauseMenu is a static pause screen with three options drawn at offsets inside a background. Each
 * Update polls the keyboard, mouse and gamepad. Moving the mouse over the selector column picks an
 * option by its height, Up and Down step through options, Escape, B or Start resume, and Enter, A
 * or a left click activate the current option. Each pressed flag acts only on the change from
 * released to held. The flags start true, so input already held when the menu opens is ignored
 * until it is released. LoadContent must run before Update, because Update reads selector.Width.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Primeval {
    static class PauseMenu {
        private static Texture2D bg, selector;
        private static Vector2[] positions;
        private static Vector2 menuPosition;
        private static Vector2 oldMousePos;
        /// <summary>
        /// Being static, the selection carries over between pauses.
        /// </summary>
        private static int currentOption = 0;
        private static bool selectPressed = true, dirPressed = true, quitPressed = true;

        static PauseMenu() {
            positions = new Vector2[3];
            // Row offsets are relative to menuPosition.
            positions[0] = new Vector2(50, 48);
            positions[1] = new Vector2(50, 122);
            positions[2] = new Vector2(50, 196);
        }

        public static void LoadContent() {
            bg = Game1.content.Load<Texture2D>("pause");
            selector = Game1.content.Load<Texture2D>("pauseselector");
            menuPosition = new Vector2(100, 300);
        }

        public static void Update(GameTime gameTime) {
            KeyboardState keyState = Keyboard.GetState();
            MouseState mouseState = Mouse.GetState();
            GamePadState padState = GamePad.GetState(PlayerIndex.One);

            // The mouse only changes the selection when it has moved since the last frame, so a
            // still cursor does not override keyboard choices.
            if (oldMousePos != new Vector2(mouseState.X, mouseState.Y) && mouseState.X > positions[0].X && mouseState.X < positions[0].X + selector.Width) {
                // Example: cursor Y 348 gives (348−300−48+39)/77 = 0, and Y 440 gives 131/77 = 1.
                // Integer division truncates toward zero, so sums from −76 to 76 all map to option
                // 0.
                int value = (int)(mouseState.Y - menuPosition.Y - positions[0].Y + 39) / 77;
                if (value >= 0 && value < positions.Length) currentOption = value;
            }

            if (padState.IsButtonDown(Buttons.B) || padState.IsButtonDown(Buttons.Start) || keyState.IsKeyDown(Keys.Escape)) {
                if (!quitPressed) {
                    quitPressed = true;
                    Game1.currentState = MenuState.GAME;
                }
            } else {
                quitPressed = false;
            }

            if (keyState.IsKeyDown(Keys.Up) || padState.IsButtonDown(Buttons.LeftThumbstickUp)) {
                if (!dirPressed) {
                    dirPressed = true;
                    currentOption--;
                    // The index is clamped at the ends without a sound. The click plays only when
                    // the selection actually moves.
                    if (currentOption < 0) currentOption = 0; else Game1.soundbank.PlayCue("MenuClick");
                }
            } else if (keyState.IsKeyDown(Keys.Down) || padState.IsButtonDown(Buttons.LeftThumbstickDown)) {
                if (!dirPressed) {
                    dirPressed = true;
                    currentOption++;
                    if (currentOption >= positions.Length) currentOption = positions.Length - 1; else Game1.soundbank.PlayCue("MenuClick");
                }
            } else {
                dirPressed = false;
            }

            // While Game1.player.Die is true, the first option cannot stay selected and moves to
            // the second.
            if (Game1.player.Die && currentOption == 0) currentOption = 1;

            // A left click anywhere activates the current option. It is not tied to the cursor
            // position.
            if (mouseState.LeftButton == ButtonState.Pressed || keyState.IsKeyDown(Keys.Enter) || padState.IsButtonDown(Buttons.A)) {
                if (!selectPressed) {
                    selectPressed = true;
                    switch (currentOption) {
                        case 0:
                            Game1.currentState = MenuState.GAME;
                            break;
                        case 1:
                            // SaveBot's result decides which message replaces the current ones.
                            if (GenePool.SaveBot()) {
                                MessageDisplay.Clear();
                                MessageDisplay.PostMessage("Product export completed.");
                            } else {
                                MessageDisplay.Clear();
                                MessageDisplay.PostMessage("No product to export.");
                            }
                            break;
                        case 2:
                            Game1.currentState = MenuState.MAINMENU;
                            break;
                    }
                }
            } else {
                selectPressed = false;
            }
            // Stored for the next frame's mouse-movement test.
            oldMousePos = new Vector2(mouseState.X, mouseState.Y);
        }

        public static void Draw(SpriteBatch spriteBatch) {
            spriteBatch.Draw(bg, menuPosition, Color.White);
            spriteBatch.Draw(selector, menuPosition + positions[currentOption], Color.White);
        }
    }
}
