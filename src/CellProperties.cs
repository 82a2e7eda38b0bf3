/*
 * Row, column and placed unit (icon, price, XP, prefab) of one grid cell.
 */
using UnityEngine;

[System.Serializable]
public class CellProperties
{
    public int          RowIndex;
    public int          ColumnIndex;
    public Sprite       ObjIcon;
    public int          ObjPrice;
    public int          xpAmount;
    public GameObject   ObjToSpawn;
}
