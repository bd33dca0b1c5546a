using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// One test a job of the game, through the scripts as the example joins them.
public class JobTests
{
    /// <summary>
    /// Cell offsets in the order the openings arrays are indexed: up, right, down, left. Direction
    /// i therefore faces direction (i + 2) % 4 on the neighbour; for example, right (1) meets the
    /// neighbour's left (3).
    /// </summary>
    static readonly (int x, int y)[] steps = { (0, 1), (1, 0), (0, -1), (-1, 0) };

    [Fact]
    public void StartFadesToBlackThenLoadsTheDungeon_QuitQuits()
    {
        Game.Start(1);
        Game.Command("start");
        // After 29 frames of the fade the title scene (build index 0) is still active and the
        // loading screen is about half opaque. The next 31 frames finish the fade and switch to
        // the Dungeon scene.
        Game.Command("wait 29");
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.InRange(GameObject.Find("LoadingScreen").GetComponent<Image>().color.a, 0.45f, 0.55f);
        Game.Command("wait 31");
        Assert.Equal("Dungeon", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // Restarting returns to the title screen, where quit sets Application.quitRequested, the
        // flag the example's input loop stops on.
        Game.Start(1);
        Game.Command("quit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void PiecesMatchTheirNeighboursDoorsAndEveryEndIsClosed()
    {
        RoomManager roomManager = Play.Dungeon();
        // Keys each piece by grid cell, since pieces sit 23 units apart in x and 13 in y; a piece
        // at (46, -13) lands on cell (2, -1).
        var pieces = Play.All<RoomData>().ToDictionary(p => ((int)Math.Round(p.transform.position.x / 23), (int)Math.Round(p.transform.position.y / 13)));
        foreach (var ((x, y), piece) in pieces)
        {
            bool hallway = piece.gameObject.name.StartsWith("Hallway");
            // Hallways only sit on cells whose coordinate sum is odd, so they alternate with rooms
            // like a checkerboard. For negative odd sums (x + y) % 2 is -1, which is why the check
            // is NotEqual 0 rather than Equal 1.
            if (hallway) Assert.NotEqual(0, (x + y) % 2);
            for (int i = 0; i < 4; i++)
            {
                bool hasNeighbour = pieces.TryGetValue((x + steps[i].x, y + steps[i].y), out RoomData neighbour);
                // Every opening must face a neighbour that opens back, and a hallway must never
                // border another hallway.
                if (piece.openings[i]) Assert.True(hasNeighbour && neighbour.openings[(i + 2) % 4]);
                if (hallway && hasNeighbour) Assert.False(neighbour.gameObject.name.StartsWith("Hallway"));
            }
        }
        // Placement ends with at least as many rooms as the complexity target, and no DoorDestroy
        // object is left in the level.
        Assert.True(roomManager.currentRooms >= roomManager.dungeonComplexity);
        Assert.Empty(Play.All<DoorDestroy>());
        // Placing again with only destroyed spawn points left ends placing.
        GameObject gone = Object.Instantiate(new GameObject("SpawnPoint"), Vector3.zero, Quaternion.identity);
        // The frame after Destroy removes the object, so the entry added next refers to a spawn
        // point that no longer exists.
        Object.Destroy(gone);
        Engine.Frame();
        roomManager.spawnPoints.Add(gone);
        // Forces one more placing pass with only that dead spawn point available. Two frames later
        // both placing flags must be off.
        roomManager.placingRooms = true;
        roomManager.changePlacingRooms = false;
        Engine.Frames(2);
        Assert.False(roomManager.placingRooms || roomManager.activeRoomPlacement);
    }

    [Fact]
    public void RoomsGetFloorsAndRolesThenThePlayerIsLetIn()
    {
        RoomManager roomManager = Play.Dungeon(depth: 3);
        // A finished level has one staircase, one health pedestal and two weapon pedestals, one of
        // them on cell (0, 1) at (0, 13).
        Assert.Single(Play.Named<NonSpawnerCollider>("Staircase(Clone)"));
        Assert.Single(Play.Named<NonSpawnerCollider>("HealthPedestal(Clone)"));
        Assert.Equal(2, Play.Named<NonSpawnerCollider>("WeaponPedestal(Clone)").Length);
        Assert.Contains(Play.Named<NonSpawnerCollider>("WeaponPedestal(Clone)"), p => Play.At(p, 0, 13));
        // The four pedestal and staircase rooms are the only ones without an enemy spawner. Floors
        // match the room count one to one.
        Assert.Equal(roomManager.currentRooms - 4, Play.All<EnemySpawnerCollider>().Length);
        Assert.Equal(roomManager.currentRooms, Play.Named<Transform>("Floor(Clone)").Length);
        // After the fade the loading screen is fully transparent. Walking up for 12 frames takes
        // the player past y 0.5, so the way out of the start is open.
        Game.Command("wait 60");
        Assert.Equal(0, GameObject.Find("LoadingScreen").GetComponent<Image>().color.a);
        Game.Command("w 12");
        Assert.True(Play.Player.transform.position.y > 0.5f);
    }

    [Fact]
    public void EnteringAPedestalRoomRevealsItsWeaponAndLightsItsTorches()
    {
        Play.Dungeon();
        NonSpawnerCollider pedestal = Play.Named<NonSpawnerCollider>("WeaponPedestal(Clone)").Single(p => Play.At(p, 0, 13));
        GameObject torches = Play.All<RoomArtGenerator>().Single(r => Play.At(r, 0, 13)).transform.Find("Torches").gameObject;
        // The weapon and the torches stay hidden until the player stands in that room. One frame
        // after teleporting to its centre, both are active.
        Assert.False(pedestal.transform.Find("Weapon").gameObject.activeSelf);
        Assert.False(torches.activeSelf);
        Play.Teleport(new Vector2(0, 13));
        Assert.True(pedestal.transform.Find("Weapon").gameObject.activeSelf);
        Assert.True(torches.activeSelf);
    }

    [Fact]
    public void EnemyRoomClosesItsGatesAndSpawnsScaledEnemiesUntilAllAreDead()
    {
        RoomManager roomManager = Play.Dungeon();
        EnemySpawnerCollider spawner = Play.All<EnemySpawnerCollider>().First();
        // With difficulty 2 at depth 3 the room should spawn four enemies, each with 1.4 times its
        // prefab's health.
        spawner.roomDifficulty = 2;
        roomManager.GetComponent<MaterialHolder>().currentDepth = 3;
        // Entering the room closes its gates within the teleport's single frame.
        Play.Teleport(spawner.transform.position);
        Assert.True(spawner.transform.Find("Gates").gameObject.activeSelf);
        EnemyHealth[] enemies = Play.All<EnemyHealth>();
        Assert.Equal(4, enemies.Length);
        foreach (EnemyHealth enemy in enemies)
            Assert.Equal(roomManager.enemies.Single(e => e.name + "(Clone)" == enemy.gameObject.name).GetComponent<EnemyHealth>().health * 1.4f, enemy.health, 3);
        // Killing all but one enemy leaves the spawner alive. It is destroyed within three frames
        // of the last enemy dying.
        foreach (EnemyHealth enemy in enemies.Skip(1)) Object.Destroy(enemy.gameObject);
        Engine.Frames(2);
        Assert.True(spawner != null);
        Object.Destroy(enemies[0].gameObject);
        Engine.Frames(3);
        Assert.True(spawner == null);
    }

    [Fact]
    public void KeysWalkAndSpaceDodgesAboutOnceASecond()
    {
        Play.Dungeon();
        Animator animator = Play.Player.GetComponent<Animator>();
        Game.Command("d 30");
        // The player starts at x -3 and moves 5 units a second at 60 frames a second. The range
        // allows for the first of the 30 frames not moving yet: from -3 + 29 * 5 / 60 ≈ -0.583 to
        // -3 + 30 * 5 / 60 = -0.5.
        Assert.InRange(Play.Player.transform.position.x, -3 + 29 * 5 / 60f - 0.01f, -3 + 30 * 5 / 60f + 0.01f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("CyrusWalkingV2"));
        // Two frames without input return the animator to idle.
        Game.Command("wait 2");
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("CyrusIdleV2"));
        float x = Play.Player.transform.position.x;
        // Over 30 frames a dodge carries the player more than one unit in the way it faces.
        Game.Command("space");
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("CyrusDodge"));
        Game.Command("wait 30");
        Assert.True(Play.Player.transform.position.x > x + 1);
        // A press 30 frames after the first dodge is refused, since two frames later the animator
        // is not dodging. About 62 frames after the first dodge, space works again.
        Game.Command("space");
        Game.Command("wait 2");
        Assert.False(animator.GetCurrentAnimatorStateInfo(0).IsName("CyrusDodge"));
        Game.Command("wait 30");
        Game.Command("space");
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("CyrusDodge"));
    }

    [Fact]
    public void PlayerFacesTheMouseOrItsWayAndTheCameraStepsARoom()
    {
        Play.Dungeon();
        // A mouse at x 100 is left of the player and flips it to face left (scale x -1); at 1800
        // it faces right.
        Game.Command("mouse 100 540");
        Assert.Equal(-1, Play.Player.transform.localScale.x);
        Game.Command("mouse 1800 540");
        Assert.Equal(1, Play.Player.transform.localScale.x);
        // Pressing m turns mouse aim off, after which the player faces the way it walks.
        Game.Command("m");
        Game.Command("a 2");
        Assert.Equal(-1, Play.Player.transform.localScale.x);
        // Half a room is 11.5 units, so x 12.5 lies in the next cell. The camera then moves a
        // whole room width to x 23 rather than following smoothly.
        Play.Teleport(new Vector2(12.5f, 0));
        Assert.Equal(23, Camera.main.transform.position.x);
    }

    /// <summary>
    /// The view rect keeps a centred 16:9 area. At 1600 by 1200 the width fills and the height is
    /// 1600 * 9 / 16 / 1200 = 0.75, leaving 0.125 bars above and below. At 2520 by 1080 the height
    /// fills and the width is 1920 / 2520 ≈ 0.762, leaving 0.119 at each side.
    /// </summary>
    [Theory]
    [InlineData(1600, 1200, 0, 0.125f, 1, 0.75f)]
    [InlineData(2520, 1080, 0.119f, 0, 0.762f, 1)]
    public void TheViewIsLetterboxedTo16By9(int width, int height, float x, float y, float viewWidth, float viewHeight)
    {
        Game.Start(1);
        // The screen size is set after Start but before the level loads 62 frames later, so the
        // camera sees the new size.
        Screen.width = width;
        Screen.height = height;
        Game.Command("start");
        Game.Command("wait 62");
        Rect rect = Camera.main.rect;
        Assert.Equal(new[] { x, y, viewWidth, viewHeight }, new[] { rect.x, rect.y, rect.width, rect.height }, new Near());
    }

    [Fact]
    public void KeysToggleMouseAimAndCycleTheFrameCap()
    {
        Play.Dungeon();
        Game.Command("m");
        Assert.False(Cursor.visible);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Game.Command("m");
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        // Each f steps the frame cap to 60, then 30, then -1 (Unity's value for no fixed cap).
        var caps = new List<int>();
        for (int i = 0; i < 3; i++)
        {
            Game.Command("f");
            caps.Add(Application.targetFrameRate);
        }
        Assert.Equal(new[] { 60, 30, -1 }, caps);
    }

    [Fact]
    public void ARevealedWeaponForgesItselfAndShowsItsStatsAgainstTheOneInHand()
    {
        RoomManager roomManager = Play.Dungeon();
        // At depth 1 both the handle and the blade of the weapon in hand use materials from the
        // negative list.
        ConstructWeapon held = Play.TakeFirstWeapon();
        var negatives = roomManager.GetComponent<MaterialHolder>().negativeMaterials.Select(m => m.material);
        Assert.Contains(held.handle.GetComponent<SpriteRenderer>().material, negatives);
        WeaponDamage inHand = held.GetComponentInChildren<WeaponDamage>();
        Assert.Contains(inHand.GetComponent<SpriteRenderer>().material, negatives);
        Assert.True(inHand.attackDamage > 0);

        NonSpawnerCollider other = Play.Named<NonSpawnerCollider>("WeaponPedestal(Clone)").Single(p => !Play.At(p, 0, 13));
        Play.Teleport(other.transform.position, 3);
        // Standing by the other pedestal for three frames shows its stats. Damage is printed as it
        // is, while player speed is printed doubled and without its sign.
        Transform stats = other.transform.Find("Weapon/StatsBackground");
        Assert.True(stats.gameObject.activeSelf);
        WeaponDamage here = other.GetComponentInChildren<WeaponDamage>();
        TextMeshPro Text(string name) => stats.Find(name).GetComponent<TextMeshPro>();
        Assert.Equal(here.attackDamage.ToString(), Text("DamageText").text);
        Assert.Equal(Math.Abs(here.playerSpeed * 2).ToString(), Text("PlayerSpeedText").text);
        // Each stat is coloured by Play.Shade, comparing the weapon shown with the one in hand.
        Assert.Equal(Play.Shade(inHand.attackDamage, here.attackDamage), ((Color32)Text("DamageText").color).ToString());
        Assert.Equal(Play.Shade(inHand.playerSpeed, here.playerSpeed), ((Color32)Text("PlayerSpeedText").color).ToString());
        Assert.Equal(Play.Shade(inHand.attackSpeed, here.attackSpeed), ((Color32)Text("AttackSpeedText").color).ToString());
        // Two frames after moving 5 units away, the stats hide again.
        Play.Teleport(other.transform.position + new Vector3(5, 0), 2);
        Assert.False(stats.gameObject.activeSelf);
    }

    [Fact]
    public void InteractTakesAWeaponDropsTheOneHeldAndTheHeldOneSetsSpeedAndSwing()
    {
        Play.Dungeon();
        ConstructWeapon first = Play.TakeFirstWeapon();
        Assert.True(first.isHeld);
        Assert.Equal(Play.Player.transform, first.transform.parent);
        WeaponDamage stats = first.GetComponentInChildren<WeaponDamage>();
        // One frame after pickup, the held weapon sets the player's speed to 9 plus its speed
        // bonus and the swing time to 0.5 - attackSpeed / 20; for example, attack speed 2 gives
        // 0.4.
        Engine.Frame();
        Assert.Equal(9 + stats.playerSpeed, Play.Player.GetComponent<PlayerMovement>().moveSpeed);
        Assert.Equal(0.5f - stats.attackSpeed / 20, Play.Player.GetComponent<PlayerAttack>().totalDuration);

        NonSpawnerCollider other = Play.Named<NonSpawnerCollider>("WeaponPedestal(Clone)").Single(p => !Play.At(p, 0, 13));
        Play.Teleport(other.transform.position, 20);
        GameObject second = other.transform.Find("Weapon").gameObject;
        // Interacting beside a second weapon makes that weapon the active one and drops the first.
        Game.Command("e");
        Assert.Equal(second, Play.Player.GetComponent<PlayerMovement>().activeWeapon);
        Assert.False(first.isHeld);
        // The dropped weapon is unparented, no longer held, and its box collider is enabled again.
        Assert.Null(first.transform.parent);
        Assert.True(first.GetComponent<BoxCollider2D>().enabled);
    }

    [Fact]
    public void ASwingHitsAnEnemyForTheWeaponsDamageAndKillsItAtZero()
    {
        RoomManager roomManager = Play.Dungeon();
        float damage = Play.TakeFirstWeapon().GetComponentInChildren<WeaponDamage>().attackDamage;
        // Facing right puts the swing on the enemy spawned two units to the player's right.
        Game.Command("mouse 1800 540");
        EnemyHealth enemy = Play.Spawn<EnemyHealth>(roomManager.enemies[1], new Vector2(2, 0));
        enemy.health = 100;
        // Waiting alone does no damage. One click plus 40 frames lands exactly one hit for the
        // weapon's damage, and a second hit equal to the remaining health destroys the enemy.
        Game.Command("wait 5");
        Assert.Equal(100, enemy.health);
        Game.Command("click");
        Game.Command("wait 40");
        Assert.Equal(100 - damage, enemy.health);
        enemy.health = damage;
        Game.Command("click");
        Game.Command("wait 40");
        Assert.True(enemy == null);
    }

    [Fact]
    public void APotionGivesTwentyFiveHealthUpToAHundred()
    {
        RoomManager roomManager = Play.Dungeon();
        // Health 50 heals to 75 while 90 is capped at 100. Each round spawns a fresh pedestal at
        // the player and waits two frames before interacting. The potion object is gone 70 frames
        // after use.
        foreach (float before in new[] { 50f, 90f })
        {
            Play.Spawn<NonSpawnerCollider>(roomManager.healthPedestal, Vector2.zero);
            Engine.Frames(2);
            Play.Health.health = before;
            Game.Command("e");
            Assert.Equal(Math.Min(before + 25, 100), Play.Health.health);
            Game.Command("wait 70");
            Assert.Null(GameObject.Find("HealthPotion"));
        }
    }

    [Fact]
    public void SludgeChasesAndSpitsThatHurtOrVanishAfterFiveSeconds()
    {
        RoomManager roomManager = Play.Dungeon();
        Transform sludge = Play.Spawn<Transform>(roomManager.enemies[0], new Vector2(8, 0));
        // The sludge spawns 8 units to the right and closes to under 5. Its first hit costs
        // exactly 10 health.
        Play.Until(() => Play.Health.health < 100, 500);
        Assert.Equal(90, Play.Health.health);
        Assert.True(sludge.position.x < 5);
        // Far below, out of its reach, the sludge spits instead. A spit still exists 299 frames
        // after it appears and is gone by 301, about five seconds at 60 frames a second, without
        // hurting the player.
        Play.Teleport(new Vector2(-3, -300));
        Play.Until(() => GameObject.Find("Spit(Clone)") != null, 400);
        Game.Command("wait 299");
        Assert.NotNull(GameObject.Find("Spit(Clone)"));
        Game.Command("wait 2");
        Assert.Null(GameObject.Find("Spit(Clone)"));
        Assert.Equal(90, Play.Health.health);
    }

    [Fact]
    public void VampireHidesAndSendsABatThatHurtsOnce()
    {
        RoomManager roomManager = Play.Dungeon();
        VampireAI vampire = Play.Spawn<VampireAI>(roomManager.enemies[1], new Vector2(5, 0));
        // Pointing the room centre at the player and calling Run starts its routine. The bat must
        // appear within eight seconds plus two frames, with the vampire's sprite hidden meanwhile.
        vampire.roomCenter = Play.Player.transform.position;
        vampire.Run();
        Play.Until(() => GameObject.Find("Bat(Clone)") != null, 8 * 60 + 2);
        Assert.False(vampire.GetComponent<SpriteRenderer>().enabled);
        // Once the bat is gone, the player has taken exactly one 10-point hit and the vampire is
        // shown again.
        Play.Until(() => GameObject.Find("Bat(Clone)") == null, 300);
        Engine.Frame();
        Assert.Equal(90, Play.Health.health);
        Assert.True(vampire.GetComponent<SpriteRenderer>().enabled);
    }

    [Fact]
    public void TheHealthBarFollowsThePlayersHealth()
    {
        Play.Dungeon();
        // One frame after health changes, the slider shows the same value.
        Play.Health.health = 42;
        Engine.Frame();
        Assert.Equal(42, GameObject.Find("HealthBar").GetComponent<Slider>().value);
    }

    [Fact]
    public void StairsLeadToADeeperLevelCarryingPlayerWeaponCameraAndManager()
    {
        RoomManager roomManager = Play.Dungeon();
        ConstructWeapon weapon = Play.TakeFirstWeapon();
        // Depth 2 before the stairs should become depth 3, with complexity one higher.
        roomManager.GetComponent<MaterialHolder>().currentDepth = 2;
        int complexity = roomManager.dungeonComplexity;
        Play.Teleport(Play.Named<NonSpawnerCollider>("Staircase(Clone)").Single().transform.position, 20);
        Game.Command("e");
        // Using the stairs fades to a fully opaque loading screen that shows the compiling text.
        Play.Until(() => GameObject.Find("Compiling") != null, 70);
        Assert.Equal(1, GameObject.Find("LoadingScreen").GetComponent<Image>().color.a);
        Assert.Equal("Compiling Level.", GameObject.Find("Compiling").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(3, roomManager.GetComponent<MaterialHolder>().currentDepth);
        Assert.Equal(complexity + 1, roomManager.dungeonComplexity);
        // Once loadPlayer clears, the player is held while the new level builds: ten frames of
        // walking right leave x at -3.
        Play.Until(() => !roomManager.loadPlayer, 70);
        Game.Command("d 10");
        Assert.Equal(-3, Play.Player.transform.position.x);
        // After the rebuild and fade, exactly one manager, player and camera remain: the
        // carried-over ones, with the weapon still in hand. The deeper level has a single weapon
        // pedestal.
        Play.Until(() => roomManager.loadPlayer, 3000);
        Game.Command("wait 62");
        Assert.Null(GameObject.Find("Compiling"));
        Assert.Equal(0, GameObject.Find("LoadingScreen").GetComponent<Image>().color.a);
        Assert.Equal(roomManager, Play.All<RoomManager>().Single());
        Assert.Single(Play.All<PlayerMovement>());
        Assert.Single(Play.All<Camera>());
        Assert.Equal(weapon.gameObject, Play.Player.GetComponent<PlayerMovement>().activeWeapon);
        Assert.Single(Play.Named<NonSpawnerCollider>("WeaponPedestal(Clone)"));
    }

    [Fact]
    public void CompilingTextCountsItsDotsAndStartsOverWhenShownAgain()
    {
        Play.Dungeon();
        GameObject compiling = Camera.main.transform.Find("Canvas/Compiling").gameObject;
        TextMeshProUGUI text = compiling.GetComponent<TextMeshProUGUI>();
        compiling.SetActive(true);
        var seen = new List<string> { text.text };
        // From one dot, 75 frames give two and 30 more give three. Hiding and showing again resets
        // the text to one dot, and 75 frames later it shows two.
        foreach (int frames in new[] { 75, 30, 0, 75 })
        {
            if (frames == 0)
            {
                compiling.SetActive(false);
                compiling.SetActive(true);
            }
            Engine.Frames(frames);
            seen.Add(text.text);
        }
        Assert.Equal(new[] { ".", "..", "...", ".", ".." }, seen.Select(s => s.Replace("Compiling Level", "")));
    }

    /// <summary>
    /// Compares floats within 0.001 so the rounded expected rects match. The constant hash puts
    /// every value in one bucket, leaving the decision to Equals.
    /// </summary>
    class Near : IEqualityComparer<float>
    {
        public bool Equals(float a, float b) => Math.Abs(a - b) < 1e-3f;
        public int GetHashCode(float value) => 0;
    }
}
