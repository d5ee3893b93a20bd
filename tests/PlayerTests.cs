/*
 * Drives the player through input, combat, pickups, the HUD and loot, while PlayerRuleTests checks
 * the numbers behind them: damage rolls, procs, regeneration, speed and chest prices. Tests build
 * an arena, place enemies or pickups with Levels, and step whole frames. They read results from
 * public fields, from private fields through Play.Get, or from the GUI draws in Engine.Drawn.
 * Random outcomes are sampled over many seeds passed to Play.Reset and checked against wide
 * bounds, not exact counts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 1 to 14: the player, the HUD, pickups and loot. The player starts facing south (+z).
public class PlayerTests
{
    /// <summary>
    /// Lift added to each flask placement so it starts 0.4 above its ground point.
    /// </summary>
    static readonly Vector3 Up = new Vector3(0, 0.4f, 0);

    [Fact]
    public void InputMovesAndTurnsThePlayerAlongNegatedWorldAxes()
    {
        PlayerScript player = Play.Arena();
        // Horizontal +1 moves the player toward -x, 4.2 to 4.6 units in one second (speed 4.5),
        // and turns it to face -x. Vertical -1 then moves it toward +z the same way.
        Engine.SetAxis("Horizontal", 1);
        Play.Seconds(1);
        Assert.InRange(player.transform.position.x, -4.6f, -4.2f);
        Assert.Equal(0f, player.transform.position.z, 2);
        Assert.True(Vector3.Dot(player.transform.forward, new Vector3(-1, 0, 0)) > 0.99f);

        Engine.SetAxis("Horizontal", 0);
        Engine.SetAxis("Vertical", -1);
        Play.Seconds(1);
        Assert.InRange(player.transform.position.z, 4.2f, 4.6f);
        Assert.True(Vector3.Dot(player.transform.forward, Vector3.forward) > 0.99f);
    }

    [Fact]
    public void AttackHitsEachEnemyInFrontWithinMeleeRangeOnly()
    {
        PlayerScript player = Play.Arena();
        // Two enemies 1.5 ahead on either side are both hit. One 1.5 behind and one 3 ahead keep
        // their 5 health, so the swing covers only a short reach in front.
        FollowAndAttack front = Levels.MeleeEnemy(Levels.At(0.5f, -1.5f));
        FollowAndAttack alsoFront = Levels.MeleeEnemy(Levels.At(-0.5f, -1.5f));
        FollowAndAttack behind = Levels.MeleeEnemy(Levels.At(0, 1.5f));
        FollowAndAttack far = Levels.MeleeEnemy(Levels.At(0, -3f));
        Play.Frames(1);
        Play.Press("Attack");
        // Press already steps a frame, so state and damage are read in the frame the attack lands.
        Assert.Equal(PlayerScript.PlayerState.ATTACKING, player.state);
        Assert.True(Play.Get<int>(front, "health") < 5);
        Assert.True(Play.Get<int>(alsoFront, "health") < 5);
        Assert.Equal(5, Play.Get<int>(behind, "health"));
        Assert.Equal(5, Play.Get<int>(far, "health"));
    }

    [Fact]
    public void DodgePushesAlongTheNegatedInputSpinsAndEvadesDamage()
    {
        PlayerScript player = Play.Arena();
        Engine.SetAxis("Horizontal", 1);
        // Ten frames of walking give the dodge a direction to push along.
        Play.Frames(10);
        float x = player.transform.position.x;
        Play.Press("Dodge");
        Assert.Equal(PlayerScript.PlayerState.DODGING, player.state);
        // A nonzero rotation.x shows the spin. During it, 5 damage leaves 20 health and draws
        // EVADED, and within five frames the player is over a unit further along -x.
        Assert.NotEqual(0f, player.transform.rotation.x);
        player.SendMessage("ApplyDamage", 5);
        Play.Frames(5);
        Assert.Equal(20, player.health);
        Assert.Contains("EVADED", Play.Texts);
        Assert.True(player.transform.position.x < x - 1f);
        // After half a second the dodge has ended and the tilt is back to 0.
        Play.Seconds(0.5f);
        Assert.NotEqual(PlayerScript.PlayerState.DODGING, player.state);
        Assert.Equal(0f, player.transform.rotation.x);
    }

    [Fact]
    public void ChargeRunsFiveTimesFasterStunsAndKnocksAnEnemyAndCoolsDown()
    {
        PlayerScript player = Play.Arena();
        FollowAndAttack enemy = Levels.MeleeEnemy(Levels.At(0, -4));
        Play.Frames(1);
        Play.Press("Ability");
        Assert.Equal(PlayerScript.PlayerState.CHARGING, player.state);
        // Charge speed is 22.5, five times the 4.5 walk. Within 0.3 s it reaches the enemy 4 units
        // ahead, stuns it, pushes it along +z and returns the player to IDLE.
        Assert.Equal(22.5f, player.rigidbody.velocity.magnitude, 1);
        Play.Seconds(0.3f);
        Assert.True(enemy.isStunned);
        Assert.Equal(PlayerScript.PlayerState.IDLE, player.state);
        Assert.True(enemy.rigidbody.velocity.z > 1f);

        // Two seconds later the ability is still cooling down: the press starts no charge, and the
        // cooldown bar (the Box at alpha 0.75) is 150 to 190 wide. Three seconds after that it
        // charges again.
        Play.Seconds(2);
        Play.Press("Ability");
        Assert.NotEqual(PlayerScript.PlayerState.CHARGING, player.state);
        Drawing bar = Engine.Drawn.Last(d => d.Kind == "Box" && d.Color.a == 0.75f);
        Assert.InRange(bar.Rect.width, 150f, 190f);
        Play.Seconds(3);
        Play.Press("Ability");
        Assert.Equal(PlayerScript.PlayerState.CHARGING, player.state);
    }

    [Fact]
    public void InteractReachesTheFirstInteractableInFrontWithinTwoUnits()
    {
        PlayerScript player = Play.Arena();
        // There are three switches: 1.5 ahead, 1.5 behind and 2.5 ahead. Only the first opens its
        // door, so reach stops short of 2.5 and looks only forward.
        DoorOpeningScript door = Levels.Door(Levels.At(8, 0));
        DoorOpeningScript behindDoor = Levels.Door(Levels.At(-8, 0));
        DoorOpeningScript farDoor = Levels.Door(Levels.At(8, 8));
        Levels.Switch(Levels.At(0, -1.5f), door);
        Levels.Switch(Levels.At(0, 1.5f), behindDoor);
        Levels.Switch(Levels.At(0, -2.5f), farDoor);
        Play.Frames(1);
        Play.Press("Interact");
        Assert.Equal(PlayerScript.PlayerState.INTERACTING, player.state);
        Assert.True(door.Open);
        Assert.False(behindDoor.Open);
        Assert.False(farDoor.Open);
    }

    [Fact]
    public void DamageLowersHealthFlinchesShowsRedAndDeathFadesToGameOver()
    {
        PlayerScript player = Play.Arena();
        // 5 damage leaves 15, draws "5" in red, and switches the Object005 child to the FX/Flare
        // shader for under ten frames.
        player.SendMessage("ApplyDamage", 5);
        Play.Frames(1);
        Assert.Equal(15, player.health);
        Assert.Equal(Color.red, Play.Text("5").Color);
        Assert.Equal("FX/Flare", player.transform.FindChild("Object005").renderer.material.shader.name);
        Play.Frames(10);
        Assert.NotEqual("FX/Flare", player.transform.FindChild("Object005").renderer.material.shader.name);

        // 20 more damage sets health to 0, not -5, and sets isDead at once. The game over scene
        // then loads within a second.
        player.SendMessage("ApplyDamage", 20);
        Assert.Equal(0, player.health);
        Assert.True(player.isDead);
        Play.Seconds(1);
        Assert.Equal("GameOverScene", Application.loadedLevelName);
    }

    /// <summary>
    /// Each flask kind with the HUD line one flask of it shows; used both to grant one of each kind
    /// and to check all the lines.
    /// </summary>
    public static readonly Dictionary<FlaskController.Flask, string> HudLines = new Dictionary<FlaskController.Flask, string>
    {
        { FlaskController.Flask.ATTACK_SPEED, "Attack Speed: 1" },
        { FlaskController.Flask.BASE_DAMAGE, "Base Damage: 1" },
        { FlaskController.Flask.MOVEMENT_SPEED, "Movement Speed: 1" },
        { FlaskController.Flask.MAX_HEALTH, "Max Health: 1" },
        { FlaskController.Flask.LIFE_REGEN, "Life Regen.: 1" },
        { FlaskController.Flask.LIFESTEAL, "Lifesteal: 1" },
        { FlaskController.Flask.CHAIN_LIGHTNING, "Chain Lightning: 1" },
        { FlaskController.Flask.FLAME_BREATH, "Flame Breath: 1" },
        { FlaskController.Flask.CRITICAL_DAMAGE, "Critical Damage: 1" },
        { FlaskController.Flask.CRITICAL_CHANCE, "Critical Chance: 1" },
        { FlaskController.Flask.FIRE_SWORD, "Fire Sword: 1" },
        { FlaskController.Flask.ICE_SHARDS, "Ice Shards: 1" },
        { FlaskController.Flask.LIGHTNING_RING, "Ring of Lightning: 1" },
    };

    [Fact]
    public void EachFlaskRaisesItsStatAndAddsItsHudLineAndPopup()
    {
        PlayerScript player = Play.Arena();
        foreach (FlaskController.Flask flask in HudLines.Keys)
            player.SendMessage("GainFlask", flask);
        Play.Frames(1);
        foreach (string line in HudLines.Values)
            Assert.Contains(line, Play.Texts);
        // The lightning ring's title and description are drawn, and are gone 2.6 s later.
        Assert.Contains("RING OF LIGHTNING", Play.Texts);
        Assert.Contains("Damage to enemies within radius", Play.Texts);
        // One of each flask gives attack speed 1.25, damage 3 to 6, crit chance 0.3 and crit
        // multiplier 2.5. It also gives max and current health 40, speed multiplier 1.5, and one
        // stack of each proc.
        Assert.Equal(1.25f, player.attack_speed);
        Assert.Equal(3, player.damageMin);
        Assert.Equal(6, player.damageMax);
        Assert.Equal(0.3f, player.criticalChance, 4);
        Assert.Equal(2.5f, player.criticalDamage);
        Assert.Equal(40, player.maxHealth);
        Assert.Equal(40, player.health);
        Assert.Equal(1.5f, player.baseSpeedMultiplier);
        Assert.Equal(new[] { 1, 1, 1, 1, 1 }, new[] { player.chainLightningStacks, player.iceShardStacks, player.fireBreathStacks, player.lifeStealStacks, player.fireSwordStacks });
        Assert.Equal(1f, player.lifeRegenStacks);
        Assert.Equal(1f, player.lightningRingStacks);
        Play.Seconds(2.6f);
        Assert.DoesNotContain("RING OF LIGHTNING", Play.Texts);
    }

    [Fact]
    public void HudShowsHealthGoldAndAFadingHealScaledFrom1024x768()
    {
        PlayerScript player = Play.Arena();
        // Doubling the screen doubles positions laid out for 1024x768: the health text at 682,
        // 1380.4 is 341, 690.2 at base size. The finally block restores 1024x768 for later tests.
        Screen.width = 2048;
        Screen.height = 1536;
        try
        {
            player.gold = 12;
            player.SendMessage("ApplyDamage", 5);
            // 5 damage then a heal of 3 gives 18/20. The heal overlay starts with red 1, fades to
            // 0.7 to 0.8 after one second, and is gone after 2.1 s.
            player.SendMessage("GainHealth", 3);
            Play.Frames(1);
            Drawing health = Play.Text("18/20");
            Assert.Equal(682f, health.Rect.x, 1);
            Assert.Equal(1380.4f, health.Rect.y, 1);
            Assert.NotNull(Play.Text("12"));
            Assert.Equal(1f, HealOverlay().Color.r, 1);
            Assert.Equal(684f, HealOverlay().Rect.x, 1);
            Play.Seconds(1);
            Assert.InRange(HealOverlay().Color.r, 0.7f, 0.8f);
            Play.Seconds(1.1f);
            Assert.Null(HealOverlay());
        }
        finally
        {
            Screen.width = 1024;
            Screen.height = 768;
        }
    }

    // The grey to white box over the health bar after a heal.
    static Drawing HealOverlay() => Engine.Drawn.LastOrDefault(d => d.Kind == "Box" && d.Color.a == 0.65f && d.Color.r == d.Color.g && d.Color.r >= 0.5f);

    [Fact]
    public void FlaskPickupsPopUpLandDriftToThePlayerAndGrantOnce()
    {
        PlayerScript player = Play.Arena();
        List<GameObject> flasks = Levels.Flasks();
        for (int i = 0; i < flasks.Count; i++)
            Levels.Place(flasks[i], Levels.At(1.5f * Mathf.Sin(i), 1.5f * (float)System.Math.Cos(i)) + Up);
        GameObject alone = Levels.Place(flasks[0], Levels.At(40, 0) + Up);
        Play.Frames(10);
        // After ten frames the far flask has popped above 0.6. After four seconds it rests at y
        // 0.3 with a kinematic rigidbody.
        Assert.True(alone.transform.position.y > 0.6f);
        Play.Seconds(4);
        Assert.Equal(0.3f, alone.transform.position.y, 3);
        Assert.True(alone.rigidbody.isKinematic);
        // The ring's flasks have reached the player, and every stat line reads 1. Two seconds
        // later they still read 1, so each flask grants only once.
        foreach (string line in HudLines.Values)
            Assert.Contains(line, Play.Texts);
        Play.Seconds(2);
        foreach (string line in HudLines.Values)
            Assert.Contains(line, Play.Texts);
    }

    [Fact]
    public void CoinsAddTheirAmountToGoldOnce()
    {
        PlayerScript player = Play.Arena();
        // Coins half a unit away are taken within two frames: gold becomes 7 and "Gold +7" is
        // drawn. A second later gold is still 7.
        Levels.Coins(Levels.At(0, 0.5f), 7);
        Play.Frames(2);
        Assert.Equal(7, player.gold);
        Assert.Contains("Gold +7", Play.Texts);
        Play.Seconds(1);
        Assert.Equal(7, player.gold);
    }

    [Fact]
    public void HealthGlobeHealsATenthOfMaxHealthOnlyWhenHurt()
    {
        PlayerScript player = Play.Arena();
        // At full health a globe heals nothing and stays visible.
        HealthGlobeScript untouched = Levels.HealthGlobe(Levels.At(0, 0));
        Play.Frames(3);
        Assert.Equal(20, player.health);
        Assert.True(untouched.renderer.enabled);

        // After 5 damage a new globe heals a tenth of max health, 20 / 10 = 2, to 17. It hides at
        // once and is destroyed within two seconds.
        player.SendMessage("ApplyDamage", 5);
        HealthGlobeScript globe = Levels.HealthGlobe(Levels.At(0, 0));
        Play.Frames(3);
        Assert.Equal(17, player.health);
        Assert.False(globe.renderer.enabled);
        Play.Seconds(2);
        Assert.True(globe == null);
    }

    /// <summary>
    /// Counts the spawned copies of every flask prefab by their "(Clone)" names among untagged
    /// objects.
    /// </summary>
    static int FlaskCopies() =>
        Levels.Flasks().Sum(f => Play.Named(f.name + "(Clone)").Count);

    [Fact]
    public void ChestRefusesTooLittleGoldThenTakesThePriceAndDropsOneFlask()
    {
        PlayerScript player = Play.Arena();
        Chest chest = Levels.Chest(Levels.At(0, -1.5f));
        Play.Frames(1);
        // With 10 gold, Interact takes nothing. The price flashes large (font over 25) with green
        // under 0.2, and is back to size 18 after 0.6 s.
        player.gold = 10;
        Play.Press("Interact");
        Assert.Equal(10, player.gold);
        Drawing price = Play.Text(chest.amount.ToString());
        Assert.True(price.FontSize > 25);
        Assert.True(price.Color.g < 0.2f);
        Play.Seconds(0.6f);
        Assert.Equal(18, Play.Text(chest.amount.ToString()).FontSize);

        // With 100 gold the chest takes its price and drops exactly one flask. Interact 1.7 s
        // later takes no more gold and drops no second flask.
        player.gold = 100;
        Play.Press("Interact");
        Assert.Equal(100 - chest.amount, player.gold);
        Play.Seconds(1);
        Assert.Equal(1, FlaskCopies());
        Play.Seconds(0.7f);
        Play.Press("Interact");
        Assert.Equal(100 - chest.amount, player.gold);
        Assert.Equal(1, FlaskCopies());
    }

    [Fact]
    public void SpecialChestOpensForFreeDropsOneFlaskAndSaysPressE()
    {
        PlayerScript player = Play.Arena();
        // "Press E" is drawn before opening and gone after. Opening costs no gold and drops one
        // flask.
        Levels.SpecialChest(Levels.At(0, -1.5f));
        Play.Frames(1);
        Assert.Contains("Press E", Play.Texts);
        Play.Press("Interact");
        Play.Seconds(1);
        Assert.Equal(0, player.gold);
        Assert.Equal(1, FlaskCopies());
        Assert.DoesNotContain("Press E", Play.Texts);
    }

    [Fact]
    public void BarrelBreaksWhenHitOrChargedDropsByChanceAndClearsAway()
    {
        PlayerScript player = Play.Arena();
        Barrel hit = Levels.Barrel(Levels.At(0, -1.5f));
        Barrel charged = Levels.Barrel(Levels.At(-6, -1.5f));
        Play.Frames(1);
        // The hit hides the barrel's renderer and collider at once, and the barrel is destroyed
        // within 1.5 s.
        Play.Press("Attack");
        Assert.False(hit.renderer.enabled);
        Assert.False(hit.collider.enabled);
        Play.Seconds(1.5f);
        Assert.True(hit == null);

        // The player is set two units from the second barrel, facing +x, so the charge reaches it
        // within 0.2 s.
        player.transform.rotation = Quaternion.LookRotation(new Vector3(1, 0, 0));
        player.transform.position = Levels.At(-4, -1.5f) + new Vector3(0, 0.55f, 0);
        Play.Press("Ability");
        Play.Seconds(0.2f);
        Assert.False(charged.renderer.enabled);
        Play.Seconds(1.5f);
        Assert.True(charged == null);
    }

    [Fact]
    public void BarrelDropsCoinsOneTimeInFiveElseItsSpawnSometimes()
    {
        int coins = 0, spiders = 0;
        for (int seed = 1; seed <= 60; seed++)
        {
            // Each seed builds its own scene with no player, and the barrel is broken directly
            // with a default DamageInfo.
            Play.Reset(seed);
            Levels.LevelController();
            Levels.CameraSystem(Levels.At(0, 0));
            Levels.Barrel(Levels.At(0, 0)).SendMessage("ApplyDamage", new CombatSystemScript.DamageInfo());
            coins += Play.Named("Coins(Clone)").Count;
            spiders += GameObject.FindGameObjectsWithTag("Enemy").Count(g => g.name == "Spider(Clone)");
        }
        // Over 60 barrels a one-in-five coin chance gives 12 expected, so 6 to 20 allows for the
        // spread. Spider spawns must land between 2 and 14.
        Assert.InRange(coins, 6, 20);
        Assert.InRange(spiders, 2, 14);
    }
}

// The rules under jobs 1 to 14.
public class PlayerRuleTests
{
    /// <summary>
    /// Places a melee enemy 1.2 units ahead with max_health 1000, set before its first frame.
    /// Swings then never kill it, and the ring test's 998 starts from 1000.
    /// </summary>
    static FollowAndAttack SturdyEnemyInFront()
    {
        FollowAndAttack enemy = Levels.MeleeEnemy(Levels.At(0, -1.2f));
        enemy.max_health = 1000;
        Play.Frames(1);
        return enemy;
    }

    /// <summary>
    /// Returns the damage of one attack as private health before minus half a second after the
    /// press, so successive swings do not overlap.
    /// </summary>
    static int Swing(FollowAndAttack enemy)
    {
        int before = Play.Get<int>(enemy, "health");
        Play.Press("Attack");
        Play.Seconds(0.5f);
        return before - Play.Get<int>(enemy, "health");
    }

    [Fact]
    public void SwingDamageRollsFromMinToBelowMaxAndACritMultipliesItInYellow()
    {
        PlayerScript player = Play.Arena();
        FollowAndAttack enemy = SturdyEnemyInFront();
        // With no crits, eight swings give only 2 and 3, so the roll never reaches its max.
        player.criticalChance = 0;
        var hits = new HashSet<int>();
        for (int i = 0; i < 8; i++)
            hits.Add(Swing(enemy));
        Assert.Equal(new[] { 2, 3 }, hits.OrderBy(h => h));

        // With certain crits at 2.5, 2 * 2.5 = 5 and 3 * 2.5 = 7.5, which is cut to 7.
        player.criticalChance = 1;
        player.criticalDamage = 2.5f;
        hits.Clear();
        for (int i = 0; i < 8; i++)
            hits.Add(Swing(enemy));
        Assert.Equal(new[] { 5, 7 }, hits.OrderBy(h => h));
        Play.Press("Attack");
        Play.Frames(1);
        // The crit popup is yellow: its green matches Color.yellow and its blue is about 0.
        Color popup = Engine.Drawn.Last(d => d.Kind == "GUIText" && (d.Text == "5" || d.Text == "7")).Color;
        Assert.Equal(Color.yellow.g, popup.g);
        Assert.Equal(0f, popup.b, 1);
    }

    [Fact]
    public void StacksMakeProcsCertainOnHitsAndWhenHitAndIceShardsKeepTheirCooldown()
    {
        PlayerScript player = Play.Arena();
        FollowAndAttack enemy = SturdyEnemyInFront();
        // With no stacks, a swing spawns no shard or chain lightning and leaves no Burning.
        Swing(enemy);
        Assert.Empty(Play.Named("Ice Shard(Clone)"));
        Assert.Empty(Play.Named("Chain Lightning(Clone)"));
        Assert.Null(enemy.GetComponent<Burning>());

        // Four stacks of chain lightning, lifesteal and ice shards and five of fire sword make
        // each proc fire on the hit. Health 10 becomes 11 from lifesteal, and 8 shards spawn.
        player.chainLightningStacks = 4;
        player.lifeStealStacks = 4;
        player.fireSwordStacks = 5;
        player.iceShardStacks = 4;
        player.attack_speed = 4;
        player.health = 10;
        Play.Press("Attack");
        Assert.Equal(8, Play.Named("Ice Shard(Clone)").Count);
        Assert.Single(Play.Named("Chain Lightning(Clone)"));
        Assert.NotNull(enemy.GetComponent<HitByLightning>());
        Assert.NotNull(enemy.GetComponent<Burning>());
        Assert.Equal(11, player.health);
        // A swing 0.15 s later adds no shards and no chain lightning, so ice shards keep their
        // cooldown.
        Play.Seconds(0.15f);
        Play.Press("Attack");
        Assert.Equal(8, Play.Named("Ice Shard(Clone)").Count);
        Assert.Empty(Play.Named("Chain Lightning(Clone)"));

        // With four fire breath stacks, taking 1 damage sends a single Flame Breath that hurts the
        // enemy ahead at once.
        player.fireBreathStacks = 4;
        int before = Play.Get<int>(enemy, "health");
        player.SendMessage("ApplyDamage", 1);
        Assert.Single(Play.Named("Flame Breath(Clone)"));
        Assert.True(Play.Get<int>(enemy, "health") < before);
    }

    [Fact]
    public void ChainLightningStrikesTheEnemyHitThenJumpsToAnUnhitEnemyInRange()
    {
        PlayerScript player = Play.Arena();
        FollowAndAttack first = SturdyEnemyInFront();
        // Chain lightning jumps from the enemy at 1.2 to the one 2.3 beyond it at 3.5 and marks
        // it, but not to the one at 9. Its popup is cyan (0, 1, 1).
        FollowAndAttack next = Levels.MeleeEnemy(Levels.At(0, -3.5f));
        FollowAndAttack far = Levels.MeleeEnemy(Levels.At(0, -9f));
        player.chainLightningStacks = 4;
        Play.Frames(1);
        Play.Press("Attack");
        int hit = Play.Get<int>(first, "health");
        Play.Seconds(0.5f);
        Assert.True(Play.Get<int>(first, "health") < hit);
        Assert.True(Play.Get<int>(next, "health") < 5);
        Assert.NotNull(next.GetComponent<HitByLightning>());
        Assert.Equal(5, Play.Get<int>(far, "health"));
        Assert.Contains(Engine.Drawn, d => d.Kind == "GUIText" && (d.Color.r, d.Color.g, d.Color.b) == (0f, 1f, 1f));
    }

    [Fact]
    public void TheLightningRingFollowsThePlayerAndHitsEnemiesInItsRadiusTwiceASecond()
    {
        PlayerScript player = Play.Arena();
        FollowAndAttack enemy = SturdyEnemyInFront();
        // The flask spawns one ring. After 1.1 s it sits at the player's collider centre, has
        // turned, and has taken 2 from the enemy.
        player.SendMessage("GainFlask", FlaskController.Flask.LIGHTNING_RING);
        GameObject ring = Play.Named("Ring of Lightning(Clone)").Single();
        Play.Seconds(1.1f);
        Assert.Equal(player.collider.bounds.center, ring.transform.position);
        Assert.NotEqual(0f, ring.transform.rotation.y);
        Assert.Equal(998, Play.Get<int>(enemy, "health"));
    }

    [Fact]
    public void RegenerationHealsItsStacksEverySixSecondsUpToMaxHealth()
    {
        PlayerScript player = Play.Arena();
        // At full health seven seconds of regeneration add nothing.
        player.lifeRegenStacks = 2;
        Play.Seconds(7);
        Assert.Equal(20, player.health);
        // After 5 damage (17), nothing heals for 5.5 s. By 6.1 s, 2 is healed, one per stack, to
        // 19, and the next tick is capped at 20 with a green "2" popup.
        player.SendMessage("ApplyDamage", 5);
        Play.Frames(1);
        Assert.Equal(17, player.health);
        Play.Seconds(5.5f);
        Assert.Equal(17, player.health);
        Play.Seconds(0.6f);
        Assert.Equal(19, player.health);
        Play.Seconds(6);
        Assert.Equal(20, player.health);
        Assert.Equal(Color.green.g, Play.Text("2").Color.g);
    }

    static float Speed(PlayerScript player) => player.rigidbody.velocity.magnitude;

    [Fact]
    public void SpeedRisesWithTheSpeedFlaskKeepsAChargeAndFallsToAThirdWhileSlowed()
    {
        // Walking gives 4.5. One speed flask gives 6.75 (4.5 * 1.5).
        PlayerScript player = Play.Arena();
        Engine.SetAxis("Horizontal", 1);
        Play.Frames(2);
        Assert.Equal(4.5f, Speed(player), 2);
        player.SendMessage("GainFlask", FlaskController.Flask.MOVEMENT_SPEED);
        Play.Frames(1);
        Assert.Equal(6.75f, Speed(player), 2);
        // A charge runs at 22.5 even with a second flask granted during it. Half a second later
        // the walk is 9, 4.5 * 2.
        Play.Press("Ability");
        player.SendMessage("GainFlask", FlaskController.Flask.MOVEMENT_SPEED);
        Play.Frames(1);
        Assert.Equal(22.5f, Speed(player), 2);
        Play.Seconds(0.5f);
        Assert.Equal(9f, Speed(player), 2);

        // Slowed makes 9 into 2.7, 0.3 of it, and switches Object005 to FX/Diamond. It clears by
        // itself within 3.1 s, and the speed returns to 9.
        player.Slowed = true;
        Play.Frames(1);
        Assert.Equal(2.7f, Speed(player), 2);
        Assert.Equal("FX/Diamond", player.transform.FindChild("Object005").renderer.material.shader.name);
        Play.Seconds(3.1f);
        Assert.False(player.Slowed);
        Assert.Equal(9f, Speed(player), 2);
    }

    [Fact]
    public void ChestPricesRunFrom50To69()
    {
        // Each of 150 seeds builds a fresh player and chest and records the chest's amount after
        // one frame; the lowest must be 50 and the highest 69.
        var prices = new HashSet<int>();
        for (int seed = 1; seed <= 150; seed++)
        {
            Play.Reset(seed);
            Levels.Player(Levels.At(0, 5));
            Chest chest = Levels.Chest(Levels.At(0, 0));
            Play.Frames(1);
            prices.Add(chest.amount);
        }
        Assert.Equal(50, prices.Min());
        Assert.Equal(69, prices.Max());
    }
}
