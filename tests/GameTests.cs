/*
 * Drives the built level frame by frame as a player would, and checks both the live objects and
 * the text log the engine writes. Every test starts with Fresh, which rebuilds the scene, installs
 * a new log writer and zeroes the saved coin and gun prefs, so Count only sees lines written since
 * that call. Run and Await step frames until Time.realtimeSinceStartup passes a deadline, while
 * Aim, Spawn and the static Input fields stand in for the player and for new prefabs. ToPhase2
 * chains these to reach the turret phase, which the later boss tests start from.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the level as the play program does, then drives it as an input script would.
public class GameTests
{
    /// <summary>
    /// Holds only what was logged since the last Fresh; a test that calls Fresh twice counts only
    /// lines from the second build.
    /// </summary>
    StringWriter log;
    /// <summary>
    /// Unity's bool conversion makes player false once it is destroyed, which is how the tests
    /// check the ship's death.
    /// </summary>
    GameObject player;
    Player ship;
    GameManagement game;
    BossHP hp;

    // The boss is taken out, so that it neither holds nor shoots the ship, unless the test needs it.
    void Fresh(bool boss = false)
    {
        Level.Build();
        // The writer is swapped after Level.Build, so lines written while building never reach
        // Count.
        Engine.Log = log = new StringWriter();
        // Without this, coins or gun upgrades saved by an earlier test would change bullet counts
        // here.
        foreach (var key in new[] { "Coins", "DoubleGuns", "TripleGuns" }) PlayerPrefs.SetInt(key, 0);
        if (!boss) GameObject.Find("BossPhase1").SetActive(false);
        player = GameObject.Find("Player");
        ship = player.GetComponent<Player>();
        game = GameObject.Find("GameManagement").GetComponent<GameManagement>();
        hp = GameObject.Find("BossHealthBar").GetComponent<BossHP>();
        // One frame runs before the test sets any input.
        Engine.Step();
    }

    // Phase 2 on a ship that boss and turret bullets cannot kill (layer 8).
    void ToPhase2()
    {
        Fresh(boss: true);
        player.layer = 8;
        // 3.5 s passes the boss's opening hold, which the boss test shows ends between 2.9 and 3.1
        // s.
        Run(3.5f);
        hp.currentHP = 130;
        Engine.Step();
        Await("Turret1");
    }

    // Steps frames until the named object is in the scene, for 30 seconds at the most.
    static void Await(string name)
    {
        // On timeout it returns without failing, and the caller's next assertion reports the
        // missing object.
        for (float end = Time.realtimeSinceStartup + 30; !GameObject.Find(name) && Time.realtimeSinceStartup < end;) Engine.Step();
    }

    static void Run(float seconds)
    {
        // The last frame can overshoot the deadline by up to one frame, so assertions use ranges
        // or margins such as 3.9 s and 4.1 s around a four-second fuse.
        for (float end = Time.realtimeSinceStartup + seconds; Time.realtimeSinceStartup < end;) Engine.Step();
    }

    /// <summary>
    /// The world point goes through the main camera into screen space, so the cursor can be placed
    /// in world units.
    /// </summary>
    static void Aim(float x, float y) => Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, y));

    static GameObject Spawn(string prefab, float x, float y, bool still = false)
    {
        var o = Object.Instantiate(Level.prefabs[prefab], new Vector3(x, y), Quaternion.identity);
        // Only for prefabs that carry an Enemy component; it pins the enemy at its spawn point.
        if (still) o.GetComponent<Enemy>().moveSpeed = 0;
        return o;
    }

    /// <summary>
    /// Multiline makes ^ and $ match at each log line, so "trigger [123]$" counts only lines ending
    /// in 1, 2 or 3.
    /// </summary>
    int Count(string pattern) => Regex.Matches(log.ToString(), pattern, RegexOptions.Multiline).Count;

    [Fact]
    public void ShipMovesTurnsToTheCursorAndStops()
    {
        Fresh();
        Aim(0, 10);
        Input.axes["Horizontal"] = 1;
        Run(1);
        Assert.InRange(player.transform.position.x, 17f, 19f);
        // The ship starts at (0, -8), the spot where other tests spawn bullets to hit it. After a
        // second at about 18 units/s it sits near (18, -8), so the cursor at (0, 10) lies along
        // (-18, 18), which normalizes to (-0.707, 0.707).
        Assert.InRange(player.transform.up.x, -0.75f, -0.65f);
        Assert.InRange(player.transform.up.y, 0.65f, 0.75f);
        ship.disableMoving = true;
        float x = player.transform.position.x;
        Run(0.5f);
        Assert.Equal(x, player.transform.position.x);
        ship.disableMoving = false;
        // Victory alone freezes the ship, even with disableMoving cleared.
        game.gameOverVictory = true;
        Engine.Step();
        x = player.transform.position.x;
        Run(0.5f);
        Assert.Equal(x, player.transform.position.x);
    }

    [Fact]
    public void ShipFiresOncePerCooldownWhileTheButtonIsHeld()
    {
        Fresh();
        Input.leftButton = true;
        Run(2.25f);
        // Five shots in 2.25 s fits one shot at once and then one per half second: at 0, 0.5, 1.0,
        // 1.5 and 2.0 s.
        Assert.Equal(5, Count(@"Instantiate Bullet\("));
        Assert.Equal(5, Count("sound Shoot"));
        ship.disableShooting = true;
        Run(1);
        Assert.False(ship.gun1.activeSelf);
        // After victory no shot fires, even with shooting enabled again, so the count stays at
        // five.
        game.gameOverVictory = true;
        ship.disableShooting = false;
        Run(1);
        Assert.Equal(5, Count(@"Instantiate Bullet\("));
    }

    [Fact]
    public void SavedDoubleAndTripleGunsChooseHowManyBulletsAShotFires()
    {
        // Each tuple is saved double guns, saved triple guns and expected bullets; with both
        // saved, three bullets fire.
        foreach (var (doubleGuns, tripleGuns, perShot) in new[] { (1, 0, 2), (0, 1, 3), (1, 1, 3) })
        {
            Fresh();
            PlayerPrefs.SetInt("DoubleGuns", doubleGuns);
            PlayerPrefs.SetInt("TripleGuns", tripleGuns);
            Input.leftButton = true;
            // 0.3 s is shorter than the cooldown, so exactly one shot is counted.
            Run(0.3f);
            Assert.Equal(perShot, Count(@"Instantiate Bullet\("));
        }
    }

    [Fact]
    public void ShipDiesWhenHit()
    {
        Fresh();
        Spawn("EnemyBullet", 0, -8);
        Run(0.1f);
        Assert.False(player);
        Assert.True(ship.gameOverScreen.activeSelf);
        // The bullet lands on the ship's start point, and two particle effects spawn there.
        Assert.Equal(2, Count(@"Instantiate Particles\(Clone\) at \(0.00, -8.00\)"));
        Assert.Equal(1, Count("ScoreUI trigger GameOver"));
        Assert.Equal(1, Count("CameraParent trigger [123]$"));
        Assert.Equal(1, Count("sound GameOver"));
    }

    [Fact]
    public void ShipSurvivesOnLayer8AndAfterVictoryButNotALaser()
    {
        Fresh();
        player.layer = 8;
        Spawn("EnemyBullet", 0, -8);
        Run(0.1f);
        Assert.True(player);
        player.layer = 9;
        game.gameOverVictory = true;
        // After victory KillPlayer leaves the ship alive.
        ship.KillPlayer();
        Run(0.1f);
        Assert.True(player);
        game.gameOverVictory = false;
        // A bare trigger collider tagged "Laser" is enough to kill the ship, even on layer 9.
        var laser = new GameObject("Laser") { tag = "Laser" };
        laser.AddComponent<Collider2D>().isTrigger = true;
        laser.transform.position = player.transform.position;
        Run(0.1f);
        Assert.False(player);
    }

    [Fact]
    public void EscapePausesAndResumes()
    {
        Fresh();
        Input.axes["Horizontal"] = 1;
        Input.leftButton = true;
        Input.keysDown.Add(KeyCode.Escape);
        Engine.Step();
        Assert.True(game.isPaused);
        // With timeScale at zero, held movement and fire input change nothing for the whole second
        // that follows.
        Assert.Equal(0, Time.timeScale);
        float x = player.transform.position.x;
        Run(1);
        Assert.Equal(x, player.transform.position.x);
        Assert.Equal(0, Count(@"Instantiate Bullet\("));
        // A second Escape press toggles the pause off again.
        Input.keysDown.Add(KeyCode.Escape);
        Run(1);
        Assert.False(game.isPaused);
        Assert.True(player.transform.position.x > x);
        Assert.True(Count(@"Instantiate Bullet\(") > 0);
    }

    [Fact]
    public void EnemyChasesTheShipAndDiesWhenShot()
    {
        Fresh();
        var enemy = Spawn("Enemy1", 0, 2);
        Run(0.5f);
        // Starting at (0, 2) and chasing the ship at (0, -8), the enemy covers 2 to 4 units in
        // half a second.
        Assert.InRange(enemy.transform.position.y, -2f, 0f);
        Aim(0, 10);
        Input.leftButton = true;
        Run(0.5f);
        Assert.False(enemy);
        Assert.Equal(1, game.enemiesKilled);
        Assert.Equal(1, Count(@"Instantiate CoinPop\(Clone\)"));
        // Exactly one of Die1, Die2 or Die3 plays per kill, and the camera gets one enemy trigger
        // (a, b or c).
        Assert.Equal(1, Count("sound Die[123]"));
        Assert.Equal(1, Count("CameraParent trigger [abc]$"));
        Assert.Equal(1, Count(@"Instantiate Particles\(Clone\)"));
    }

    [Fact]
    public void CoinPopShowsItsCoinsAndSavesThemHalfASecondLater()
    {
        Fresh();
        PlayerPrefs.SetInt("Coins", 10);
        var pop = Spawn("CoinPop", 0, 0);
        pop.GetComponent<CoinPop>().howManyCoins = 3;
        Run(0.4f);
        Assert.Equal(1, Count(@"CoinPop\(Clone\) text \$ 3"));
        // The text shows within 0.4 s but the coins are saved only between 0.4 and 0.6 s, which
        // takes the total from 10 to 13.
        Assert.Equal(10, PlayerPrefs.GetInt("Coins"));
        Run(0.2f);
        Assert.Equal(13, PlayerPrefs.GetInt("Coins"));
        Run(1);
        Assert.False(pop);
    }

    [Fact]
    public void PurpleEnemyFiresFromEachGunTipASecondApart()
    {
        Fresh();
        Spawn("Enemy2", 0, 0, still: true);
        Run(2.1f);
        // Log lines start with the time to two decimals, so the first shot lands between 2.00 and
        // 2.99 s from the right gun tip at (1, 0) and the next a second later from the left tip at
        // (-1, 0).
        Assert.Equal(1, Count(@"^2\.\d\d Instantiate EnemyBullet\(Clone\) at \(1.00, 0.00\)"));
        Assert.Equal(1, Count("sound Shot"));
        Run(1);
        Assert.Equal(1, Count(@"^3\.\d\d Instantiate EnemyBullet\(Clone\) at \(-1.00, 0.00\)"));
    }

    [Fact]
    public void EnemyBulletKillsEnemy2WithoutCoinPassesEnemy1AndBurstsOnBullets()
    {
        Fresh();
        var purple = Spawn("Enemy2", 5, 5, still: true);
        var red = Spawn("Enemy1", -5, 5, still: true);
        // The enemies get a short run before the bullets arrive.
        Run(0.1f);
        var hit = Spawn("EnemyBullet", 5, 5);
        var pass = Spawn("EnemyBullet", -5, 5);
        Run(0.1f);
        Assert.False(purple);
        Assert.False(hit);
        Assert.Equal(1, game.enemiesKilled);
        // The enemy-bullet kill still counts in enemiesKilled, but it drops no coins.
        Assert.Equal(0, Count("Instantiate CoinPop"));
        Assert.True(red);
        Assert.True(pass);
        // A ship bullet on the same spot bursts the enemy bullet that passed through the red
        // enemy.
        Spawn("Bullet", -5, 5);
        Run(0.1f);
        Assert.False(pass);
    }

    [Fact]
    public void GreenEnemyExplodesAfterFourSecondsKillingTheShipNearby()
    {
        Fresh();
        // Three units from the ship at (0, -8), inside the blast; the fuse ends between 3.9 and
        // 4.1 s.
        var green = Spawn("Enemy3", 3, -8, still: true);
        Run(3.9f);
        Assert.True(player);
        Run(0.2f);
        Assert.False(player);
        Assert.False(green);
    }

    [Fact]
    public void GreenEnemySparesAFarShipExplodesOnTouchAndDropsCoinsWhenShot()
    {
        Fresh();
        // Five units away, outside the blast, so it explodes without killing the ship.
        var far = Spawn("Enemy3", 5, -8, still: true);
        Run(4.2f);
        Assert.False(far);
        Assert.True(player);
        // Not pinned, so it reaches the ship and explodes on touch well before its fuse.
        Spawn("Enemy3", 3, -8);
        Run(0.5f);
        Assert.False(player);

        // A second build gives the shot-enemy check a clean scene and log.
        Fresh();
        Spawn("Enemy3", 5, 5, still: true);
        Run(0.1f);
        Spawn("Bullet", 5, 5);
        Run(0.1f);
        Assert.InRange(GameObject.Find("CoinPop(Clone)").GetComponent<CoinPop>().howManyCoins, 1, 5);
    }

    [Fact]
    public void WavesSpawnByTheirFlagsEverySpawnSpeedSeconds()
    {
        Fresh();
        game.spawnSpeed = 1;
        game.doEnemiesSpawn = game.doesEnemy1Spawn = true;
        // SpawnLoop is started by hand here. Two waves in 2.1 s at a one-second spawnSpeed fits
        // the first wave coming one interval after the start.
        game.SpawnLoop();
        Run(2.1f);
        Assert.Equal(2, Count(@"Instantiate Enemy1\("));
        Assert.Equal(0, Count(@"Instantiate Enemy2\("));
        // The flags are read at each wave, so turning Enemy2 on adds one per wave from the next
        // wave on.
        game.doesEnemy2Spawn = true;
        Run(1);
        Assert.Equal(3, Count(@"Instantiate Enemy1\("));
        Assert.Equal(1, Count(@"Instantiate Enemy2\("));
        game.doEnemiesSpawn = false;
        Run(2);
        Assert.Equal(3, Count(@"Instantiate Enemy1\("));
    }

    [Fact]
    public void KillsAfterVictoryOrTheShipsDeathAreNotCounted()
    {
        Fresh();
        var enemy = Spawn("Enemy1", 10, 0, still: true);
        Run(0.1f);
        // Victory destroys the standing enemy but does not count it.
        game.gameOverVictory = true;
        Run(0.1f);
        Assert.False(enemy);
        game.gameOverVictory = false;
        // With the ship dead, a direct KillEnemy is not counted either.
        ship.gameOverDie = true;
        enemy = Spawn("Enemy1", 10, 0, still: true);
        Run(0.1f);
        enemy.GetComponent<Enemy>().KillEnemy();
        Assert.Equal(0, game.enemiesKilled);
    }

    [Fact]
    public void BossHoldsTheShipThenFiresAStreamTurnsAndLosesOneHPABullet()
    {
        Fresh(boss: true);
        player.layer = 8;
        Run(2.9f);
        // Layer 8 keeps the boss stream from killing the ship; until about three seconds the boss
        // holds it.
        Assert.True(ship.disableMoving && ship.disableShooting);
        Run(0.2f);
        Assert.False(ship.disableMoving || ship.disableShooting);
        int before = Count(@"Instantiate BossBullet\(");
        Run(1);
        // 14 to 17 boss bullets a second make the stream, and the boss triggers one turn
        // direction.
        Assert.InRange(Count(@"Instantiate BossBullet\(") - before, 14, 17);
        Assert.Equal(1, Count("BossPhase1 trigger (clockwise|antiClockwise)"));
        // (0, 8) is where the boss sits; one ship bullet takes HP from 200 to 199 and updates the
        // bar.
        Spawn("Bullet", 0, 8);
        Run(0.1f);
        Assert.Equal(199, hp.currentHP);
        Assert.Equal(1, Count("BossHealthBar value 199"));
    }

    [Fact]
    public void Phase1_5AtHP180ShakesAndStartsEnemy1Waves()
    {
        Fresh(boss: true);
        player.layer = 8;
        Run(3.5f);
        hp.currentHP = 180;
        Run(0.1f);
        // Dropping to 180 shows the Transition object and shakes the camera once, and an Enemy1
        // wave follows within 3.2 s.
        Assert.Equal(1, Count("SetActive Transition True"));
        Assert.Equal(1, Count("CameraParent trigger [123]$"));
        Run(3.2f);
        Assert.Equal(1, Count(@"Instantiate Enemy1\("));
    }

    [Fact]
    public void BossThresholdsRunOnceEachEvenWhenPassedTogether()
    {
        Fresh(boss: true);
        player.layer = 8;
        Run(3.5f);
        // Jumping from 200 to 130 passes 180 and 130 in one step: each gives one shake, for two in
        // all, and 120 adds none.
        hp.currentHP = 130;
        Run(0.5f);
        hp.currentHP = 120;
        Run(0.5f);
        Assert.Equal(2, Count("CameraParent trigger [123]$"));
        // Phase 2 stops the waves that phase 1.5 started.
        Assert.False(game.doEnemiesSpawn);
    }

    [Fact]
    public void Phase2StopsWavesKillsEnemiesSilencesBothGunsAndBringsTurrets()
    {
        Fresh(boss: true);
        player.layer = 8;
        Run(3.5f);
        var enemy = Spawn("Enemy1", 10, 0, still: true);
        hp.currentHP = 130;
        // A slow frame runs five physics steps before the enemy is destroyed.
        Engine.frameTime = 0.1f;
        Engine.Step();
        Engine.frameTime = 1f / 60;
        // The enemy killed by the phase change counts toward enemiesKilled.
        Assert.Equal(1, game.enemiesKilled);
        Input.leftButton = true;
        int bossBullets = Count(@"Instantiate BossBullet\(");
        int bullets = Count(@"Instantiate Bullet\(");
        Run(2);
        Assert.False(enemy);
        Assert.False(game.doEnemiesSpawn);
        Assert.Equal(bossBullets, Count(@"Instantiate BossBullet\("));
        // Neither boss nor ship fires for two seconds, even with the button held.
        Assert.Equal(bullets, Count(@"Instantiate Bullet\("));
        Assert.True(GameObject.Find("Turret4"));
        Assert.False(GameObject.Find("BossPhase1"));
    }

    [Fact]
    public void TurretsAimFireOverheatAndDieThenPhase3Starts()
    {
        ToPhase2();
        var turret = GameObject.Find("Turret1").transform;
        int before = Count(@"Instantiate BossBullet\(");
        Run(3.5f);
        var toShip = player.transform.position - turret.position;
        toShip.Normalize();
        // After 3.5 s Turret1's up vector points at the ship to within 0.05.
        Assert.InRange((turret.up - toShip).magnitude, 0, 0.05f);
        // Four boss bullets in 3.5 s, then four more in the next 0.9 s.
        Assert.Equal(4, Count(@"Instantiate BossBullet\(") - before);
        Run(0.9f);
        Assert.Equal(8, Count(@"Instantiate BossBullet\(") - before);
        // (-8, 4) is Turret1's position, so these particles mark its effects.
        const string turret1Particles = @"Instantiate Particles\(Clone\) at \(-8.00, 4.00\)";
        Run(10.5f);
        Assert.Equal(1, Count(turret1Particles));
        Run(0.2f);
        // Its second burst comes between 14.9 and 15.1 s, and a third by 21.1 s.
        Assert.Equal(2, Count(turret1Particles));
        Run(6);
        Assert.Equal(3, Count(turret1Particles));
        // After the turrets, HP is 100, shooting is back on and Phase3 is in the scene.
        Assert.Equal(100, hp.currentHP);
        Assert.False(GameObject.Find("Turret2"));
        Assert.False(ship.disableShooting);
        Assert.True(GameObject.Find("Phase3"));
    }

    [Fact]
    public void Phase3IsHitOnlyAfterItsIntroThenTurnsInvincibleUntilVictory()
    {
        ToPhase2();
        Await("Phase3");
        Spawn("Bullet", 0, 8);
        // A bullet in the first 8.4 s of Phase3 does no damage; one after 8.6 s takes one HP.
        Run(8.4f);
        Assert.Equal(100, hp.currentHP);
        Run(0.2f);
        Spawn("Bullet", 0, 8);
        Run(0.1f);
        Assert.Equal(99, hp.currentHP);
        hp.currentHP = 30;
        Run(0.1f);
        Spawn("Bullet", 0, 8);
        Run(2);
        // At 30 HP the boss ignores ship bullets, waves speed up to a two-second spawnSpeed and an
        // Enemy2 wave spawns.
        Assert.Equal(30, hp.currentHP);
        Assert.Equal(2, game.spawnSpeed);
        Assert.Equal(1, Count(@"Instantiate Enemy2\("));
        Spawn("EnemyBullet", 0, 8);
        Run(0.1f);
        // An enemy bullet still reaches it and takes three HP, from 30 to 27.
        Assert.Equal(27, hp.currentHP);
        var enemyBullet = Spawn("EnemyBullet", 5, 5);
        hp.currentHP = 0;
        const string deathParticles = @"Instantiate Particles\(Clone\) at \(0.00, 8.00\)";
        int particles = Count(deathParticles);
        Run(1.2f);
        // At zero HP one more particle effect spawns at the boss within 1.2 s, and victory clears
        // enemy bullets, Enemy2 clones and Phase3.
        Assert.Equal(particles + 1, Count(deathParticles));
        Assert.True(game.gameOverVictory);
        Assert.False(enemyBullet);
        Assert.False(GameObject.Find("Enemy2(Clone)"));
        Assert.False(GameObject.Find("Phase3"));
        Assert.True(ship.disableMoving);
    }

    [Fact]
    public void CameraShakeFiresOneShipOrEnemyTriggerACall()
    {
        Fresh();
        var shake = GameObject.Find("CameraParent").GetComponent<CameraShake>();
        for (int i = 0; i < 20; i++)
        {
            shake.PlayerShake();
            shake.EnemyShake();
        }
        // Twenty calls each give twenty triggers from each set, so every call fires exactly one
        // trigger.
        Assert.Equal(20, Count("CameraParent trigger [123]$"));
        Assert.Equal(20, Count("CameraParent trigger [abc]$"));
    }

    [Fact]
    public void ParticlesSpeedUpAfterASecondAndGoAfterFour()
    {
        Fresh();
        var effect = Spawn("Particles", 0, 0);
        var particles = effect.GetComponent<ParticleSystem>();
        Run(0.9f);
        Assert.Equal(1, particles.main.simulationSpeed);
        Run(0.2f);
        // Simulation speed stays at 1 until about one second, then goes to 10; the effect is gone
        // by 4.1 s.
        Assert.Equal(10, particles.main.simulationSpeed);
        Run(3);
        Assert.False(effect);
    }

    [Fact]
    public void BossBulletsBurstOnTheShipBulletsWallsAndVictory()
    {
        Fresh();
        var onShip = Spawn("BossBullet", 0, -8);
        var onBullet = Spawn("BossBullet", 5, 5);
        Spawn("Bullet", 5, 5);
        // (20, 0) is far to the side of the ship's start; this bullet bursts there on a wall.
        var onWall = Spawn("BossBullet", 20, 0);
        var free = Spawn("BossBullet", -5, 5);
        Run(0.1f);
        Assert.False(onShip || onBullet || onWall);
        Assert.True(free);
        // Each burst plays BulletExplode once; the free bullet lasts until victory.
        Assert.Equal(3, Count("sound BulletExplode"));
        game.gameOverVictory = true;
        Run(0.1f);
        Assert.False(free);
    }

    [Fact]
    public void EachSoundPlaysItsOwnClip()
    {
        Fresh();
        var sounds = GameObject.Find("SoundManager").GetComponent<SoundManager>();
        sounds.Shoot();
        sounds.BulletExplode();
        sounds.Die1();
        sounds.Die2();
        sounds.Die3();
        sounds.GameOver();
        var played = Regex.Matches(log.ToString(), @"sound (\w+)").Select(m => m.Groups[1].Value);
        // The logged names come back in call order, so each method plays its own clip.
        Assert.Equal(new[] { "Shoot", "BulletExplode", "Die1", "Die2", "Die3", "GameOver" }, played);
    }
}
