/*
 * The top-level screens the game switches between: main menu, gameplay and pause.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Primeval
{
    public enum MenuState { MAINMENU, GAME, PAUSE };
}
