/*
 * Places enemies in a fresh arena, steps the frame loop and checks chasing, attacks, deaths, drops
 * and drawn text against the player's health, the scene's objects and Engine.Drawn. A test builds
 * its scene through Play.Arena and Levels, sends damage as ApplyDamage messages carrying the
 * DamageInfo that Hit builds, and advances time with Play.Frames, Play.Seconds or Engine.Step. The
 * melee kill and Drops set Random.seed first, so the same kill gives the same loot.
 * ChasesAsFastAtAnyFrameRate needs the half-second chase at 30 frames a second to be within 15
 * percent of the one at 120. For example, 3.0 against 2.8 units gives a ratio of 1.07, which
 * passes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 15 to 20: the enemies.
public class EnemyTests
{
    /// <summary>
    /// Type defaults to BASIC and critical to false, so Hit(5) is a plain five-point basic hit.
    /// </summary>
    public static CombatSystemScript.DamageInfo Hit(int damage, CombatSystemScript.damageType type = CombatSystemScript.damageType.BASIC, bool critical = false) =>
        new CombatSystemScript.DamageInfo { damage = damage, type = type, isCritical = critical };

    /// <summary>
    /// The name must match exactly, so clones are only found under their "(Clone)" name, as the
    /// boss test does with "Necromancer(Clone)".
    /// </summary>
    public static List<GameObject> Enemies(string name) =>
        GameObject.FindGameObjectsWithTag("Enemy").Where(g => g.name == name).ToList();

    static float Distance(Component a, Component b) => Vector3.Distance(a.transform.position, b.transform.position);

    // How far an enemy that make places chases the player in half a second of frames this long.
    static float HalfSecondChase(System.Func<Component> make, float frame)
    {
        Play.Arena();
        Component enemy = make();
        // Two frames pass before the start is read, so the first frames after placing are not part
        // of the measured run.
        Play.Frames(2);
        Vector3 start = enemy.transform.position;
        // The step count rounds 0.5 / frame, giving 15 steps at 1/30 and 60 at 1/120, both half a
        // second. Round keeps a quotient such as 14.9999 from being cut to 14.
        for (int i = 0; i < (int)System.Math.Round(0.5f / frame); i++)
            Engine.Step(frame);
        return Vector3.Distance(start, enemy.transform.position);
    }

    // The chase covers the same ground at 30 and at 120 frames a second.
    static void ChasesAsFastAtAnyFrameRate(System.Func<Component> make) =>
        Assert.InRange(HalfSecondChase(make, 1 / 30f) / HalfSecondChase(make, 1 / 120f), 0.85f, 1.15f);

    [Fact]
    public void MeleeEnemyChasesAttacksOnItsCooldownAndDiesWithDrops()
    {
        PlayerScript player = Play.Arena();
        // The enemy starts at At(0, 8), and two seconds of chasing must bring it within 6 units.
        FollowAndAttack enemy = Levels.MeleeEnemy(Levels.At(0, 8));
        Play.Seconds(2);
        Assert.True(Distance(enemy, player) < 6);
        // The drawn text 5/5 is shown while the enemy lives; 0/5 is checked absent after the kill
        // below.
        Assert.Contains("5/5", Play.Texts);
        // Steps one frame at a time, for up to 900 frames, until the first hit lands, so the
        // timings below count from that hit.
        for (int i = 0; i < 900 && player.health == 20; i++)
            Play.Frames(1);
        Assert.Equal(19, player.health);
        Assert.True(Distance(enemy, player) < 1.5f);
        // There is no second hit 4.8 seconds after the first, and there is one by 5.2 seconds,
        // which puts the gap between those two times.
        Play.Seconds(4.8f);
        Assert.Equal(19, player.health);
        Play.Seconds(0.4f);
        Assert.Equal(18, player.health);

        // Knocked by a charge, it stays on the floor and comes back to hit again.
        player.transform.position = enemy.transform.position + new Vector3(0, 0.55f, 4);
        // The player stands 4 units off along z and 0.55 up, facing -z toward the enemy, before
        // Ability is pressed.
        player.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, -1));
        Play.Press("Ability");
        Play.Seconds(0.5f);
        Assert.True(enemy.isStunned);
        for (int i = 0; i < 900 && player.health == 18; i++)
            Play.Frames(1);
        Assert.Equal(17, player.health);
        // After the knock and the next hit, the enemy's height is back at exactly 0.
        Assert.Equal(0, enemy.transform.position.y);

        // Killed with the player out of reach, it plays its death and neither chases nor turns.
        player.transform.position = enemy.transform.position + new Vector3(0, 0.55f, 4);
        Quaternion facing = enemy.transform.rotation;
        // Seed 3 fixes the roll so that this kill drops at least one Coins(Clone).
        Random.seed = 3;
        enemy.SendMessage("ApplyDamage", Hit(5));
        // Checked with no frame stepped, so the coins appear within the ApplyDamage call itself.
        Assert.NotEmpty(Play.Named("Coins(Clone)"));
        Play.Frames(1);
        Assert.DoesNotContain("0/5", Play.Texts);
        Assert.True(enemy.animation.IsPlaying("Death"));
        // A frame after the kill, the facing read before the hit is unchanged, even though the
        // player stands 4 away.
        Assert.Equal(facing, enemy.transform.rotation);
        Play.Seconds(1.1f);
        Assert.True(enemy == null);

        // The frame-rate check runs in arenas of its own, with the enemy at At(0, -8).
        ChasesAsFastAtAnyFrameRate(() => Levels.MeleeEnemy(Levels.At(0, -8)));
    }

    [Fact]
    public void SpiderFlockSpawnsChasesBitesDiesAndAsksANearbySummonerToSummonAgain()
    {
        PlayerScript player = Play.Arena();
        Levels.Summoner(Levels.At(4, -5));
        // A flock of 5 is placed at At(0, -4), with the summoner at At(4, -5) already in the
        // arena.
        Flocking flock = Levels.Place(Levels.Flock("Flock", 5).gameObject, Levels.At(0, -4)).GetComponent<Flocking>();
        Play.Frames(2);
        Assert.Equal(5, flock.Boids.Count);
        Assert.True(flock.aggro);
        // Average distance over all boids, read before and after 1.5 seconds, so a single stray
        // spider cannot decide the check.
        float before = flock.Boids.Average(s => Distance(s, player));
        Play.Seconds(1.5f);
        Assert.True(flock.Boids.Average(s => Distance(s, player)) < before);

        // With health set to 100 and the player placed on the flock's own position, any bite in
        // 2.5 seconds shows as health below 100.
        player.health = 100;
        player.transform.position = flock.transform.position + new Vector3(0, 0.55f, 0);
        Play.Seconds(2.5f);
        Assert.True(player.health < 100);

        // Iterates a copy of Boids, as the kills may change that collection.
        foreach (Spider spider in flock.Boids.ToList())
            spider.SendMessage("ApplyDamage", Hit(50));
        Play.Seconds(0.5f);
        Assert.True(flock == null);
        Play.Seconds(1.2f);
        // The flock is gone 0.5 seconds after the kills, and 1.2 seconds later exactly one object
        // named Flock carries the IgnoreProjectiles tag again.
        Assert.Single(GameObject.FindGameObjectsWithTag("IgnoreProjectiles"), g => g.name == "Flock");

        ChasesAsFastAtAnyFrameRate(() => Levels.Place(Levels.Spider().gameObject, Levels.At(0, -8)).GetComponent<Spider>());
    }

    [Fact]
    public void EachMageCastsAHomingShotThatHurtsBurnsOrSlowsThenFleesAndDies()
    {
        // Each kind gets a fresh arena and is checked on its first hit alone.
        foreach (string kind in new[] { "Necromancer", "FireMage", "Ice Mage" })
        {
            PlayerScript player = Play.Arena();
            MageScript mage = Levels.Place(Levels.Mage(kind), Levels.At(0, -6)).GetComponent<MageScript>();
            // Up to 600 frames, stopping on the first frame that health leaves 20.
            for (int i = 0; i < 600 && player.health == 20; i++)
                Play.Frames(1);
            // From 20, a FireMage hit leaves 14 and the other two leave 16. Only FireMage adds
            // Burning, and only Ice Mage sets Slowed.
            Assert.Equal(kind == "FireMage" ? 14 : 16, player.health);
            Assert.Equal(kind == "FireMage", player.GetComponent<Burning>() != null);
            Assert.Equal(kind == "Ice Mage", player.Slowed);
        }

        // A mage flees past its flee range and comes to rest there, then the player runs it down.
        PlayerScript target = Play.Arena();
        MageScript fleeing = Levels.Place(Levels.Mage("Necromancer"), Levels.At(0, -3)).GetComponent<MageScript>();
        // Placed 3 away, after 4 seconds the mage must be 5 to 8 away and moving slower than 0.3,
        // so it has stopped.
        Play.Seconds(4);
        Assert.InRange(Distance(fleeing, target), 5f, 8f);
        Assert.True(fleeing.rigidbody.velocity.magnitude < 0.3f);
        // 1000 health keeps the player from dying during the run-down of up to 1800 frames.
        target.health = 1000;
        for (int i = 0; i < 1800 && fleeing != null; i++)
        {
            Vector3 away = fleeing.transform.position - target.transform.position;
            // Height is zeroed so only the ground offset sets the axes and the 1.5 reach test.
            away.y = 0;
            Engine.SetAxis("Horizontal", away.magnitude > 1.5f ? -away.normalized.x : 0);
            Engine.SetAxis("Vertical", away.magnitude > 1.5f ? -away.normalized.z : 0);
            // Within reach the axes are zero and Attack is pressed on every 30th frame.
            if (away.magnitude <= 1.5f && i % 30 == 0)
                Engine.Press("Attack");
            Play.Frames(1);
        }
        Assert.True(fleeing == null);

        // Hits on a mage that is already dying drop nothing more.
        Play.Arena();
        MageScript dying = Levels.Place(Levels.Mage("Necromancer"), Levels.At(0, -10)).GetComponent<MageScript>();
        Play.Frames(1);
        // Twenty 100-point hits in one frame; at most one coin and one globe may exist afterward.
        for (int i = 0; i < 20; i++)
            dying.SendMessage("ApplyDamage", Hit(100));
        Assert.True(Play.Named("Coins(Clone)").Count <= 1 && Play.Named("Health Globe(Clone)").Count <= 1);
    }

    [Fact]
    public void SummonerBlocksHalfAnUnguardedHitThenGuardsAndSummonsBackADeadMage()
    {
        PlayerScript player = Play.Arena();
        Summoner summoner = Levels.Summoner(Levels.At(0, -6));
        Play.Frames(2);
        // Two 5-point hits in a row: the texts show 2 (BLOCKED) and 5, and 25 - 2 - 5 leaves
        // 18/25.
        summoner.SendMessage("ApplyDamage", Hit(5));
        summoner.SendMessage("ApplyDamage", Hit(5));
        Play.Frames(1);
        Assert.Contains("2 (BLOCKED)", Play.Texts);
        Assert.Contains("5", Play.Texts);
        Assert.Contains("18/25", Play.Texts);
        // After 0.6 seconds a third 5-point hit takes only 2, from 18 to 16/25.
        Play.Seconds(0.6f);
        summoner.SendMessage("ApplyDamage", Hit(5));
        Play.Frames(1);
        Assert.Contains("16/25", Play.Texts);

        GameObject mage = Levels.Place(Levels.Mage("FireMage"), Levels.At(2, -8));
        Play.Frames(1);
        // The FireMage dies to 50 damage. After 1.5 seconds exactly one FireMage exists, the old
        // object is gone and the new one stands at At(2, -8), where the first one was placed.
        mage.SendMessage("ApplyDamage", Hit(50));
        Play.Seconds(1.5f);
        GameObject summoned = Assert.Single(Enemies("FireMage"));
        Assert.True(mage == null);
        Assert.Equal(Levels.At(2, -8), summoned.transform.position);

        // Too close, she backs off and holds still; left behind, she follows back into range.
        player = Play.Arena();
        summoner = Levels.Summoner(Levels.At(0, -2));
        float nearest = float.MaxValue;
        for (int i = 0; i < 900; i++)
        {
            // Vertical is 1 on frames 240 to 419 and 0 otherwise. Frames 239 and 899 are checked
            // for a summoner 3 to 11 away and at rest.
            Engine.SetAxis("Vertical", i >= 240 && i < 420 ? 1 : 0);
            Play.Frames(1);
            nearest = Mathf.Min(nearest, Distance(summoner, player));
            if (i == 239 || i == 899)
            {
                Assert.InRange(Distance(summoner, player), 3f, 11f);
                Assert.True(summoner.rigidbody.velocity.magnitude < 0.3f);
            }
        }
        // Over all 900 frames she never comes within 2 units, and she ends short of At(0, 2) in z.
        Assert.True(nearest > 2f);
        Assert.True(summoner.transform.position.z < Levels.At(0, 2).z);
    }

    [Fact]
    public void SpawnerWakesSendsWavesThatGrowWithDifficultyAndItsDeathFreesTheWay()
    {
        PlayerScript player = Play.Arena();
        LevelControllerScript controller = GameObject.Find("LevelController").GetComponent<LevelControllerScript>();
        BossDoor door = Levels.BossDoor(Levels.At(0, 40));
        Transform center = new GameObject("Hub Center").transform;
        Spawner spawner = Levels.Spawner(Levels.At(0, -12), "Necromancer", door.holes[0].transform, center);
        Play.Frames(2);
        // With the player at the arena start the spawner stays idle and nothing has spawned.
        Assert.False(spawner.aggro);
        Assert.Empty(Enemies("Necromancer"));

        // Moving the player to At(0, -6) wakes it within two frames, with 2 Necromancers and no
        // Spiders flock yet.
        player.transform.position = Levels.At(0, -6) + new Vector3(0, 0.55f, 0);
        Play.Frames(2);
        Assert.True(spawner.aggro);
        Assert.Equal(2, Enemies("Necromancer").Count);
        Assert.DoesNotContain(GameObject.FindGameObjectsWithTag("IgnoreProjectiles"), g => g.name == "Spiders");

        // With difficulty 2 and currentTime set to 15, two frames bring the count to 4
        // Necromancers and a Spiders flock of 6 boids.
        controller.current_difficulty = 2;
        spawner.currentTime = 15;
        Play.Frames(2);
        Assert.Equal(4, Enemies("Necromancer").Count);
        Assert.Equal(6, GameObject.FindGameObjectsWithTag("IgnoreProjectiles").Single(g => g.name == "Spiders").GetComponent<Flocking>().Boids.Count);

        // 10 damage leaves 20/30. The next 20 kills it, and within that same call difficulty goes
        // from 2 to 3 and the key flame is flagged.
        spawner.SendMessage("ApplyDamage", Hit(10));
        Play.Frames(1);
        Assert.Contains("20/30", Play.Texts);
        spawner.SendMessage("ApplyDamage", Hit(20));
        Assert.Equal(3, controller.current_difficulty);
        Assert.True(spawner.keyFlame.GetComponent<KeyFlameScript>().attachedSpawnerKilled);
        Play.Frames(5);
        // Five frames later the portal's OpenRatio has reached 1, and the spawner itself is gone
        // after 2.1 seconds more.
        Assert.Equal(1f, spawner.portal.GetComponentInChildren<Portal>().OpenRatio);
        Play.Seconds(2.1f);
        Assert.True(spawner == null);
    }

    [Fact]
    public void BossWakesChasesCastsAVolleySummonsSwingsItsStaffAndItsDeathOpensTheExit()
    {
        PlayerScript player = Play.Arena();
        CartExit exit = Levels.MinecartExit(Levels.At(0, 20));
        BossScript boss = Levels.Boss(Levels.At(0, -14));
        Play.Frames(2);
        // 1000 health keeps the player alive through the whole fight.
        player.health = 1000;
        Assert.Equal(BossScript.states.IDLE, boss.currentState);

        player.transform.position = Levels.At(0, -7) + new Vector3(0, 0.55f, 0);
        Play.Frames(2);
        // Moving the player to At(0, -7) switches the boss from IDLE to CHASE within two frames,
        // and its name is drawn.
        Assert.Equal(BossScript.states.CHASE, boss.currentState);
        Assert.Contains("King Awdwefawfa", Play.Texts);
        Play.Seconds(2.7f);
        // 2.7 seconds into the chase, the player has lost exactly 30 health.
        Assert.Equal(970, player.health);
        Play.Seconds(5.8f);
        // 5.8 seconds later one summoned Necromancer(Clone) exists and the staff has hit the
        // player.
        Assert.Single(Enemies("Necromancer(Clone)"));
        Assert.True(GameObject.Find("boss_staff").GetComponent<BossStaffScript>().hitPlayer);

        // The rock door's position is read before the kill, then after a second it must have moved
        // more than 0.9.
        Vector3 rock = exit.transform.FindChild("Rock Door").position;
        // 150 damage puts the boss in DYING within the ApplyDamage call, with no frame stepped.
        boss.SendMessage("ApplyDamage", Hit(150));
        Assert.Equal(BossScript.states.DYING, boss.currentState);
        Play.Seconds(1);
        Assert.True(Vector3.Distance(rock, exit.transform.FindChild("Rock Door").position) > 0.9f);

        ChasesAsFastAtAnyFrameRate(() => Levels.Boss(Levels.At(0, -7)));
    }
}

// The rules under jobs 15 to 20.
public class EnemyRuleTests
{
    [Fact]
    public void DifficultyScalesSpiderAndMageHealthAndDamage()
    {
        PlayerScript player = Play.Arena();
        // Difficulty 3 is set before either enemy is placed.
        GameObject.Find("LevelController").GetComponent<LevelControllerScript>().current_difficulty = 3;
        Spider spider = Levels.Place(Levels.Spider().gameObject, Levels.At(0, -20)).GetComponent<Spider>();
        MageScript mage = Levels.Place(Levels.Mage("Necromancer"), Levels.At(0, -7)).GetComponent<MageScript>();
        Play.Frames(1);
        Assert.Equal(8, spider.max_health);
        Assert.Equal(1, spider.ratDamage);
        // At difficulty 3 the spider has 8 health and 1 damage, and the mage has 24 health. Its
        // first hit takes 5, from 20 to 15, where the default mage test takes 4.
        Assert.Equal(24, mage.max_health);
        for (int i = 0; i < 600 && player.health == 20; i++)
            Play.Frames(1);
        Assert.Equal(15, player.health);
    }

    // How often a kill drops coins and health globes, and how much the coins hold.
    static (int coins, int globes, int least, int most) Drops(System.Func<Component> make, float wait)
    {
        // least starts at int.MaxValue, so it stays there if no kill drops coins, and most stays
        // 0.
        int coins = 0, globes = 0, least = int.MaxValue, most = 0;
        // Sixty seeds, each in a fresh arena, so each kill is rolled once with a known seed.
        for (int seed = 1; seed <= 60; seed++)
        {
            Play.Arena();
            Random.seed = seed;
            Component enemy = make();
            Play.Frames(1);
            // 100 damage kills every enemy checked here in one hit, and wait covers any delay
            // before the drop appears.
            enemy.SendMessage("ApplyDamage", EnemyTests.Hit(100));
            Play.Seconds(wait);
            foreach (GameObject coin in Play.Named("Coins(Clone)"))
            {
                int amount = coin.GetComponent<CoinsScript>().amount;
                least = Mathf.Min(least, amount);
                most = Mathf.Max(most, amount);
                coins++;
            }
            globes += Play.Named("Health Globe(Clone)").Count;
        }
        return (coins, globes, least, most);
    }

    [Fact]
    public void KillsDropCoinsAndGlobesByEachEnemysChances()
    {
        // Melee drops are counted with no wait: 20 to 40 coins over 60 kills, each holding 1 to 4.
        var melee = Drops(() => Levels.MeleeEnemy(Levels.At(0, -10)), 0);
        Assert.InRange(melee.coins, 20, 40);
        Assert.InRange(melee.globes, 1, 12);
        Assert.Equal((1, 4), (melee.least, melee.most));

        var spider = Drops(() => Levels.Place(Levels.Spider().gameObject, Levels.At(0, -10)).GetComponent<Spider>(), 0);
        Assert.InRange(spider.coins, 20, 40);
        Assert.Equal((1, 4), (spider.least, spider.most));

        var mage = Drops(() => Levels.Place(Levels.Mage("Necromancer"), Levels.At(0, -10)).GetComponent<MageScript>(), 0);
        Assert.InRange(mage.coins, 20, 40);
        Assert.InRange(mage.globes, 5, 20);
        Assert.Equal((10, 19), (mage.least, mage.most));

        // The summoner is given 1.1 seconds before counting; her coins hold between about 15 and
        // 29.
        var summoner = Drops(() => Levels.Summoner(Levels.At(0, -10)), 1.1f);
        Assert.InRange(summoner.coins, 40, 56);
        Assert.InRange(summoner.globes, 10, 28);
        Assert.InRange(summoner.least, 15, 17);
        Assert.InRange(summoner.most, 27, 29);
    }

    [Fact]
    public void EveryEnemyShowsACriticalBasicHitInYellowAndFireInOrange()
    {
        var makers = new System.Func<Component>[]
        {
            () => Levels.MeleeEnemy(Levels.At(0, -10)),
            () => Levels.Place(Levels.Spider().gameObject, Levels.At(0, -10)).GetComponent<Spider>(),
            () => Levels.Place(Levels.Mage("Ice Mage"), Levels.At(0, -10)).GetComponent<MageScript>(),
            () => Levels.Summoner(Levels.At(0, -10)),
            () => Levels.Spawner(Levels.At(0, -30), "Flock", new GameObject("Key Hole").transform, null),
            () => Levels.Boss(Levels.At(0, -30)),
        };
        foreach (var make in makers)
        {
            // Each hit is a critical 1-point hit: BASIC must show yellow and FIRE the fire color.
            foreach (var (type, color) in new[] { (CombatSystemScript.damageType.BASIC, Color.yellow), (CombatSystemScript.damageType.FIRE, CombatSystemScript.DamageColors.fireColor) })
            {
                Play.Arena();
                Component enemy = make();
                Play.Frames(1);
                enemy.SendMessage("ApplyDamage", EnemyTests.Hit(1, type, true));
                Play.Frames(2);
                // Takes the last GUIText drawn whose text doesn't start with Spawner, which skips
                // the spawner's own label.
                Color shown = Engine.Drawn.Last(d => d.Kind == "GUIText" && !d.Text.StartsWith("Spawner")).Color;
                // Only red, green and blue are compared; alpha is left out.
                Assert.Equal((color.r, color.g, color.b), (shown.r, shown.g, shown.b));
            }
        }
    }
}
