/*
 * Checks the rules the game's jobs rest on: how a ghost room picks a piece from its neighbours'
 * doors, how material weights change with depth, how weapon stats add up, and when an enemy takes
 * a hit. Each test loads a level with Play.Dungeon, then works far from its rooms, at cells 40 and
 * beyond or at y -500, so the level's own pieces stay out of the way. Prefab lists are read from
 * the ghost room by reflection.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The rules that the jobs rest on, on a finished first level far from its rooms.
public class RuleTests
{
    /// <summary>
    /// Reads a private GameObject[] field of the ghost room prefab by name. Patterns are numbered
    /// from 1, so pattern 2 is index 1.
    /// </summary>
    static GameObject Prefab(string list, int pattern) =>
        ((GameObject[])typeof(GhostRoom).GetField(list, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.ghostRoom.GetComponent<GhostRoom>()))[pattern - 1];

    // A ghost room at cell (x, y) beside a piece on its left with a door towards it (right, 2) and one above without (up only, 1).
    static RoomData Placed(int x, int y, bool filterType, string neighbours)
    {
        // Both neighbours are placed before the ghost room, and two frames let it choose its
        // piece.
        Object.Instantiate(Prefab(neighbours, 2), new Vector3((x - 1) * 23, y * 13), Quaternion.identity);
        Object.Instantiate(Prefab(neighbours, 1), new Vector3(x * 23, (y + 1) * 13), Quaternion.identity);
        Object.Instantiate(Game.ghostRoom, new Vector3(x * 23, y * 13), Quaternion.identity).GetComponent<GhostRoom>().filterType = filterType;
        Engine.Frames(2);
        // Single also checks that only one piece ended up on that cell.
        return Play.All<RoomData>().Single(r => Play.At(r, x * 23, y * 13));
    }

    [Fact]
    public void GhostRoomOpensWhereANeighbourHasADoorNeverTowardsOneWithoutAndAnEndRoomMatchesExactly()
    {
        Play.Dungeon();
        // Beside hallways the ghost becomes a room, and beside rooms a hallway. Either way it
        // opens left towards the door and stays shut upwards, where the neighbour has no door.
        RoomData room = Placed(40, 40, true, "Hallways");
        Assert.StartsWith("Room", room.gameObject.name);
        Assert.True(room.openings[3]);
        Assert.False(room.openings[0]);
        RoomData hallway = Placed(41, 50, true, "Rooms");
        Assert.StartsWith("Hallway", hallway.gameObject.name);
        Assert.True(hallway.openings[3]);
        Assert.False(hallway.openings[0]);
        // With filterType off, the piece chosen must be EndRoom8.
        RoomData end = Placed(40, 60, false, "Hallways");
        Assert.Equal("EndRoom8(Clone)", end.gameObject.name);
        // Unity may start the door checks before the ghost room itself.
        Object.Instantiate(Game.ghostRoom, new Vector3(40 * 23, 70 * 13), Quaternion.identity);
        // Each door check's Start is run by hand, with the component disabled, ahead of the ghost
        // room's own start. Even in that order, exactly one piece must end up on the cell.
        foreach (GhostRoomDoorCollision door in Play.All<GhostRoomDoorCollision>())
        {
            door.enabled = false;
            typeof(GhostRoomDoorCollision).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(door, null);
        }
        Engine.Frames(2);
        Assert.Single(Play.All<RoomData>(), r => Play.At(r, 40 * 23, 70 * 13));
    }

    [Fact]
    public void MaterialChooserWeighsByDepthAndDrawsFromTheNegativeListUpToDepthTen()
    {
        MaterialHolder holder = Play.Dungeon().GetComponent<MaterialHolder>();
        GameObject handle = Object.Instantiate(holder.handleObjects[0].prefab, new Vector3(0, -500), Quaternion.identity);
        float Weight(int depth, int index)
        {
            holder.currentDepth = depth;
            handle.GetComponent<MaterialChooser>().Run();
            return holder.negativeMaterials[index].weight;
        }
        // Each Run recomputes the weights for the current depth.
        Assert.Equal(0.5f, Weight(2, 2));               // before Bone's ramp: its catch
        Assert.Equal(0.1f, holder.negativeMaterials[3].weight);
        // 100 - 80 / 9 ≈ 91.11. Past depth 10 the handle's material comes from the positive list
        // instead.
        Assert.Equal(100 - 80 / 9f, Weight(4, 0), 3);  // on Rusty's ramp
        Assert.Equal(52, Weight(7, 1), 3);             // PigIron's way back down
        Assert.Equal(20, Weight(10, 0));               // after the ramp
        Assert.Contains(handle.GetComponent<SpriteRenderer>().material, holder.negativeMaterials.Select(m => m.material));
        Weight(11, 0);
        Assert.Contains(handle.GetComponent<SpriteRenderer>().material, holder.positiveMaterials.Select(m => m.material));
    }

    [Fact]
    public void WeaponDamageSumsHiltMaterialsAndBlade()
    {
        RoomManager roomManager = Play.Dungeon();
        MaterialHolder holder = roomManager.GetComponent<MaterialHolder>();
        GameObject pedestal = Object.Instantiate(roomManager.pedestal, new Vector3(0, -500), Quaternion.identity);
        ConstructWeapon weapon = pedestal.transform.Find("Weapon").GetComponent<ConstructWeapon>();
        weapon.chosenHilt = 2;
        weapon.handle = Object.Instantiate(holder.handleObjects[2].prefab, Vector3.zero, Quaternion.identity);
        weapon.handle.GetComponent<SpriteRenderer>().material = holder.negativeMaterials[3].material; // Bronze
        GameObject blade = Object.Instantiate(holder.lShaftObjects[0], Vector3.zero, Quaternion.identity);
        blade.GetComponent<SpriteRenderer>().material = holder.negativeMaterials[2].material; // Bone
        // The blade sits under the weapon whose hilt and handle were set above, before Run adds
        // the stats up.
        blade.transform.parent = weapon.transform;
        WeaponDamage damage = blade.GetComponent<WeaponDamage>();
        damage.Run();
        BladeDamage bladeDamage = blade.GetComponent<BladeDamage>();
        // Damage is the blade's own plus 5, 4 and 2 from the hilt and the two materials. Player
        // speed likewise adds -1, -2.5 and 0.5 to the blade's, while attack speed is the blade's
        // alone.
        Assert.Equal(5 + 4 + bladeDamage.attackDamage + 2, damage.attackDamage);
        Assert.Equal(bladeDamage.attackSpeed, damage.attackSpeed);
        Assert.Equal(-1 - 2.5f + 0.5f + bladeDamage.playerSpeed, damage.playerSpeed);
    }

    [Fact]
    public void EnemyHealthTakesOnlyAHeldBladeInASwingAndIsImmuneForAMoment()
    {
        RoomManager roomManager = Play.Dungeon();
        ConstructWeapon held = Play.TakeFirstWeapon();
        float damage = held.GetComponentInChildren<WeaponDamage>().attackDamage;
        NonSpawnerCollider other = Play.Named<NonSpawnerCollider>("WeaponPedestal(Clone)").Single(p => !Play.At(p, 0, 13));
        // Visiting the other pedestal makes its blade live while not in hand. The player then
        // returns to the first room.
        Play.Teleport(other.transform.position, 3);
        Play.Teleport(new Vector2(0, 13), 2);
        EnemyHealth enemy = Play.Spawn<EnemyHealth>(roomManager.enemies[1], new Vector2(0, 30));
        enemy.health = 100;
        var attack = Play.Player.GetComponent<PlayerAttack>();
        void Touch(Component blade)
        {
            // Moving the enemy away for a frame and back makes each touch a fresh contact.
            enemy.transform.position = new Vector3(0, 100);
            Engine.Frame();
            enemy.transform.position = blade.transform.position;
            Engine.Frame();
        }
        Touch(held.GetComponentInChildren<WeaponDamage>());            // held, not swinging
        Assert.Equal(100, enemy.health);
        attack.attackDamageEnabled = true;
        Touch(other.GetComponentInChildren<WeaponDamage>());           // swinging, a blade not in hand
        Assert.Equal(100, enemy.health);
        Touch(held.GetComponentInChildren<WeaponDamage>());
        Assert.Equal(100 - damage, enemy.health);
        Touch(held.GetComponentInChildren<WeaponDamage>());            // within its immunity
        Assert.Equal(100 - damage, enemy.health);
        // After 20 frames the immunity has passed, and the next touch costs another full hit.
        Engine.Frames(20);
        Touch(held.GetComponentInChildren<WeaponDamage>());
        Assert.Equal(100 - 2 * damage, enemy.health);
    }
}
