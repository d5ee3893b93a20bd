/*
 * Builds every level's scene from code. Compose picks a level by name and calls small builders,
 * each of which creates one kind of object with its tags, colliders, sounds, child objects and
 * tuned script fields. Objects that scripts clone later are built once through Prefab, cached by
 * name under an inactive root, and shared by every builder that asks for that name. Hub places the
 * hub's objects by At offsets and wires six spawners to the boss door's six key holes and to one
 * shared portal destination. Helpers such as Thing, Child, Box, Body and Sound hold the component
 * set-up that the builders share.
 */
using System.Collections.Generic;
using UnityEngine;

// The host's part of the game: it composes the levels the scripts load by name, as the editor laid
// them out, one small function a kind of object. Prefabs the scripts instantiate from fields live
// under an inactive root, one of each name a level. North is -z (Vertical=1), east is -x
// (Horizontal=1).
public static class Levels
{
    /// <summary>
    /// The order matters: Program loads Names[0] first and gives this array to Engine as the list
    /// that Application.LoadLevel(int) indexes, so reordering it changes which level a number
    /// loads. Each entry must match a case in Compose, or that level loads empty.
    /// </summary>
    public static readonly string[] Names = { "LevelOne", "Hub And Teleporters", "GameOverScene", "WinScreen" };

    /// <summary>
    /// Prefab creates this root the first time it is needed, and again whenever the root is null. A
    /// root destroyed by a level load compares equal to null under Unity's Object equality, so it
    /// is rebuilt too.
    /// </summary>
    static GameObject prefabRoot;
    /// <summary>
    /// The key is only the name, so the first object built under a name is returned every time
    /// after, whatever make function later calls pass. For example, Flock("Flock", 5) and
    /// Flock("Spiders", 3) are separate entries, but a later Flock("Flock", 3) would return the
    /// five-spider flock.
    /// </summary>
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    public static void Compose(string level)
    {
        // A name with no case composes nothing. Engine.Load has already cleared the scene by then,
        // so that level stays empty.
        switch (level)
        {
            case "LevelOne":
                // The fading camera is built first in every level except the hub. The hub gets its
                // fade from CameraSystem instead.
                FadeCamera();
                IntroCart();
                break;
            case "Hub And Teleporters":
                Hub();
                break;
            case "GameOverScene":
                FadeCamera();
                // The Replay sign is built before the Quit sign. Each is placed at its own height
                // by GameOverSign.
                GameOverSign(false);
                GameOverSign(true);
                break;
            case "WinScreen":
                FadeCamera();
                new GameObject("Win Screen").AddComponent<WinScreen>();
                break;
        }
    }

    // A point so many units east and north of the player's start.
    public static Vector3 At(float east, float north) => new Vector3(-east, 0, -north);

    /// <summary>
    /// Each At offset maps to a world point, for example At(2, 0) gives (-2, 0, 0) and At(0, 4)
    /// gives (0, 0, -4). The player starts at the origin, and the camera rig is set around that
    /// same point.
    /// </summary>
    static void Hub()
    {
        LevelController();
        CameraSystem(At(0, 0));
        Minimap();
        Player(At(0, 0));
        Coins(At(2, 0), 10);
        HealthGlobe(At(-2, 0));
        Chest(At(0, 4));
        SpecialChest(At(0, -4));
        Barrel(At(-3, 2));
        Barrel(At(-3, -2));
        // The door is built first so that the switch can be handed the door's GameObject.
        Switch(At(6, 0), Door(At(8, 0)));
        Lava(At(-6, 0));
        IceZone(At(0, -7));
        ElectricLight(At(-8, -3));
        LightningBall(At(-8, 3));
        MeleeEnemy(At(5, 12));
        // A placed copy of the cached "Flock" prefab. Summoners and the Flock spawners use the
        // same template.
        Place(Flock("Flock", 5).gameObject, At(12, -12));
        Summoner(At(-16, 14));
        Summoner(At(15, -14));

        // The door must exist before the spawners, because each spawner takes one of its holes.
        // All six of its holes are used by the loop below.
        BossDoor door = BossDoor(At(0, 40));
        // Every spawner's portal leads here, to At(0, -3), which is (0, 0, 3).
        Transform center = new GameObject("Hub Center").transform;
        center.position = At(0, -3);
        // Entry i of enemies and entry i of places belong to the same spawner, and that spawner's
        // key flame goes to door hole i ("Key Hole i+1"). All three arrays therefore need exactly
        // six entries, matching BossDoor's numSpawnersTotal.
        string[] enemies = { "Necromancer", "FireMage", "Ice Mage", "Flock", "Necromancer", "Flock" };
        Vector3[] places = { At(-20, 10), At(20, 10), At(-20, 25), At(20, 25), At(-20, -10), At(20, -10) };
        for (int i = 0; i < 6; i++)
            Spawner(places[i], enemies[i], door.holes[i].transform, center);
        // The boss stands 50 north, beyond the door at 40, and the cart exit stands behind it at
        // 56.
        Boss(At(0, 50));
        MinecartExit(At(0, 56));
    }

    /// <summary>
    /// The make function runs only when the name is missing from the cache. A make function may
    /// call Prefab for other names, as Mage does for its arrow; those nested templates are cached
    /// first, under their own names.
    /// </summary>
    static GameObject Prefab(string name, System.Func<GameObject> make)
    {
        if (prefabRoot == null)
        {
            prefabRoot = new GameObject("Prefabs");
            prefabRoot.SetActive(false);
            // The old entries belonged to the previous root and went away with it, so the cache
            // starts empty alongside the new root.
            prefabs.Clear();
        }
        if (!prefabs.TryGetValue(name, out GameObject prefab))
        {
            prefab = make();
            // The name is set after make runs, so the template always carries the cache key even
            // if make named it differently.
            prefab.name = name;
            // Under the inactive root, the template is not active in the hierarchy. The engine
            // therefore never starts or updates its scripts, and only copies made by Place take
            // part in the game.
            prefab.transform.parent = prefabRoot.transform;
            prefabs[name] = prefab;
        }
        return prefab;
    }

    // An active copy of a prefab under the prefab's own name, as the spawners place them.
    public static GameObject Place(GameObject prefab, Vector3 position)
    {
        GameObject copy = (GameObject)Object.Instantiate(prefab, position, Quaternion.identity);
        // Instantiate names a copy "Name(Clone)". Renaming it makes a spawned copy read "Spider",
        // the same as its template.
        copy.name = prefab.name;
        return copy;
    }

    static GameObject Thing(string name, Vector3 position)
    {
        // A root-level object at a world position. Child below positions its objects relative to a
        // parent instead.
        GameObject thing = new GameObject(name);
        thing.transform.position = position;
        return thing;
    }

    static GameObject Child(GameObject parent, string name, Vector3 localPosition = default(Vector3))
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        // The default local position is (0, 0, 0), which puts the child exactly at its parent's
        // origin.
        child.transform.localPosition = localPosition;
        return child;
    }

    static BoxCollider Box(GameObject thing, Vector3 size, bool trigger)
    {
        BoxCollider box = thing.AddComponent<BoxCollider>();
        box.size = size;
        // The center is raised by half the height so the box stands on the object's origin. For
        // example, size y 1.6 gives center y 0.8, spanning 0 to 1.6. Callers that need another
        // placement overwrite center, as Player and Portal do.
        box.center = new Vector3(0, size.y / 2, 0);
        box.isTrigger = trigger;
        return box;
    }

    static Rigidbody Body(GameObject thing, float mass)
    {
        Rigidbody body = thing.AddComponent<Rigidbody>();
        // Gravity is off for every body built here. Flask turns it back on for its own body.
        body.useGravity = false;
        body.mass = mass;
        return body;
    }

    /// <summary>
    /// A clip is just a name and a length in seconds. Sound names each clip after its object, so an
    /// object with several sources holds several clips of the same name.
    /// </summary>
    static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };

    static AudioSource Sound(GameObject thing, float length)
    {
        AudioSource source = thing.AddComponent<AudioSource>();
        source.clip = Clip(thing.name, length);
        return source;
    }

    static ParticleSystem Particles(GameObject thing, float lifetime, bool loop)
    {
        ParticleSystem particles = thing.AddComponent<ParticleSystem>();
        particles.startLifetime = lifetime;
        particles.loop = loop;
        // A one-shot system runs for exactly one lifetime, so Effect's 0.5 s particles give a 0.5
        // s duration. A looping system gets a 5 s cycle regardless of its lifetime.
        particles.duration = loop ? 5f : lifetime;
        return particles;
    }

    static void Clips(GameObject thing, params (string name, float length, bool loop)[] clips)
    {
        // Each call adds a new Animation component, so every builder passes all of an object's
        // clips in a single call.
        Animation animation = thing.AddComponent<Animation>();
        foreach (var clip in clips)
            animation.AddClip(clip.name, clip.length, clip.loop);
    }

    // A one-shot particle effect that clears itself away.
    static GameObject Effect(string name) => Prefab(name, () =>
    {
        // Built once per name and then shared. Door Dust, Portal Dust, Boss Dust and Spawner
        // Destroy Particle each serve every door, portal, boss and spawner that uses them.
        GameObject effect = Thing(name, Vector3.zero);
        Particles(effect, 0.5f, false);
        effect.AddComponent<ParticleDeleteWhenOver>();
        return effect;
    });

    // A walking enemy: its body, collider, sounds and the child whose renderer flinches.
    static GameObject Creature(string name, Vector3 position, string meshName, float mass, int sounds)
    {
        // The sounds argument sets how many AudioSources are added: one for melee enemies, mages
        // and summoners, two for spiders and four for the boss.
        GameObject creature = Thing(name, position);
        creature.tag = "Enemy";
        Body(creature, mass);
        Box(creature, new Vector3(0.8f, 1.6f, 0.8f), false);
        for (int i = 0; i < sounds; i++)
            Sound(creature, 0.5f);
        Child(creature, meshName).AddComponent<MeshRenderer>();
        return creature;
    }

    static GameObject Stunned(GameObject creature)
    {
        // The particles sit two units above the creature and start inactive. Each creature's
        // script gets this object through its stunnedParticles field.
        GameObject stunned = Child(creature, "StunnedParticles", new Vector3(0, 2, 0));
        stunned.SetActive(false);
        stunned.AddComponent<FixRotationScript>();
        return stunned;
    }

    public static LevelControllerScript LevelController()
    {
        // The GameController tag is set in the initializer, before the script is added.
        GameObject controller = new GameObject("LevelController") { tag = "GameController" };
        return controller.AddComponent<LevelControllerScript>();
    }

    public static CameraFollow CameraSystem(Vector3 playerStart)
    {
        // The rig sits 10 up and 6 toward +z, which is south, of the player's start. The camera
        // looks along (0, -10, -6): from a start at the origin, the rig is at (0, 10, 6) and looks
        // straight back at that start.
        GameObject system = Thing("CameraSystem", playerStart + new Vector3(0, 10, 6));
        system.AddComponent<FadeScript>().fadeOutTexture = Resources.Load<Texture2D>("whiteTexture");
        CameraFollow follow = system.AddComponent<CameraFollow>();
        follow.distance = 6;
        GameObject camera = Child(system, "Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.rotation = Quaternion.LookRotation(new Vector3(0, -10, -6));
        Child(system, "Ground Indicator");
        return follow;
    }

    public static MinimapScript Minimap()
    {
        // Placed 30 units above the world origin, whatever the player's start.
        GameObject minimap = Thing("Minimap Camera", new Vector3(0, 30, 0));
        minimap.AddComponent<Camera>();
        MinimapScript script = minimap.AddComponent<MinimapScript>();
        script.ambient_color = Color.white;
        return script;
    }

    public static PlayerScript Player(Vector3 position)
    {
        GameObject player = Thing("Player", position);
        player.tag = "Player";
        Animator animator = player.AddComponent<Animator>();
        // Animator states with their lengths in seconds: Attack lasts 0.5 and Interact 0.3.
        animator.AddState("Attack", 0.5f);
        animator.AddState("Interact", 0.3f);
        Body(player, 1f);
        // Overwriting Box's 0.9 center moves the 1.8-high box down, so it spans from -0.45 to 1.35
        // instead of 0 to 1.8.
        Box(player, new Vector3(0.8f, 1.8f, 0.8f), false).center = new Vector3(0, 0.45f, 0);
        // Ambience, water drop, attack, got hit, footsteps, dodged.
        for (int i = 0; i < 6; i++)
            Sound(player, 0.5f);
        // The six sound sources above are added before the script, in the order the comment above
        // lists them.
        PlayerScript script = player.AddComponent<PlayerScript>();
        script.forceScalar = 8f;
        script.SlowReset = 3f;
        script.TrailReset = 0.3f;
        Child(player, "Object005").AddComponent<MeshRenderer>();
        Child(player, "ElectricitySword");
        Child(player, "FireSword 2");
        Child(player, "Box001");
        Child(player, "X-WeaponTrail").AddComponent<Xft.XWeaponTrail>();
        return script;
    }

    public static CoinsScript Coins(Vector3 position, int amount)
    {
        // Coins come from the Resources asset, not from the prefab cache. The amount is set on the
        // new instance, so the asset itself is not changed.
        Transform coins = (Transform)Object.Instantiate(Resources.Load<Transform>("Coins"), position, Quaternion.identity);
        coins.GetComponent<CoinsScript>().amount = amount;
        return coins.GetComponent<CoinsScript>();
    }

    /// <summary>
    /// Built like Coins: one copy of the Resources asset at the given position.
    /// </summary>
    public static HealthGlobeScript HealthGlobe(Vector3 position) =>
        ((Transform)Object.Instantiate(Resources.Load<Transform>("Health Globe"), position, Quaternion.identity)).GetComponent<HealthGlobeScript>();

    /// <summary>
    /// Each flask name is cached with whichever T was first used for it. That is why Flasks passes
    /// one fixed type per name.
    /// </summary>
    static GameObject Flask<T>(string name) where T : Component => Prefab(name, () =>
    {
        GameObject flask = Thing(name, Vector3.zero);
        // This is the one body built here that falls, since Body turns gravity off.
        Body(flask, 1f).useGravity = true;
        Box(flask, new Vector3(0.4f, 0.4f, 0.4f), false);
        flask.AddComponent<MeshRenderer>();
        Particles(flask, 0.5f, true);
        flask.AddComponent<T>();
        return flask;
    });

    // The thirteen flask pickups, in the order of FlaskController.Flask.
    public static List<GameObject> Flasks() => new List<GameObject>
    {
        Flask<AttackSpeedFlask>("Attack Speed Flask"),
        Flask<DamagePickupScript>("Damage Flask"),
        Flask<MovementSpeedFlask>("Movement Speed Flask"),
        Flask<MaximumHealthFlask>("Maximum Health Flask"),
        Flask<LifeRegenFlask>("Life Regen Flask"),
        Flask<LifestealFlask>("Lifesteal Flask"),
        Flask<ChainLightningFlaskScript>("Chain Lightning Flask"),
        Flask<FlameBreathFlaskScript>("Flame Breath Flask"),
        Flask<CriticalDamageFlaskScript>("Critical Damage Flask"),
        Flask<CriticalChanceFlaskScript>("Critical Chance Flask"),
        Flask<FireSwordFlaskScript>("Fire Sword Flask"),
        Flask<IceShardsFlaskScript>("Ice Shards Flask"),
        Flask<LightningRingFlask>("Lightning Ring Flask"),
    };

    static GameObject ChestBody(string name, Vector3 position)
    {
        // Shared by Chest and SpecialChest, so both get the Interactable tag, the mesh, looping
        // particles, one sound and the 1.5 s "ChestAnim" clip.
        GameObject chest = Thing(name, position);
        chest.tag = "Interactable";
        Box(chest, Vector3.one, false);
        Child(chest, "ChestMesh").AddComponent<MeshRenderer>();
        Particles(chest, 1f, true);
        Sound(chest, 1f);
        Clips(chest, ("ChestAnim", 1.5f, false));
        return chest;
    }

    public static Chest Chest(Vector3 position)
    {
        Chest chest = ChestBody("Chest", position).AddComponent<Chest>();
        // Each chest gets its own list, but after the first call both lists hold the same thirteen
        // cached flask templates.
        chest.flask = Flasks();
        return chest;
    }

    public static SpecialChest SpecialChest(Vector3 position)
    {
        SpecialChest chest = ChestBody("Special Chest", position).AddComponent<SpecialChest>();
        chest.flask = Flasks();
        return chest;
    }

    public static Barrel Barrel(Vector3 position)
    {
        GameObject thing = Thing("Barrel", position);
        thing.tag = "Enemy";
        thing.AddComponent<MeshRenderer>();
        Box(thing, new Vector3(0.8f, 1.2f, 0.8f), false);
        Sound(thing, 0.5f);
        // The debris and the spawned spider are cached prefabs. Every barrel shares them with the
        // other barrels, and the spider with the flocks.
        Barrel barrel = thing.AddComponent<Barrel>();
        barrel.Particle = Prefab("Barrel Debris", () =>
        {
            GameObject debris = Thing("Barrel Debris", Vector3.zero);
            Particles(debris, 0.5f, false);
            return debris;
        });
        barrel.Spawn = Spider().gameObject;
        return barrel;
    }

    public static FollowAndAttack MeleeEnemy(Vector3 position)
    {
        // Unlike spiders and mages, the melee enemy is built straight into the scene, with mass 10
        // and one sound source.
        GameObject enemy = Creature("Melee Enemy", position, "Mesh", 10f, 1);
        Clips(enemy, ("Attack", 0.5f, false), ("Spider_walk", 1f, true), ("Death", 1f, false), ("Idle", 1f, true));
        FollowAndAttack script = enemy.AddComponent<FollowAndAttack>();
        script.stunnedParticles = Stunned(enemy);
        return script;
    }

    public static Spider Spider() => Prefab("Spider", () =>
    {
        // Built once and then shared: barrels, the "Flock" flocks and the "Spiders" flocks all get
        // copies of this one template.
        GameObject spider = Creature("Spider", Vector3.zero, "Mesh", 1f, 2);
        Clips(spider, ("Idle", 1f, true), ("Run", 1f, true), ("Attack", 0.6f, false), ("Death", 1f, false));
        Spider script = spider.AddComponent<Spider>();
        script.safeDist = 0.4f;
        script.maxSpeed = 3f;
        script.attackDist = 1.5f;
        script.flockDist = 3f;
        script.attackSpeed = 2f;
        script.stunnedParticles = Stunned(spider);
        return spider;
    }).GetComponent<Spider>();

    // A flock prefab: its area wakes it when the player walks in.
    public static Flocking Flock(string name, int spiders) => Prefab(name, () =>
    {
        GameObject flock = Thing(name, Vector3.zero);
        flock.tag = "IgnoreProjectiles";
        // The flock's area is a 10 by 10 trigger, two units high, tagged IgnoreProjectiles.
        Box(flock, new Vector3(10, 2, 10), true);
        Flocking script = flock.AddComponent<Flocking>();
        script.AlignmentStrength = 1f;
        script.CohesionStrength = 1f;
        script.SeperationStrength = 1f;
        script.flockRadius = 3f;
        // The flock holds the cached spider's component, not a GameObject, and numSpawn takes the
        // count from the first call made under this name.
        script.ratPrefab = Spider();
        script.numSpawn = spiders;
        return flock;
    }).GetComponent<Flocking>();

    // The homing shot of a mage: "Necromancer", "FireMage" or "Ice Mage".
    static GameObject Arrow(string mage) => Prefab(mage + " Arrow", () =>
    {
        GameObject arrow = Thing(mage + " Arrow", Vector3.zero);
        // Only the exact strings "FireMage" and "Ice Mage" pick their own arrow script. Any other
        // name, "Necromancer" included, gets the plain ArrowScript.
        if (mage == "FireMage")
            arrow.AddComponent<FireArrow>();
        else if (mage == "Ice Mage")
            arrow.AddComponent<IceArrow>();
        else
            arrow.AddComponent<ArrowScript>();
        Body(arrow, 1f);
        Box(arrow, new Vector3(0.3f, 0.3f, 0.3f), true);
        arrow.AddComponent<MeshRenderer>();
        Particles(arrow, 0.3f, true);
        arrow.AddComponent<Light>();
        Sound(arrow, 0.5f);
        return arrow;
    });

    // A mage prefab: "Necromancer", "FireMage" or "Ice Mage".
    public static GameObject Mage(string name) => Prefab(name, () =>
    {
        // All three mage kinds use the same "necromancer" mesh child and mass 20. They differ only
        // in the flags and arrow set below.
        GameObject mage = Creature(name, Vector3.zero, "necromancer", 20f, 1);
        mage.rigidbody.drag = 1f;
        Clips(mage, ("Up", 0.5f, false), ("Death2", 1f, false), ("Magic Attack3", 4f, false),
            ("Walk", 1f, true), ("Idle2", 1f, true), ("Sits", 1f, true));
        MageScript script = mage.AddComponent<MageScript>();
        // For "Necromancer" both flags stay false.
        script.FireMage = name == "FireMage";
        script.IceMage = name == "Ice Mage";
        script.projectile = Arrow(name).transform;
        // One shoot effect is shared by all three mage prefabs.
        script.ShootEffect = Prefab("Mage Shoot Effect", () =>
        {
            GameObject effect = Thing("Mage Shoot Effect", Vector3.zero);
            Particles(effect, 0.5f, false);
            effect.AddComponent<Mage_Shoot_Destroy>();
            return effect;
        });
        script.attackRange = 8f;
        script.stunnedParticles = Stunned(mage);
        return mage;
    });

    public static Summoner Summoner(Vector3 position)
    {
        GameObject summoner = Creature("Summoner", position, "Body", 20f, 1);
        // Drag 1, the same as the mages.
        summoner.rigidbody.drag = 1f;
        Child(summoner, "rig");
        Clips(summoner, ("idle", 1f, true), ("attack1", 1f, false), ("combat_idle", 1f, true),
            ("walk", 1f, true), ("death", 1.9f, false), ("block_hit", 0.5f, false));
        Summoner script = summoner.AddComponent<Summoner>();
        // The summoner reuses the same cached prefabs as the hub and its spawners: the five-spider
        // "Flock" and the three mages.
        script.SpiderType = Flock("Flock", 5).gameObject;
        script.MageType = Mage("Necromancer");
        script.FireMageType = Mage("FireMage");
        script.IceMageType = Mage("Ice Mage");
        script.RessurectEffect = Prefab("Resurrect Effect", () =>
        {
            GameObject effect = Thing("Resurrect Effect", Vector3.zero);
            effect.AddComponent<LineRenderer>();
            effect.AddComponent<SummonEffect>();
            return effect;
        });
        script.stunnedParticles = Stunned(summoner);
        return script;
    }

    public static KeyFlameScript KeyFlame(Vector3 position, Transform destination)
    {
        // The flame sits one unit above the point it is given, and its light starts switched off.
        GameObject flame = Thing("Key Flame", position + Vector3.up);
        Box(flame, Vector3.one, true);
        flame.AddComponent<Light>().enabled = false;
        Sound(flame, 1f);
        KeyFlameScript script = flame.AddComponent<KeyFlameScript>();
        script.destination = destination;
        return script;
    }

    // A portal gate, sunk under the floor until it opens.
    public static Portal Portal(Vector3 position, Transform destination)
    {
        // The frame is sunk 3 units below the floor. The returned Portal sits on the child gate,
        // which is why Spawner reaches the frame through transform.parent.
        GameObject frame = Thing("Portal", position + new Vector3(0, -3, 0));
        GameObject gate = Child(frame, "Portal Gate");
        // The gate's trigger is centred on the gate itself rather than standing on it.
        Box(gate, new Vector3(2, 3, 2), true).center = Vector3.zero;
        Sound(gate, 1f);
        Portal portal = gate.AddComponent<Portal>();
        portal.destination = destination;
        // The area is its own root object at floor level, so it stays in place however the frame
        // is moved.
        portal.area = Thing("Portal Area", position);
        portal.area.AddComponent<Light>();
        portal.Particle = Effect("Portal Dust");
        return portal;
    }

    // A spawner of "Necromancer", "FireMage", "Ice Mage" or "Flock" waves on its platform, with its
    // aggro zone, effect, key flame and portal.
    public static Spawner Spawner(Vector3 position, string enemyType, Transform keyHole, Transform portalDestination)
    {
        GameObject platform = Thing("Spawner Platform", position);
        platform.AddComponent<MeshRenderer>();
        GameObject thing = Child(platform, "Spawner");
        thing.tag = "Enemy";
        Box(thing, new Vector3(1.5f, 3, 1.5f), false);
        Sound(thing, 1f);
        Sound(thing, 0.3f);
        Spawner spawner = thing.AddComponent<Spawner>();
        Child(thing, "BullSkull").AddComponent<MeshRenderer>();
        Child(thing, "Pillar").AddComponent<MeshRenderer>();
        GameObject effect = Child(thing, "SpawnerEffect", new Vector3(0, 3, 0));
        effect.AddComponent<Light>();
        effect.AddComponent<ScaleMe>();
        GameObject zone = Child(thing, "Aggro Zone");
        zone.tag = "IgnoreProjectiles";
        // The aggro zone is a 16 by 16 trigger, the same size as the boss's zone.
        Box(zone, new Vector3(16, 4, 16), true);
        zone.AddComponent<AggroTrigger>();
        // "Flock" spawners share the five-spider "Flock" prefab. Any other type name is passed to
        // Mage, so it should be one of the three mage names.
        spawner.enemyType = enemyType == "Flock" ? Flock("Flock", 5).gameObject : Mage(enemyType);
        // A separate three-spider template, cached under "Spiders", so it does not collide with
        // the five-spider "Flock" prefab.
        spawner.singleSpider = Flock("Spiders", 3).gameObject;
        spawner.Destroy_Particle = Effect("Spawner Destroy Particle");
        spawner.dead_platform_texture = Resources.Load<Texture2D>("whiteTexture");
        spawner.keyFlame = KeyFlame(position + new Vector3(3, 0, 0), keyHole).gameObject;
        // transform.parent.gameObject is the sunk frame Portal built, not the gate.
        spawner.portal = Portal(position + new Vector3(0, 0, 4), portalDestination).transform.parent.gameObject;
        return spawner;
    }

    public static BossDoor BossDoor(Vector3 position)
    {
        GameObject door = Thing("BossDoor", position);
        door.tag = "BossDoor";
        Box(door, new Vector3(12, 5, 1), false);
        Sound(door, 2f);
        Sound(door, 1f);
        BossDoor script = door.AddComponent<BossDoor>();
        script.numSpawnersTotal = 6;
        // Six holes, matching numSpawnersTotal and the six spawners Hub wires to them.
        script.holes = new GameObject[6];
        for (int i = 0; i < 6; i++)
            script.holes[i] = Child(door, "Key Hole " + (i + 1), new Vector3(-5 + 2 * i, 3, 0.6f));
        return script;
    }

    public static BossScript Boss(Vector3 position)
    {
        GameObject boss = Creature("Boss", position, "necromancer", 50f, 4);
        Clips(boss, ("Walk", 1f, true), ("Magic Attack3", 3f, false), ("Idle1", 1f, true),
            ("Magic Attack", 2f, false), ("Attack", 1f, false), ("Death1", 2f, false));
        GameObject staff = Child(boss, "boss_staff", new Vector3(0, 0, 1));
        // The staff's trigger starts disabled, so the staff has no collision until something
        // enables it.
        Box(staff, new Vector3(0.5f, 2, 1.5f), true).enabled = false;
        staff.AddComponent<BossStaffScript>();
        GameObject zone = Child(boss, "Boss Aggro Zone");
        zone.tag = "IgnoreProjectiles";
        Box(zone, new Vector3(16, 4, 16), true);
        zone.AddComponent<SetBossAggro>();
        BossScript script = boss.AddComponent<BossScript>();
        script.fireballCooldown = 4f;
        script.summonCooldown = 15f;
        script.projectile = Prefab("Boss Fireball", () =>
        {
            GameObject fireball = Thing("Boss Fireball", Vector3.zero);
            fireball.AddComponent<BossProjectileScript>();
            Body(fireball, 1f);
            Box(fireball, new Vector3(0.5f, 0.5f, 0.5f), true);
            fireball.AddComponent<MeshRenderer>();
            Particles(fireball, 0.3f, true);
            fireball.AddComponent<Light>();
            return fireball;
        });
        // The boss summons copies of the same cached Necromancer prefab the spawners use.
        script.enemyToSummon = Mage("Necromancer");
        script.Dust = Effect("Boss Dust");
        return script;
    }

    public static CartExit MinecartExit(Vector3 position)
    {
        GameObject cart = Thing("Minecart Exit", position);
        cart.tag = "Interactable";
        Box(cart, new Vector3(2, 1.5f, 3), false);
        CartExit exit = cart.AddComponent<CartExit>();
        // The rock door sits 3 units toward -z, which is north, of the cart.
        Child(cart, "Rock Door", new Vector3(0, 0, -3)).AddComponent<ExitRockDoor>();
        return exit;
    }

    public static SwitchScript Switch(Vector3 position, DoorOpeningScript door)
    {
        GameObject thing = Thing("Switch", position);
        thing.tag = "Interactable";
        Box(thing, new Vector3(0.5f, 1, 0.5f), false);
        SwitchScript script = thing.AddComponent<SwitchScript>();
        // The switch stores the door's GameObject, not the DoorOpeningScript, so the door must be
        // built first.
        script.DoorForThisSwitch = door.gameObject;
        return script;
    }

    public static DoorOpeningScript Door(Vector3 position)
    {
        GameObject door = Thing("Door", position);
        Box(door, new Vector3(3, 3, 0.5f), false);
        Sound(door, 1f);
        DoorOpeningScript script = door.AddComponent<DoorOpeningScript>();
        // These two clips are only stored in script fields. They are not attached to an
        // AudioSource; the door's own source plays the clip named "Door".
        script.DoorMiddleSound = Clip("Door Middle", 2f);
        script.DoorLockSound = Clip("Door Lock", 0.5f);
        script.Particle = Effect("Door Dust");
        return script;
    }

    public static LavaFloor Lava(Vector3 position)
    {
        GameObject lava = Thing("Lava", position);
        lava.tag = "IgnoreProjectiles";
        // Lava and the ice zone below are thin triggers tagged IgnoreProjectiles.
        Box(lava, new Vector3(3, 0.5f, 3), true);
        return lava.AddComponent<LavaFloor>();
    }

    public static IceSlideZone IceZone(Vector3 position)
    {
        GameObject ice = Thing("Ice Zone", position);
        ice.tag = "IgnoreProjectiles";
        Box(ice, new Vector3(4, 0.5f, 4), true);
        return ice.AddComponent<IceSlideZone>();
    }

    public static ElectricLightScript ElectricLight(Vector3 position)
    {
        // The light hangs 3 units above the given point, and the lightning ball below sits 2 units
        // above its point.
        GameObject light = Thing("Electric Light", position + new Vector3(0, 3, 0));
        light.AddComponent<Light>();
        ElectricLightScript script = light.AddComponent<ElectricLightScript>();
        script.m_Intensity = 2f;
        return script;
    }

    public static LightningBallScript LightningBall(Vector3 position)
    {
        GameObject ball = Thing("Lightning Ball", position + new Vector3(0, 2, 0));
        ball.AddComponent<LineRenderer>();
        ball.AddComponent<LightningBolt>();
        return ball.AddComponent<LightningBallScript>();
    }

    public static FadeScript FadeCamera()
    {
        // The camera stands 10 toward +z and 1 up from the origin, looking along (0, 0, -1), which
        // is north, back toward the origin.
        GameObject camera = Thing("Main Camera", new Vector3(0, 1, 10));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, -1));
        FadeScript fade = camera.AddComponent<FadeScript>();
        fade.fadeOutTexture = Resources.Load<Texture2D>("whiteTexture");
        return fade;
    }

    /// <summary>
    /// Uses a fixed world point rather than At.
    /// </summary>
    public static CartMovement IntroCart() => Thing("Cart", new Vector3(40, 14.2f, 6)).AddComponent<CartMovement>();

    public static GameOver GameOverSign(bool quit)
    {
        // The Replay sign sits 2 units above the Quit sign, which is at the origin.
        GameObject sign = Thing(quit ? "Quit" : "Replay", new Vector3(0, quit ? 0 : 2, 0));
        Particles(sign, 0.5f, true);
        GameOver script = sign.AddComponent<GameOver>();
        script.isQuit = quit;
        return script;
    }
}
