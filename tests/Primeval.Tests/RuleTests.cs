/*
 * Checks the rules under the jobs on the shared game: the shield, a round after the subject dies,
 * export errors and name numbering, which projectiles hit whom and who is credited, how gene
 * values change weapons, and how the console types. Most weapon tests run a weapon or the
 * projectiles alone through Fire and Lab.Fly rather than the whole Update. A hit is judged by
 * whether the owner's success score rises.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Primeval;
using Xunit;

namespace Primeval.Tests
{
    // The rules, branches and error paths that the jobs rest on.
    public class RuleTests
    {
        [Fact]
        public void The_shield_takes_damage_before_health_and_a_new_round_recharges_the_shield_alone()
        {
            Lab.NewGame();
            Player player = Game1.player;

            player.Damage(100);
            player.NewRound();
            player.Damage(200);
            player.NewRound();
            // 189 more leaves the subject alive and one more kills it, so death comes at exactly
            // the 490th point of damage dealt across the three rounds.
            player.Damage(189);
            Assert.False(player.Die);
            player.Damage(1);
            Assert.True(player.Die);
        }

        [Fact]
        public void After_the_subject_dies_the_battle_never_ends_and_the_pause_menu_cannot_resume()
        {
            Lab.ClearExports();
            Lab.NewGame();
            Lab.RunUntil(State.BATTLE);
            Game1.player.Damage(1000);
            // The subject dies first, then the round's one product, which leaves no product while
            // the round is still in battle.
            Bot.bots.Single().Damage(100000);

            Lab.RunUntil(() => Game1.currentState == MenuState.PAUSE);
            Assert.Equal(0, Bot.BotCount);
            Assert.Equal(State.BATTLE, GameState.CurrentState);
            Lab.Choose(0);
            Assert.Equal(MenuState.PAUSE, Game1.currentState);
            // One product file is in Exports even though export was never chosen from the menu.
            Assert.Single(Directory.GetFiles("Exports"));
        }

        [Fact]
        public void Export_says_when_there_is_no_product_and_numbers_a_name_that_is_taken()
        {
            Lab.ClearExports();
            Lab.NewGame();
            Lab.Press(Keys.Escape);
            Lab.Choose(1);
            Assert.Contains("No product to export.", Lab.Console);
            Assert.Empty(Directory.GetFiles("Exports"));

            GenePool.SpawnBot();
            string name = Bot.bots.Single().Genome.name;
            Lab.Choose(1);
            Lab.Choose(1);
            Lab.Choose(1);
            // There are three exports of one product: the first takes the bare name, then the
            // taken name gets a four-digit number from 0000 up, and the ordinal sort puts the bare
            // name first.
            Assert.Equal(new[] { name, name + " 0000", name + " 0001" },
                Directory.GetFiles("Exports").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal));

            Lab.Choose(0);
            Assert.Equal(MenuState.GAME, Game1.currentState);
        }

        [Fact]
        public void A_product_bullet_passes_its_owner_hits_the_subject_and_credits_the_owner()
        {
            Lab.NewGame();
            Bot owner = Lab.Product();
            owner.position = Game1.player.position - new Vector2(0, 200);
            int success = owner.GetSuccess;

            Bullet bullet = new Bullet(400, 5, 4, Game1.player.position - owner.position, owner);
            Lab.Fly(() => bullet.die);

            // The only rise expected is 5 * 700 = 3500, where 5 is the bullet's second argument.
            Assert.Equal(success + 5 * 700, owner.GetSuccess);
        }

        [Fact]
        public void The_subjects_bullets_pass_the_subject_and_wear_a_product_down_only_in_battle()
        {
            Lab.NewGame();
            Bot product = Lab.Product();
            product.position = Game1.player.position - new Vector2(0, 200);

            // Thirty hits while the round is not in battle leave the product alive; in BATTLE it
            // is shot until it dies, within 400 shots.
            for (int n = 0; n < 30; n++)
                Shoot(product);
            Assert.False(product.Die);
            GameState.currentState = State.BATTLE;
            for (int n = 0; n < 400 && !product.Die; n++)
                Shoot(product);

            Assert.True(product.Die);
            Assert.NotEmpty(Lab.Private<List<Particle>>(typeof(Particle), "particles"));
            Bot.UpdateAll(new GameTime());
            Assert.Equal(0, Bot.BotCount);
        }

        static void Shoot(Bot product)
        {
            Bullet bullet = new Bullet(650, 3, product.position - Game1.player.position);
            Lab.Fly(() => bullet.die);
        }

        [Fact]
        public void A_laser_damages_the_subject_only_in_its_beam_and_credits_its_owner()
        {
            Lab.NewGame();
            // With y growing downward, the subject lies 50 right and 300 down from the owner, at
            // atan2(300, 50), about 0.447 pi, which is inside the beam. From (-100, -300) it lies
            // at about 0.398 pi, outside. From (50, 300) it lies up and to the left, the other
            // way.
            Assert.True(LaserHits(new Vector2(-50, -300)));
            Assert.False(LaserHits(new Vector2(-100, -300)));
            Assert.False(LaserHits(new Vector2(50, 300)));
        }

        // A laser pointing along 0.45 pi (down, a little right), fired from the offset to the subject.
        static bool LaserHits(Vector2 offset)
        {
            Atom atom = new Atom().Spawn(AtomType.LASER);
            atom.values["arcstart"] = 45;
            atom.values["arcend"] = 45;
            atom.values["damage"] = 90;
            Bot owner = Lab.Product(atom);
            owner.position = Game1.player.position + offset;
            int success = owner.GetSuccess;

            Fire(owner, 10);
            owner.weapons.Single().Kill();
            return owner.GetSuccess > success;
        }

        // Runs the product's one weapon for the given number of 50 ms frames.
        static void Fire(Bot owner, int frames)
        {
            for (int n = 0; n < frames; n++)
                owner.weapons.Single().Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.05)));
        }

        [Fact]
        public void A_guns_reload_follows_its_reload_gene_and_a_rockets_turn_its_agility_gene()
        {
            // Reload 2 gives fewer shots than 101 in the same ten seconds, so a higher gene
            // reloads faster; a rocket with agility 2 fails to turn back to the subject, and one
            // with 101 does.
            Assert.True(Shots(2) < Shots(101));
            Assert.False(RocketHits(2));
            Assert.True(RocketHits(101));
        }

        // The bullets that a gun fires in ten seconds: one a shot, one shot a clip, then a reload.
        static int Shots(int reloadspeed)
        {
            Lab.NewGame();
            Atom atom = new Atom().Spawn(AtomType.GUN);
            atom.values["spread"] = 20;
            atom.values["clipsize"] = 2;
            atom.values["fspeed"] = 50;
            atom.values["reloadspeed"] = reloadspeed;
            Bot owner = Lab.Product(atom);

            // 200 frames of 50 ms make ten seconds; the projectiles are never flown here, so every
            // bullet fired is still counted.
            Fire(owner, 200);
            return Lab.Projectiles.Count;
        }

        // A rocket fired down from below the subject, away from it: does it turn back before it leaves the map?
        static bool RocketHits(int agility)
        {
            Lab.NewGame();
            Atom atom = new Atom().Spawn(AtomType.ROCKET);
            atom.values["maxspeed"] = 10;
            atom.values["direction"] = 25;
            atom.values["agility"] = agility;
            Bot owner = Lab.Product(atom);
            owner.position = Game1.player.position + new Vector2(0, 150);
            int success = owner.GetSuccess;

            Fire(owner, 1);
            // Flies the projectiles until every one has gone, by a hit or by leaving the map,
            // within 600 frames.
            Lab.Fly(() => Lab.Projectiles.Count == 0);
            return owner.GetSuccess > success;
        }

        [Fact]
        public void The_console_types_a_character_at_a_time_and_a_clear_drops_what_came_before()
        {
            Lab.NewGame();
            Type(60);
            MessageDisplay.PostMessage("Product destroyed.");
            // The 18 characters are not all typed in half a second but are within another 1.5, and
            // currentChar then stands at 18.
            Assert.False(Type(0.5));
            Assert.True(Type(1.5));
            Assert.Equal("Product destroyed.".Length, Lab.Private<int>(typeof(MessageDisplay), "currentChar"));

            MessageDisplay.Clear();
            MessageDisplay.PostMessage("Thank you, subject.");
            // After Clear, only the message posted after it is left.
            Type();
            Assert.Equal(new[] { "Thank you, subject." }, Lab.Console);
        }

        // Runs the console alone for the seconds, or until it waits; tells whether it waits.
        static bool Type(double seconds = 10)
        {
            for (double t = 0; t < seconds && !MessageDisplay.Waiting; t += 1 / 60.0)
                MessageDisplay.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0)));
            return MessageDisplay.Waiting;
        }
    }
}
