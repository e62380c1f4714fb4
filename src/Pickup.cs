/*
 * Asset describing a kind of pickup: score, awakeness gain, name and how many copies spawn.
 */
using UnityEngine;
[CreateAssetMenu(menuName ="Pickup")]
public class Pickup : ScriptableObject
{
    public int pointValue;
    public int awakenessValue;
    public string displayName;
    public int spawnAmount;
}
