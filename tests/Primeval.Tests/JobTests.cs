/*
 * Drives the shared game through Lab, which calls Game1's own Update in 0.1 second frames and
 * holds keys down in the keyboard's key list. Each test then checks the game's static state: the
 * menu and round states, the gene pool, the bots and the console messages. A test starts either
 * from Lab.NewGame, which resets the game into the GAME state, or from the main menu. Some tests
 * read private statics such as lastGeneration and cmode by reflection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Primeval;
using Xunit;

namespace Primeval.Tests
{
    // One test for each job in shared/JOBS.md, through the game's own Update.
    public class JobTests
    {
        [Fact]
        public void Start_loads_the_content_and_the_sound_banks_and_shows_the_title()
        {
            Assert.NotNull(Lab.Game);
            // These were taken just after the first frame in Lab's static constructor, so they
            // show what Start put up before any test changed the menus.
            Assert.Equal(MenuState.MAINMENU, Lab.StartState);
            Assert.Equal(0, Lab.StartMode);
            Assert.True(Directory.Exists("Exports"));
            Assert.Equal(100, Bot.frame.Width);
            Assert.NotNull(Game1.readoutFont);
            Assert.NotNull(Game1.exportsFont);
            foreach (string cue in new[] { "MenuClick", "BotDie", "Laser" })
                Game1.soundbank.GetCue(cue).Dispose();
        }

        [Fact]
        public void Main_menu_goes_from_the_title_to_the_menu_and_starts_a_new_game()
        {
            Lab.NewGame();
            // A bot spawned before the new game lets the counts below show that starting a game
            // clears it.
            GenePool.SpawnBot();
            Lab.OpenMainMenu();
            // Another test may have left the main menu in a different mode; picking the first
            // option, at most twice, brings it back to mode 0, where Enter leads to mode 1.
            for (int n = 0; n < 2 && Lab.MenuMode != 0; n++)
                Lab.Choose(0);
            Assert.Equal(0, Lab.MenuMode);

            Lab.Press(Keys.Enter);
            Assert.Equal(1, Lab.MenuMode);
            Lab.Choose(1);

            Assert.Equal(MenuState.GAME, Game1.currentState);
            Assert.Equal(State.WAIT, GameState.CurrentState);
            Assert.Equal(0, GenePool.GenerationSize);
            Assert.Equal(0, Bot.BotCount);
        }

        [Fact]
        public void A_round_dispenses_seven_products_then_breeds_the_next_generation_from_the_best_two()
        {
            Lab.NewGame();
            List<Bot> products = new List<Bot>();
            for (int n = 1; n <= 7; n++)
            {
                Lab.RunUntil(State.SPAWN);
                Lab.RunUntil(State.BATTLE);
                Assert.Contains("Generation 0000", Lab.Console);
                Assert.Contains("Dispensing product " + n + "/7.", Lab.Console);

                Bot product = Bot.bots.Single();
                // Product n is credited n*100 damage dealt, so product 7 (700) ranks first and
                // product 6 (600) second; the large damage then destroys it.
                product.DealtDamage(n * 100);
                product.Damage(100000);
                Projectile.Reset();
                products.Add(product);
                Lab.RunUntil(() => GameState.CurrentState != State.BATTLE);
                Assert.Equal(State.WAIT, GameState.CurrentState);
                Assert.Contains("Product destroyed.", Lab.Console);
            }

            Lab.RunUntil(State.BREED);
            Assert.Equal(1, GenePool.generationCount);
            // lastGeneration holds the parents best first, and they are compared by reference with
            // the bots made above.
            List<Bot> parents = Lab.Private<List<Bot>>(typeof(GenePool), "lastGeneration");
            Assert.Same(products[6], parents[0]);
            Assert.Same(products[5], parents[1]);

            Lab.RunUntil(State.SPAWN);
            Assert.Contains("Generation 0001", Lab.Console);
            Assert.Contains("Dispensing product 1/7.", Lab.Console);
        }

        [Fact]
        public void The_player_moves_with_the_keys_and_at_death_the_exercise_concludes_and_the_game_pauses()
        {
            Lab.NewGame();
            Vector2 start = Game1.player.position;
            // Press holds the key for two frames; D moves right, so X grows, and Up moves up, so Y
            // shrinks.
            Lab.Press(Keys.D);
            Assert.True(Game1.player.position.X > start.X);
            Lab.Press(Keys.Up);
            Assert.True(Game1.player.position.Y < start.Y);

            Game1.player.Damage(1000);
            Assert.True(Game1.player.Die);
            Assert.Contains("Exercise concluded.", Lab.Console);
            // Death does not pause at once: the state is still GAME here, and the pause has to
            // come within RunUntil's 30 seconds.
            Assert.Equal(MenuState.GAME, Game1.currentState);
            Lab.RunUntil(() => Game1.currentState == MenuState.PAUSE);
        }

        [Fact]
        public void A_product_is_built_from_its_genome_and_orbits_and_fires_only_in_battle()
        {
            Lab.NewGame();
            // Makes one atom for each type number from SPEED, ROCKET + 1 of them; the lines below
            // index the list by type number.
            Genome genome = Lab.Genome(Enumerable.Range((int)AtomType.SPEED, (int)AtomType.ROCKET + 1).Select(type => new Atom().Spawn((AtomType)type)).ToArray());
            genome.atoms[(int)AtomType.SMALLNESS].values["value"] = 49;
            // With r and b at 100 and g at 0, the product comes out green, Color(0, 1, 0, 1), as
            // asserted below.
            genome.mandatoryAtoms[0].values["r"] = 100;
            genome.mandatoryAtoms[0].values["g"] = 0;
            genome.mandatoryAtoms[0].values["b"] = 100;

            Bot product = new Bot().Spawn(genome);
            Assert.Equal(new[] { typeof(Gun), typeof(Laser), typeof(RocketLauncher) }, product.weapons.Select(w => w.GetType()));
            Assert.Equal(new Color(0f, 1f, 0f, 1f), product.color);
            Assert.Equal(50, product.radius);
            Assert.False(string.IsNullOrWhiteSpace(genome.name));

            List<Projectile> projectiles = Lab.Projectiles;
            Vector2 spawned = product.position;
            // After NewGame the round is not in BATTLE, so a frame must neither move the product
            // nor make it fire.
            Lab.Tick();
            Assert.Equal(spawned, product.position);
            Assert.Empty(projectiles);

            // Setting the state directly puts the product in battle; it fires on the first frame
            // and closes on the subject over ten more.
            GameState.currentState = State.BATTLE;
            float before = Vector2.Distance(product.position, Game1.player.position);
            Lab.Tick();
            Assert.NotEmpty(projectiles);
            for (int n = 0; n < 10; n++)
                Lab.Tick();
            Assert.True(Vector2.Distance(product.position, Game1.player.position) < before);
        }

        [Fact]
        public void Pause_menu_exports_the_current_product_and_quits_to_the_main_menu()
        {
            Lab.ClearExports();
            Lab.NewGame();
            Lab.RunUntil(State.SPAWN);
            string name = Bot.bots.Single().Genome.name;

            Lab.Press(Keys.Escape);
            Assert.Equal(MenuState.PAUSE, Game1.currentState);
            Lab.Choose(1);
            Assert.Equal(new[] { Path.Combine("Exports", name + ".product") }, Directory.GetFiles("Exports"));
            Assert.Contains("Product export completed.", Lab.Console);

            Lab.Choose(2);
            Assert.Equal(MenuState.MAINMENU, Game1.currentState);
        }

        [Fact]
        public void Products_screen_starts_a_game_bred_from_the_two_chosen_products()
        {
            Lab.ClearExports();
            Genome seed = new Genome().Spawn();
            seed.Write("Exports/Seed.product");
            Lab.OpenMainMenu();
            if (Lab.MenuMode == 0)
                Lab.Press(Keys.Enter);

            Lab.Choose(2);
            Assert.Equal(2, Lab.MenuMode);
            // Choose(1) picks the entry at option 1, and the Enter after it, with the selector
            // unmoved, picks it again, so both parents are the seed.
            Lab.Choose(1);
            Lab.Press(Keys.Enter);

            Assert.Equal(MenuState.GAME, Game1.currentState);
            Assert.Equal(State.BREED, GameState.CurrentState);
            List<Bot> parents = Lab.Private<List<Bot>>(typeof(GenePool), "lastGeneration");
            Assert.Equal(2, parents.Count);
            // The parents' genomes, read back from the file, must equal the seed atom for atom.
            Assert.All(parents, parent => Assert.Equal(GenomeTests.Describe(seed), GenomeTests.Describe(parent.Genome)));

            Lab.RunUntil(State.SPAWN);
            Assert.Equal(1, Bot.BotCount);
            Assert.Equal(1, GenePool.GenerationSize);
        }
    }
}
