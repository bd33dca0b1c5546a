/*
 * A serializable list of spawn-point objects that can be edited in the Inspector.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Group
{
    public List<GameObject> spawnPositions;
}
