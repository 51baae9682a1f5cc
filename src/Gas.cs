/*
 * Holds one gas's settings as an asset created from the Custom/Gas menu: its type, colour, object,
 * density, speed and damage.
 */
using UnityEngine;

/// <summary>
/// 每一种气体对应一个 Gas 对象
/// </summary>
[CreateAssetMenu(fileName = "Gas", menuName = "Custom/Gas",order = 1)]
public class Gas : ScriptableObject
{
    public GasType GasType;
    public Color Color;
    public GameObject GasObject;
    public float GasDensity;
    public float speed;
    public float damage;
}
