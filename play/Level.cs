/*
 * Creates the templates first (one particle effect, the coin pop, three bullet kinds and three
 * enemy kinds), wires them together and moves them into prefabs. It then builds the live objects,
 * whose script fields point at those templates or at each other. Of the three boss phases only
 * BossPhase1 starts active, and its Animator's Phase2 state switches on phase 2. All phases share
 * one health bar and one transition object.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Builds the boss level as Unity's scene would hold it, with the names, tags and layers that the
// scripts look up; art and sound are blank placeholders.
public static class Level
{
    /// <summary>
    /// Maps a template's name, such as "Enemy2", to the template, and the host's spawn command
    /// looks names up here. The templates are out of the scene, so they get no updates and no
    /// contacts.
    /// </summary>
    public static Dictionary<string, GameObject> prefabs = new();

    public static void Build()
    {
        Engine.Reset();

        var particles = new GameObject("Particles");
        particles.AddComponent<PlayerParticleDestroy>().ps = particles.AddComponent<ParticleSystem>();
        var coinPop = new GameObject("CoinPop");
        coinPop.AddComponent<CoinPop>().coinPopText = coinPop.AddComponent<TextMeshPro>();
        // The player's bullet is a solid body tagged "Bullet". Enemy and boss bullets are triggers
        // tagged "DestroyBullet", so their contacts raise OnTriggerEnter2D rather than
        // OnCollisionEnter2D.
        var bullet = Body("Bullet", 0.15f, false, "Bullet");
        var enemyBullet = Body("EnemyBullet", 0.15f, true, "DestroyBullet");
        enemyBullet.AddComponent<EnemyBullet>().destroyFX = particles;
        var bossBullet = Body("BossBullet", 0.2f, true, "DestroyBullet");
        bossBullet.AddComponent<BossBullet>().destroyFX = particles;

        GameObject Enemy(string name, bool trigger, string tag = "DestroyBullet")
        {
            var enemy = Body(name, 0.5f, trigger, tag);
            var script = enemy.AddComponent<Enemy>();
            script.deathParticles = particles;
            script.coinPop = coinPop;
            return enemy;
        }
        var enemy1 = Enemy("Enemy1", false);
        var enemy2 = Enemy("Enemy2", false);
        var shootLR = enemy2.AddComponent<EnemyShoot>();
        shootLR.canShootLR = true;
        shootLR.bullet = enemyBullet;
        shootLR.gunTip1 = Obj("gunTip1", 1, 0, enemy2, 90).transform;
        shootLR.gunTip2 = Obj("gunTip2", -1, 0, enemy2, -90).transform;
        var enemy3 = Enemy("Enemy3", true, "Untagged");
        var explode = enemy3.AddComponent<EnemyShoot>();
        explode.canExplode = true;
        // 1 << 9 (512) selects only layer 9, which is the layer the player is given below.
        explode.playerMask = 1 << 9;
        // Templates are registered only once fully wired, so each whole tree, gun tips included,
        // leaves the scene. Instantiate retargets only references inside the copied tree, so a
        // cloned Enemy2 still fires this enemyBullet template.
        foreach (var prefab in new[] { particles, coinPop, bullet, enemyBullet, bossBullet, enemy1, enemy2, enemy3 })
        {
            prefabs[prefab.name] = Engine.Prefab(prefab);
        }

        var gameManagement = Obj("GameManagement", 0, 0);
        gameManagement.AddComponent<AudioSource>().clip = Clip("Shot", 0.3f);
        var game = gameManagement.AddComponent<GameManagement>();
        game.enemy1 = enemy1;
        game.enemy2 = enemy2;
        // The spawn points sit at left (-17, 0), right (17, 0) and top (0, 17), and SpawnWait
        // picks one of them at random.
        game.spawnPoints = new[] { Obj("SpawnPoint", -17, 0, gameManagement).transform, Obj("SpawnPoint", 17, 0, gameManagement).transform, Obj("SpawnPoint", 0, 17, gameManagement).transform };

        var soundManager = Obj("SoundManager", 0, 0);
        soundManager.AddComponent<AudioSource>();
        var sounds = soundManager.AddComponent<SoundManager>();
        sounds.shootSound = Clip("Shoot");
        sounds.bulletExplodeSound = Clip("BulletExplode");
        sounds.die1Sound = Clip("Die1");
        sounds.die2Sound = Clip("Die2");
        sounds.die3Sound = Clip("Die3");
        sounds.gameOverSound = Clip("GameOver");

        var cameraParent = Obj("CameraParent", 0, 0);
        cameraParent.AddComponent<CameraShake>();
        var idle = new AnimatorState { name = "Idle" };
        // Idle is entered first and has length 0, so each frame it checks the triggers "1" to "3"
        // and "a" to "c". Each trigger leads to a 0.3-second Shake state that returns to Idle.
        var shakes = cameraParent.AddComponent<Animator>().states;
        shakes.Add(idle);
        foreach (var trigger in new[] { "1", "2", "3", "a", "b", "c" })
        {
            idle.transitions.Add((trigger, "Shake" + trigger));
            shakes.Add(new AnimatorState { name = "Shake" + trigger, length = 0.3f, next = "Idle" });
        }
        var mainCamera = Obj("Main Camera", 0, 0, cameraParent);
        // Camera.main finds the camera by this tag. At the origin it maps world (0, 0) to screen
        // (800, 450) and world (0, 10) to (800, 900).
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();

        var player = Body("Player", 0.5f, false, "Player");
        player.layer = 9;
        player.transform.position = new Vector3(0, -8);
        var ship = player.AddComponent<Player>();
        ship.bulletPrefab = bullet;
        ship.deathParticles = particles.GetComponent<ParticleSystem>();
        ship.gun1 = Obj("gun1", 0, 0, player);
        ship.gun1Tip = Obj("gun1Tip", 0, 1, ship.gun1).transform;
        ship.gun2 = Obj("gun2", 0, 0, player);
        ship.gun2Tip1 = Obj("gun2Tip1", -0.3f, 1, ship.gun2).transform;
        ship.gun2Tip2 = Obj("gun2Tip2", 0.3f, 1, ship.gun2).transform;
        ship.gun3 = Obj("gun3", 0, 0, player);
        ship.gun3Tip1 = Obj("gun3Tip1", -0.4f, 1, ship.gun3, 15).transform;
        ship.gun3Tip2 = Obj("gun3Tip2", 0, 1.1f, ship.gun3).transform;
        ship.gun3Tip3 = Obj("gun3Tip3", 0.4f, 1, ship.gun3, -15).transform;
        ship.gameOverScreen = Obj("GameOverScreen", 0, 0);
        ship.gameOverScreen.SetActive(false);
        ship.ScoreUIAnimator = Obj("ScoreUI", 0, 0).AddComponent<Animator>();

        var healthBar = Obj("BossHealthBar", 0, 0);
        var hp = healthBar.AddComponent<BossHP>();
        hp.hpSlider = healthBar.AddComponent<Slider>();
        var transition = Obj("Transition", 0, 0);
        transition.SetActive(false);

        // Phase3 is built before phase 2 because each turret stores it. It starts inactive, so it
        // gets no Awake or Update until something activates it.
        var phase3 = Obj("Phase3", 0, 8, null, 180);
        phase3.layer = 10;
        phase3.AddComponent<Collider2D>().radius = 1.5f;
        var final = phase3.AddComponent<Phase3>();
        final.introParticles = final.deathParticles = particles;
        final.hpScript = hp;
        final.transition = transition;
        var invincible = new AnimatorState { name = "Phase3" };
        invincible.transitions.Add(("phase3_5", "Phase3_5"));
        // Phase3 waits, checked every frame since its length is 0, for trigger or bool "phase3_5".
        // It then enters Phase3_5, which calls its behaviour's OnStateEnter and never leaves.
        phase3.AddComponent<Animator>().states.AddRange(new[] { invincible, new AnimatorState { name = "Phase3_5", behaviours = new[] { new Phase3_5() } } });
        phase3.SetActive(false);

        var phase2 = Obj("Phase2", 0, 0);
        for (int i = 1; i <= 4; i++)
        {
            // x alternates with i and y drops after the first two, giving Turret1 (-8, 4), Turret2
            // (8, 4), Turret3 (-8, -2) and Turret4 (8, -2).
            var turret = Obj("Turret" + i, i % 2 == 0 ? 8 : -8, i <= 2 ? 4 : -2, phase2);
            var gun = turret.AddComponent<Turret>();
            gun.bullet = bossBullet;
            gun.gunTip = Obj("gunTip", 0, 1, turret).transform;
            gun.spawnParticles = gun.overheatParticles = gun.deathParticles = particles;
            gun.phase3 = phase3;
            gun.transition = transition;
            gun.hpScript = hp;
        }
        phase2.SetActive(false);

        var boss = Obj("BossPhase1", 0, 8, null, 180);
        boss.layer = 10;
        boss.AddComponent<Collider2D>().radius = 1.5f;
        var phase1 = boss.AddComponent<BossPhase1>();
        phase1.bullet = bossBullet;
        // Local (0, 1.8) under the boss's 180-degree turn lands at world (0, 6.2), on the side
        // facing the player.
        phase1.gunTip = Obj("gunTip", 0, 1.8f, boss).transform;
        phase1.hpScript = hp;
        phase1.ParticleFX = particles;
        phase1.transition = transition;
        phase1.animator = boss.AddComponent<Animator>();
        // After its 1 second, Shoot checks phase2, clockwise and antiClockwise in that order, so
        // phase2 wins when several are set. With none set it has no next state, so it stays.
        var firing = new AnimatorState { name = "Shoot", length = 1, behaviours = new StateMachineBehaviour[] { new ShootPhase1(), new Rotation() } };
        firing.transitions.AddRange(new[] { ("phase2", "Phase2"), ("clockwise", "Clockwise"), ("antiClockwise", "AntiClockwise") });
        // The turn states rotate the boss on entry and re-enter Shoot after 0.5 s, which reruns
        // its behaviours. Phase2 activates phase 2, and a second later Gone hides the boss.
        phase1.animator.states.AddRange(new[]
        {
            new AnimatorState { name = "Intro", length = 3, next = "Shoot" },
            firing,
            Turn("Clockwise", boss, -20),
            Turn("AntiClockwise", boss, 20),
            new AnimatorState { name = "Phase2", length = 1, next = "Gone", onEnter = () => phase2.SetActive(true) },
            new AnimatorState { name = "Gone", onEnter = () => boss.SetActive(false) },
        });

        for (int i = 0; i < 32; i++)
        {
            // Places 32 walls 11.25 degrees apart on radius 22. Neighbours are about 4.3 units
            // apart, so their 2.5-radius circles overlap and leave no gap.
            var wall = Obj("Wall", 22 * MathF.Cos(i * MathF.PI / 16), 22 * MathF.Sin(i * MathF.PI / 16));
            wall.layer = 8;
            wall.AddComponent<Collider2D>().radius = 2.5f;
        }
    }

    static GameObject Obj(string name, float x, float y, GameObject parent = null, float angle = 0)
    {
        var o = new GameObject(name);
        o.transform.parent = parent?.transform;
        o.transform.localPosition = new Vector3(x, y);
        o.transform.localRotation = Quaternion.Euler(0, 0, angle);
        return o;
    }

    static GameObject Body(string name, float radius, bool trigger, string tag)
    {
        // Physics tests only pairs in which at least one collider has a Rigidbody2D, so walls and
        // boss colliders can be touched only by bodies like these.
        var o = new GameObject(name) { tag = tag };
        o.AddComponent<Rigidbody2D>();
        var collider = o.AddComponent<Collider2D>();
        collider.radius = radius;
        collider.isTrigger = trigger;
        return o;
    }

    static AudioClip Clip(string name, float length = 0.5f) => new() { name = name, length = length };

    /// <summary>
    /// Multiplying on the right turns the boss about its own z axis, so from 180 degrees Clockwise
    /// leaves it at 160 and AntiClockwise at 200.
    /// </summary>
    static AnimatorState Turn(string name, GameObject boss, float degrees) => new()
    {
        name = name,
        length = 0.5f,
        next = "Shoot",
        onEnter = () => boss.transform.rotation = boss.transform.rotation * Quaternion.Euler(0, 0, degrees),
    };
}
