/*
 * Data for one vehicle unit read from XML. The constructor copies each argument into the matching
 * field, and VehicleButton keeps one instance as its properties.
 */
using UnityEngine;

[System.Serializable]
public class Vehicle
{
    public int      Index;
    public string   Name;
    public Sprite   Icon;
    public int      Price;
    public int      xpAmount;
    public GameObject VehiclePrefab;
    public Rank RequiredRank;

    public Vehicle(int index_c, string name_c, Sprite icon_c, int price_c, int xp_c, GameObject prefab_c, Rank rank_c)
    {
        Index = index_c;
        Name = name_c;
        Icon = icon_c;
        Price = price_c;
        xpAmount = xp_c;
        VehiclePrefab = prefab_c;
        RequiredRank = rank_c;
    }
}
