/*
 * Shows one infantry unit in the selection panel and makes it the unit that cells will place.
 * BattlePlacement fills InfantryProperties and then calls SetButton, which shows the icon and
 * price. Outside sandbox, SetButton locks units whose required rank is above the saved rank.
 * SelectItem moves the shared outline onto this button and copies the unit into
 * BattlePlacement.TempItem.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfantryButton : MonoBehaviour
{
    public Image Icon;
    public Image RankIcon;
    public Text Price;
    public GameObject Locked;

    public Infantry InfantryProperties;

    private BattlePlacement Battle;

    private void Start()
    {
        // Start runs after SetButton, which doesn't need Battle; SelectItem does.
        Battle = FindObjectOfType<BattlePlacement>();
    }

    public void SetButton()
    {
        Icon.sprite = InfantryProperties.Icon;
        Price.text = InfantryProperties.Price.ToString();

        // Player unlocked soldier
        if (InfantryProperties.RequiredRank <= SaveData.Instance.CurrentRank)
        {
            Locked.SetActive(false);
        }
        else
        {
            if(!GameManager.Instance.Sandbox)
            {
                Locked.SetActive(true);
                gameObject.GetComponent<Button>().interactable = false;
                RankIcon.sprite = XPManager.Instance.GetRankBadge(InfantryProperties.RequiredRank);
            }
        }
    }

    public void SelectItem()
    {
        Battle.Outline.transform.SetParent(gameObject.transform);
        // Zero offsets pin the outline's edges to its anchors inside the new parent.
        Battle.Outline.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        Battle.Outline.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
        Battle.Outline.SetActive(true);
        AddToGrid();
    }

    private void AddToGrid()
    {
        Battle.TempItem.ObjToSpawn = InfantryProperties.InfantryPrefab;
        Battle.TempItem.ObjIcon = InfantryProperties.Icon;
        Battle.TempItem.ObjPrice = InfantryProperties.Price;
        Battle.TempItem.ObjXP = InfantryProperties.xpAmount;
    }
}
