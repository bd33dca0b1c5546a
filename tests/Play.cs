using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the game as the example's start does: its prefabs and scenes, its commands, the stand-in's frames.
static class Play
{
    public static RoomManager Manager => GameObject.Find("RoomManager").GetComponent<RoomManager>();
    public static GameObject Player => GameObject.Find("Cyrus");
    public static PlayerHealth Health => Player.GetComponent<PlayerHealth>();

    // From the title screen into a finished first level, the player let in.
    public static RoomManager Dungeon(int depth = 1)
    {
        Game.Start(1);
        Game.Command("start");
        Game.Command("wait 61");
        RoomManager roomManager = Manager;
        // The depth is set while the level is still being built, so the generation uses it.
        roomManager.GetComponent<MaterialHolder>().currentDepth = depth;
        Until(() => roomManager.loadPlayer, 3000);
        Engine.Frames(2);
        return roomManager;
    }

    public static void Until(Func<bool> done, int frames)
    {
        // Fails once the frame budget is spent. A condition that is already true returns without
        // advancing a frame.
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < frames, "timed out");
            Engine.Frame();
        }
    }

    public static void Teleport(Vector2 to, int frames = 1)
    {
        Player.transform.position = to;
        Engine.Frames(frames);
    }

    public static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    public static T[] Named<T>(string name) where T : Component => All<T>().Where(c => c.gameObject.name == name).ToArray();
    /// <summary>
    /// Compares floats exactly, so it only matches objects placed right on the grid.
    /// </summary>
    public static bool At(Component c, float x, float y) => c.transform.position.x == x && c.transform.position.y == y;
    public static T Spawn<T>(GameObject prefab, Vector2 offset) => Object.Instantiate(prefab, (Vector2)Player.transform.position + offset, Quaternion.identity).GetComponent<T>();

    // The first room's weapon, in hand.
    public static ConstructWeapon TakeFirstWeapon()
    {
        Teleport(new Vector2(0, 13), 3);
        Game.Command("e");
        return Player.GetComponent<PlayerMovement>().activeWeapon.GetComponent<ConstructWeapon>();
    }

    /// <summary>
    /// Green when the weapon shown beats the one in hand, red when it is worse, and grey-blue when
    /// they are equal.
    /// </summary>
    public static string Shade(float inHand, float here) => inHand < here ? "#009122" : inHand > here ? "#C62C3F" : "#324C5B";
}
