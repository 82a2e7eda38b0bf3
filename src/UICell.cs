using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A hovered cell toggles. An empty cell takes the selected unit, and an occupied cell is cleared
/// when the same unit is selected.
/// </summary>
public class UICell : MonoBehaviour
{
    public CellProperties Cell_UI;

    private BattlePlacement Battle;
    private EventTrigger Trigger;

    public Image Icon;
    public Teams Team;
    public bool Occupied;

    private void Start()
    {
        Battle = FindObjectOfType<BattlePlacement>();
        Trigger = GetComponent<EventTrigger>();

        // Fires on PointerEnter, not on click, so a cell reacts as soon as the pointer moves over
        // it. The prefab needs an EventTrigger component.
        EventTrigger.Entry Entry_1 = new EventTrigger.Entry();
        Entry_1.eventID = EventTriggerType.PointerEnter;
        Entry_1.callback.AddListener((eventData) => { ToggleGridCell(); });
        Trigger.triggers.Add(Entry_1);
    }

    public void CacheMatrix(int x, int y)
    {
        Cell_UI.RowIndex = x;
        Cell_UI.ColumnIndex = y;
    }

    public void ToggleGridCell()
    {
        if(Battle.TempItem.ObjToSpawn != null)
        {
            if (!Occupied)
            {
                // Set grid correlation with the values from the troop count                
                if (Battle.CheckGridValue())
                {
                    // Set cell properties value
                    Cell_UI.ObjPrice = Battle.TempItem.ObjPrice;

                    // Check the coin amount left to deploy another troop
                    if (Battle.CheckCoinAmount(Cell_UI.ObjPrice))
                    {
                        // Show grid icon
                        Icon.sprite = Battle.TempItem.ObjIcon;
                        Icon.enabled = true;

                        // Take the properties from the UI element in order to cache them;
                        Cell_UI.ObjToSpawn = Battle.TempItem.ObjToSpawn;
                        Cell_UI.ObjIcon = Battle.TempItem.ObjIcon;
                        Cell_UI.xpAmount = Battle.TempItem.ObjXP;

                        // Set this cell team
                        Team = Battle.CurrentTeam;

                        // Set the occupied flag
                        Occupied = true;

                        // Called after the fields are set, because the team list keeps this same
                        // CellProperties object.
                        Battle.AddToTeam(Cell_UI);
                    }
                    else
                    {
                        // Zeroing the price keeps ClearCell from refunding a unit that was never
                        // placed.
                        Cell_UI.ObjPrice = 0;
                    }
                }
            }
            else
            {
                if (Occupied)
                {
                    // Only the same prefab as the selected unit removes it. Any other selection
                    // leaves the cell as it is.
                    if (Battle.TempItem.ObjToSpawn == Cell_UI.ObjToSpawn)
                    {
                        // Must run before ObjPrice is cleared, because it refunds Item.ObjPrice.
                        Battle.RemoveFromTeam(Cell_UI);

                        // Clear grid icon
                        Icon.sprite = null;
                        Icon.enabled = false;

                        // Clear Cell Info
                        Cell_UI.ObjToSpawn = null;
                        Cell_UI.ObjIcon = null;
                        Cell_UI.ObjPrice = 0;
                        Cell_UI.xpAmount = 0;

                        // Reset team
                        Team = Teams.None;

                        // Set the occupied flag
                        Occupied = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Refunds whatever price the cell holds. Team counters and lists are reset by the caller.
    /// </summary>
    public void ClearCell()
    {
        Battle.tempCoins += Cell_UI.ObjPrice;

        // Clear grid icon
        Icon.sprite = null;
        Icon.enabled = false;

        // Clear Cell Info
        Cell_UI.ObjToSpawn = null;
        Cell_UI.ObjIcon = null;
        Cell_UI.ObjPrice = 0;
        Cell_UI.xpAmount = 0;

        // Reset team
        Team = Teams.None;

        // Set the occupied flag
        Occupied = false;
    }
}
