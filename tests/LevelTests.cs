/*
 * Exercises the level scripts, the screen transitions and the visual effects through the Play
 * helpers. Each test starts from Play.Reset or Play.Arena, so the axes, the mouse, QuitRequested
 * and the random seed begin from the same values. It then places objects with Levels, advances
 * whole 1/60 s frames, and asserts on transforms, component fields, Engine.Drawn output or the
 * loaded level name. Level changes are awaited by polling frame by frame, not expected on one
 * fixed frame.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 21 to 33: the level, the screens and the effects.
public class LevelTests
{
    /// <summary>
    /// Offset above a ground point used for player positions; the portal test expects a carried
    /// player at the destination plus exactly this offset.
    /// </summary>
    static readonly Vector3 Standing = new Vector3(0, 0.55f, 0);

    /// <summary>
    /// Looks the controller up by object name on every call, so it returns the instance built for
    /// the current test.
    /// </summary>
    static LevelControllerScript Controller() => GameObject.Find("LevelController").GetComponent<LevelControllerScript>();

    /// <summary>
    /// Polls one frame at a time until the level loads, for at most seconds*60 frames. For example,
    /// 12 seconds allows 720 frames. Then it fails if the level still has not loaded, so a slower
    /// load fails the test.
    /// </summary>
    static void WaitForLevel(string level, float seconds)
    {
        for (int i = 0; i < seconds * 60 && Application.loadedLevelName != level; i++)
            Play.Frames(1);
        Assert.Equal(level, Application.loadedLevelName);
    }

    [Fact]
    public void LevelControllerShowsSpawnerStrengthAndOnlyTheSixthKeyOpensTheBossDoor()
    {
        // A single frame is stepped after each change so the GUI text is drawn again before
        // Play.Texts is read.
        Play.Reset();
        LevelControllerScript controller = Levels.LevelController();
        BossDoor door = Levels.BossDoor(Levels.At(0, 40));
        Play.Frames(1);
        Assert.Contains("Spawner Strength: 1", Play.Texts);
        controller.SendMessage("IncreaseDifficulty");
        Play.Frames(1);
        Assert.Contains("Spawner Strength: 2", Play.Texts);
        // Five KeyPlaced messages leave openUp false; only the sixth sets it, so six keys are
        // needed.
        for (int i = 0; i < 5; i++)
            controller.SendMessage("KeyPlaced");
        Assert.False(door.openUp);
        controller.SendMessage("KeyPlaced");
        Assert.True(door.openUp);
    }

    [Fact]
    public void KeyFlameWaitsForItsSpawnerThenFliesToTheBossDoorAndReportsTheKey()
    {
        PlayerScript player = Play.Arena();
        BossDoor door = Levels.BossDoor(Levels.At(0, 12));
        KeyFlameScript flame = Levels.KeyFlame(Levels.At(0, 0), door.holes[2].transform);
        Vector3 start = flame.transform.position;
        // Two seconds without a SpawnerKilled message must leave the flame exactly where it
        // started.
        Play.Seconds(2);
        Assert.Equal(start, flame.transform.position);

        flame.SendMessage("SpawnerKilled");
        // Even 1.4 s (84 frames) after the kill the flame has not moved, so its flight starts
        // after a delay; twelve more seconds are allowed for it to arrive.
        Play.Seconds(1.4f);
        Assert.Equal(start, flame.transform.position);
        Play.Seconds(12);
        // Arrival shows as the flame parented to the door, its light on, and the controller built
        // by Arena counting one key placed.
        Assert.Equal(door.transform, flame.transform.parent);
        Assert.True(flame.light.enabled);
        Assert.Equal(1, Controller().keysPlaced);
    }

    [Fact]
    public void BossDoorRisesWithAShakeAndItsSounds()
    {
        Play.Reset();
        BossDoor door = Levels.BossDoor(Levels.At(0, 0));
        // A frame passes before OpenDoor so the door has run once before it is told to rise.
        Play.Frames(1);
        door.SendMessage("OpenDoor");
        Play.Frames(1);
        // The first AudioSource must already be playing one frame after OpenDoor; the second is
        // checked only once the rise ends.
        Assert.True(door.GetComponents<AudioSource>()[0].isPlaying);
        float highest = 0;
        // The loop runs while openUp holds, capped at 600 frames (10 s). Each frame x must stay
        // within 0.1 of 0, which bounds the shake, and y may never drop, so the rise never
        // reverses. It must top out between 4 and 4.1.
        for (int i = 0; i < 600 && door.openUp; i++)
        {
            Play.Frames(1);
            Assert.InRange(door.transform.position.x, -0.1f, 0.1f);
            Assert.True(door.transform.position.y >= highest);
            highest = door.transform.position.y;
        }
        Assert.InRange(highest, 4f, 4.1f);
        Assert.True(door.GetComponents<AudioSource>()[1].isPlaying);
    }

    [Fact]
    public void EachUseOfTheSwitchTogglesItsDoorUpOrDown()
    {
        PlayerScript player = Play.Arena();
        DoorOpeningScript door = Levels.Door(Levels.At(5, 0));
        Levels.Switch(Levels.At(0, -1.5f), door);
        Play.Frames(1);
        // The switch at At(0, -1.5f) is within the player's interact reach. After half a second
        // the door is raised to y 1.5, still at x -5.
        Play.Press("Interact");
        Play.Seconds(0.5f);
        Assert.Equal(1.5f, door.transform.position.y, 3);
        Assert.Equal(-5f, door.transform.position.x, 3);
        // The second press lowers the door to y 0, given two seconds. The third raises it again,
        // so every press flips the direction.
        Play.Press("Interact");
        Play.Seconds(2);
        Assert.Equal(0f, door.transform.position.y, 3);
        Play.Press("Interact");
        Play.Seconds(0.5f);
        Assert.Equal(1.5f, door.transform.position.y, 3);
    }

    [Fact]
    public void PortalOpensWhenItsSpawnerDiesAndThenCarriesThePlayer()
    {
        PlayerScript player = Play.Arena();
        Transform destination = new GameObject("Hub Center").transform;
        destination.position = Levels.At(0, -30);
        Spawner spawner = Levels.Spawner(Levels.At(30, 0), "Flock", destination, destination);
        Portal portal = spawner.portal.GetComponentInChildren<Portal>();
        // The gate spot in front of the portal. With the spawner alive, a player put there is
        // still at that exact position three frames later, so the portal is closed.
        Vector3 gate = Levels.At(30, -4) + Standing;
        player.transform.position = gate;
        Play.Frames(3);
        Assert.Equal(gate, player.transform.position);

        player.transform.position = Standing;
        // A 30-point hit on the spawner opens the portal, which stands at y 0 four frames later.
        spawner.SendMessage("ApplyDamage", EnemyTests.Hit(30));
        Play.Frames(4);
        Assert.Equal(0f, portal.transform.position.y, 3);
        player.transform.position = gate;
        Play.Frames(2);
        // Stepping on the gate now moves the player to the destination plus Standing and
        // deactivates the portal's area.
        Assert.Equal(destination.position + Standing, player.transform.position);
        Assert.False(portal.area.activeSelf);
    }

    [Fact]
    public void MinecartExitRefusesBeforeTheBossDiesThenRidesToTheWinScreen()
    {
        PlayerScript player = Play.Arena();
        CartExit exit = Levels.MinecartExit(Levels.At(0, -1.5f));
        Transform rock = exit.transform.FindChild("Rock Door");
        Play.Frames(1);
        // Interact before OpenDoor leaves the player without a parent, so the cart refuses the
        // ride.
        Play.Press("Interact");
        Play.Frames(2);
        Assert.Null(player.transform.parent);

        Play.Seconds(0.5f);
        // After the broadcast OpenDoor, Interact parents the player to the exit, so the player
        // moves with it.
        exit.gameObject.BroadcastMessage("OpenDoor");
        Play.Press("Interact");
        Assert.Equal(exit.transform, player.transform.parent);
        // After 3.1 s (186 frames) the rock door is at local z -6, and the exit has moved to z
        // between -0.7 and -0.5. The player sits at the centre of the exit's collider, and the win
        // screen then has 10 s to load.
        Play.Seconds(3.1f);
        Assert.Equal(-6f, rock.localPosition.z, 1);
        Assert.InRange(exit.transform.position.z, -0.7f, -0.5f);
        Assert.Equal(exit.collider.bounds.center, player.transform.position);
        WaitForLevel("WinScreen", 10);
    }

    [Fact]
    public void IntroCartEasesToItsEndAndFadesToTheHub()
    {
        Play.Reset();
        Engine.Load("LevelOne");
        Transform cart = GameObject.Find("Cart").transform;
        // One second after LevelOne loads the cart's z lies between 3.5 and 3.8. The hub must then
        // load within 12 s (720 frames).
        Play.Seconds(1);
        Assert.InRange(cart.position.z, 3.5f, 3.8f);
        WaitForLevel("Hub And Teleporters", 12);
    }

    /// <summary>
    /// Reads the alpha of the single Texture draw; Single throws if none or several are drawn, so
    /// only the fade overlay may draw a texture here.
    /// </summary>
    static float FadeAlpha() => Engine.Drawn.Single(d => d.Kind == "Texture").Color.a;

    [Fact]
    public void FadesInOnStartAndOutIntoALevelByNameOrIndexAndTheLastLevelIsRemembered()
    {
        Play.Reset();
        Engine.Load("WinScreen");
        Play.Frames(1);
        // After one frame the overlay alpha is 1 - 0.3/60 ≈ 0.995, a fade of 0.3 per second. After
        // one more second it is about 0.695, inside the 0.68 to 0.72 range.
        Assert.Equal(1f - 0.3f / 60, FadeAlpha(), 3);
        Play.Seconds(1);
        Assert.InRange(FadeAlpha(), 0.68f, 0.72f);
        // The number 1 picks the level by index. Half a second later the win screen is still
        // loaded, so the switch waits for the fade, and the hub follows within 2 s.
        GameObject.Find("Main Camera").SendMessage("fadeOut", 1);
        Play.Seconds(0.5f);
        Assert.Equal("WinScreen", Application.loadedLevelName);
        WaitForLevel("Hub And Teleporters", 2);
        Play.Frames(1);
        Assert.Equal("Hub And Teleporters", SceneManager.GetLevel());

        // A name picks the level directly. The remembered level stays the hub even after the win
        // screen loads.
        GameObject.Find("CameraSystem").SendMessage("fadeOut", "WinScreen");
        WaitForLevel("WinScreen", 1);
        Assert.Equal("Hub And Teleporters", SceneManager.GetLevel());
        Engine.Load("Hub And Teleporters");
        Play.Frames(1);
        // Gold set to 5 reads 0 after LoadLastLevel, so the last level was loaded again with a
        // fresh player.
        GameObject.Find("Player").GetComponent<PlayerScript>().gold = 5;
        SceneManager.LoadLastLevel();
        Play.Frames(2);
        Assert.Equal(0, GameObject.Find("Player").GetComponent<PlayerScript>().gold);
    }

    [Fact]
    public void GameOverChoosesReplayOrQuitWithUpAndDownAndDodgeConfirms()
    {
        Play.Reset();
        SceneManager.SetLevel("Hub And Teleporters");
        Engine.Load("GameOverScene");
        ParticleSystem replay = GameObject.Find("Replay").particleSystem;
        ParticleSystem quit = GameObject.Find("Quit").particleSystem;
        // Dodge before any choice does nothing: neither option's particles play and no quit is
        // requested.
        Play.Press("Dodge");
        Assert.False(replay.isPlaying || quit.isPlaying || Engine.QuitRequested);

        // Vertical -1 selects Quit and +1 selects Replay; each choice plays only its own
        // particles, and Dodge confirms it.
        Engine.SetAxis("Vertical", -1);
        Play.Frames(1);
        Assert.True(quit.isPlaying && !replay.isPlaying);
        Play.Press("Dodge");
        Assert.True(Engine.QuitRequested);

        // QuitRequested is cleared by hand so the Replay confirm can be shown not to set it.
        // Replay then loads the level stored by SetLevel.
        Engine.QuitRequested = false;
        Engine.SetAxis("Vertical", 1);
        Play.Frames(1);
        Assert.True(replay.isPlaying && !quit.isPlaying);
        Play.Press("Dodge");
        Assert.False(Engine.QuitRequested);
        WaitForLevel("Hub And Teleporters", 5);
    }

    [Fact]
    public void WinScreenAttackGoesBackToLevelOne()
    {
        Play.Reset();
        Engine.Load("WinScreen");
        Play.Frames(1);
        // Attack on the win screen must load LevelOne within five seconds.
        Play.Press("Attack");
        WaitForLevel("LevelOne", 5);
    }

    // Notes the ambient light while its camera renders.
    class AmbientProbe : MonoBehaviour
    {
        /// <summary>
        /// Ambient light seen in the last OnPreRender of the camera it is attached to. The test
        /// compares it with the minimap's ambient_color while checking the global value outside the
        /// render.
        /// </summary>
        public Color seen;

        void OnPreRender() { seen = RenderSettings.ambientLight; }
    }

    [Fact]
    public void CamerasFollowThePlayerFasterWhileChargingAndEscapeQuits()
    {
        PlayerScript player = Play.Arena();
        Transform system = GameObject.Find("CameraSystem").transform;
        MinimapScript minimap = Levels.Minimap();
        AmbientProbe probe = minimap.gameObject.AddComponent<AmbientProbe>();
        Color ambient = RenderSettings.ambientLight;
        Engine.SetAxis("Horizontal", 1);
        Play.Seconds(1);
        Engine.SetAxis("Horizontal", 0);
        // After one second walking, the camera system has moved toward the player's negative x but
        // still lags. Its x therefore lies between the player's x and -0.5.
        Assert.InRange(system.position.x, player.transform.position.x, -0.5f);
        // The minimap sits 30 units above the player's x and z.
        Assert.Equal(new Vector3(player.transform.position.x, 30, player.transform.position.z), minimap.transform.position);
        // The minimap renders with its own ambient_color, and afterwards
        // RenderSettings.ambientLight again holds the value saved before.
        Assert.Equal(minimap.ambient_color, probe.seen);
        Assert.Equal(ambient, RenderSettings.ambientLight);
        Play.Seconds(2);
        // Two more seconds let the system settle at the player's x and 6 units past its z, with
        // the Ground Indicator at y 0.2 under the player.
        Assert.Equal(player.transform.position.x, system.position.x, 1);
        Assert.Equal(player.transform.position.z + 6, system.position.z, 1);
        Assert.Equal(new Vector3(player.transform.position.x, 0.2f, player.transform.position.z), system.FindChild("Ground Indicator").position);

        // A 10-unit offset shrinks to 9 in one frame, so the system closes a tenth of the gap per
        // frame. In the first frame of a charge it keeps only 0.6 of the gap, so it follows
        // faster.
        system.position += new Vector3(10, 0, 0);
        Play.Frames(1);
        Assert.Equal(9f, system.position.x - player.transform.position.x, 1);
        // Rotation is reset so the charge runs in a known direction relative to the camera gap.
        player.transform.rotation = Quaternion.identity;
        Play.Press("Ability");
        float gap = system.position.x - player.transform.position.x;
        Play.Frames(1);
        Assert.Equal(gap * 0.6f, system.position.x - player.transform.position.x, 1);

        // Escape alone sets QuitRequested.
        Play.Press("Escape");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void LavaIgnitesTheIceZoneSpeedsASlideAndBurningTicksEachSecondForFiveSeconds()
    {
        PlayerScript player = Play.Arena();
        Levels.Lava(Levels.At(0, 10));
        Levels.IceZone(Levels.At(0, -3));
        Play.Seconds(4.1f);
        // After a 4.1 s wait the player is moved onto the lava. One frame there adds Burning and
        // takes health from 20 to 18.
        player.transform.position = Levels.At(0, 10) + Standing;
        Play.Frames(1);
        Assert.NotNull(player.GetComponent<Burning>());
        Assert.Equal(18, player.health);
        // After 2.5 s health is 14. Three seconds later Burning is gone, leaving 8 to 10, and
        // health stays unchanged for the following second.
        Play.Seconds(2.5f);
        Assert.Equal(14, player.health);
        Play.Seconds(3);
        Assert.Null(player.GetComponent<Burning>());
        int burnt = player.health;
        Assert.InRange(burnt, 8, 10);
        Play.Seconds(1);
        Assert.Equal(burnt, player.health);

        // Back at the start, the player holds Vertical -1 for three frames and attacks. Speed 0.2
        // s later is 9, twice the 4.5 plain walk.
        player.transform.position = Standing;
        Engine.SetAxis("Vertical", -1);
        Play.Frames(3);
        Play.Press("Attack");
        Play.Seconds(0.2f);
        Assert.Equal(9f, player.rigidbody.velocity.magnitude, 2);
    }

    [Fact]
    public void DamagePopupsDriftUpAndFadeAndLifestealOrbsFlyToThePlayer()
    {
        PlayerScript player = Play.Arena();
        player.SendMessage("ApplyDamage", 3);
        Play.Frames(2);
        // The popup is captured after two frames. Half a second later the newest "3" is higher on
        // screen (smaller y), with alpha between 0.4 and 0.55, and by 1.1 s it is gone.
        Drawing popup = Play.Text("3");
        Play.Seconds(0.5f);
        Assert.True(Play.Text("3").Rect.y < popup.Rect.y);
        Assert.InRange(Play.Text("3").Color.a, 0.4f, 0.55f);
        Play.Seconds(0.6f);
        Assert.Null(Play.Text("3"));

        // Each lifesteal prefab is spawned 5 units away. After 0.5 s it is 1 to 4.5 units from the
        // player, and after 1.05 s in all it has destroyed itself.
        foreach (string orb in new[] { "Mage Lifesteal Effect", "Spider Lifesteal Effect", "Summoner Lifesteal Effect" })
        {
            Transform effect = ((GameObject)Object.Instantiate(Resources.Load(orb), Levels.At(0, -5), Quaternion.identity)).transform;
            Play.Seconds(0.5f);
            Assert.InRange(Vector3.Distance(effect.position, player.transform.position), 1f, 4.5f);
            Play.Seconds(0.55f);
            Assert.True(effect == null);
        }
    }

    [Fact]
    public void LinesAndLightsFlickerAndFollowTheirTargets()
    {
        PlayerScript player = Play.Arena();
        LightningBallScript ball = Levels.LightningBall(Levels.At(-8, 3));
        ElectricLightScript light = Levels.ElectricLight(Levels.At(-8, -3));
        Play.Frames(2);
        // The ball's line has four points, from the ball to the centre of the player's collider.
        // Its _StartSeed is nonzero and within 0 to 1000.
        Vector3[] line = ball.GetComponent<LineRenderer>().positions;
        Assert.Equal(4, line.Length);
        Assert.Equal(ball.transform.position, line[0]);
        Assert.Equal(player.collider.bounds.center, line[3]);
        Assert.InRange(ball.renderer.material.GetFloat("_StartSeed"), 0f, 1000f);
        Assert.NotEqual(0f, ball.renderer.material.GetFloat("_StartSeed"));

        // For 60 frames the light's intensity must read 0 or 2 each frame and reach 2 at least
        // once.
        bool flashed = false;
        for (int i = 0; i < 60; i++)
        {
            Play.Frames(1);
            flashed |= light.light.intensity == 2f;
            Assert.True(light.light.intensity == 0f || light.light.intensity == 2f);
        }
        Assert.True(flashed);

        Summoner summoner = Levels.Summoner(Levels.At(0, -12));
        GameObject mage = Levels.Place(Levels.Mage("Necromancer"), Levels.At(2, -12));
        Play.Frames(1);
        // A 50-point hit on the mage beside the summoner spawns exactly one Resurrect Effect. Its
        // ten-point arc runs from the summoner, raised to y 0.9, to the effect. The effect is gone
        // within four seconds.
        mage.SendMessage("ApplyDamage", EnemyTests.Hit(50));
        Play.Frames(2);
        SummonEffect summon = Play.Named("Resurrect Effect(Clone)").Single().GetComponent<SummonEffect>();
        Vector3[] arc = summon.GetComponent<LineRenderer>().positions;
        Assert.Equal(10, arc.Length);
        Assert.Equal(new Vector3(summoner.transform.position.x, 0.9f, summoner.transform.position.z), arc[0]);
        Assert.Equal(summon.transform.position, arc[9]);
        Play.Seconds(4);
        Assert.True(summon == null);
    }

    [Fact]
    public void EffectsClearThemselvesAwayAndKeepTheirPoseOrScale()
    {
        PlayerScript player = Play.Arena();
        GameObject blood = (GameObject)Object.Instantiate(Resources.Load("Blood Effect"), Vector3.zero, Quaternion.identity);
        GameObject flash = (GameObject)Object.Instantiate(Levels.Mage("Necromancer").GetComponent<MageScript>().ShootEffect, Vector3.zero, Quaternion.identity);
        HealthGlobeScript globe = Levels.HealthGlobe(Levels.At(20, 0));
        FollowAndAttack enemy = Levels.MeleeEnemy(Levels.At(0, -10));
        Spawner spawner = Levels.Spawner(Levels.At(30, 30), "Flock", player.transform, player.transform);
        Transform effect = spawner.transform.FindChild("SpawnerEffect");
        // Half a second is enough for the mage's shoot flash to destroy itself.
        Play.Seconds(0.5f);
        Assert.True(flash == null);
        // Over the next 60 frames the globe's height spans between 1.8 and 2.1, and by then the
        // blood effect has gone too.
        float low = globe.transform.position.y, high = low;
        for (int i = 0; i < 60; i++)
        {
            Play.Frames(1);
            low = Mathf.Min(low, globe.transform.position.y);
            high = Mathf.Max(high, globe.transform.position.y);
        }
        Assert.InRange(high - low, 1.8f, 2.1f);
        Assert.True(blood == null);

        // HitByLightning is added before the charge, and the stunned particles are shown 0.6 s
        // after it. Their y rotation stays the same when the enemy turns 90 degrees, and the
        // component is gone about half a second later.
        enemy.gameObject.AddComponent<HitByLightning>();
        Play.Press("Ability");
        Play.Seconds(0.6f);
        Transform stunned = enemy.transform.FindChild("StunnedParticles");
        Assert.True(stunned.gameObject.activeSelf);
        Quaternion pose = stunned.rotation;
        Play.Frames(10);
        enemy.transform.rotation = Quaternion.Euler(0, 90, 0);
        Play.Frames(1);
        Assert.Equal(pose.y, stunned.rotation.y, 3);
        Assert.NotNull(enemy.GetComponent<HitByLightning>());
        Play.Seconds(0.5f);
        Assert.Null(enemy.GetComponent<HitByLightning>());

        // With currentTime 6 the effect's scale is 2.25 * 6 / 30 = 0.45.
        spawner.currentTime = 6;
        Play.Frames(1);
        Assert.Equal(2.25f * 6 / 30, effect.localScale.x, 3);
    }

    [Fact]
    public void ASpiderUnderTheMouseDies()
    {
        PlayerScript player = Play.Arena();
        Spider spider = Levels.Place(Levels.Spider().gameObject, Levels.At(0, -2)).GetComponent<Spider>();
        Play.Frames(1);
        Vector3 screen = Camera.main.WorldToScreenPoint(spider.collider.bounds.center);
        // With the mouse 200 pixels to the side the spider lives; once the mouse is over it, the
        // spider dies within half a second.
        Engine.SetMouse(screen.x + 200, screen.y);
        Play.Frames(2);
        Assert.False(spider == null);
        Engine.SetMouse(screen.x, screen.y);
        Play.Seconds(0.5f);
        Assert.True(spider == null);

        // The ray passes through a flock's trigger area to the spider in it.
        Flocking flock = Levels.Place(Levels.Flock("Flock", 5).gameObject, Levels.At(0, 8)).GetComponent<Flocking>();
        Play.Frames(1);
        // Aiming at the first boid removes one of the five, leaving four.
        screen = Camera.main.WorldToScreenPoint(flock.Boids[0].collider.bounds.center);
        Engine.SetMouse(screen.x, screen.y);
        Play.Seconds(0.5f);
        Assert.Equal(4, flock.Boids.Count);
    }
}
