/*
 * A vehicle purchase button that shows the vehicle's icon and price, and locks itself when the
 * saved rank is too low outside sandbox mode; selecting it moves the scene's shared outline onto
 * it and copies the vehicle's spawn data into the placement's pending item.
 */
using UnityEngine;
using UnityEngine.UI;

public class VehicleButton : MonoBehaviour
{
  public Image Icon;
  public Image RankIcon;

  public Text Price;
  public GameObject Locked;

  public Vehicle VehicleProperties;
  private BattlePlacement Battle;

  void Start()
  {
    Battle = FindObjectOfType<BattlePlacement>();
  }

  public void SetButton()
  {
    Icon.sprite = VehicleProperties.Icon;
    Price.text = VehicleProperties.Price.ToString();

    // An equal rank unlocks; in sandbox a too-low rank leaves the lock untouched.
    if (VehicleProperties.RequiredRank <= SaveData.Instance.CurrentRank)
    {
      Locked.SetActive(false);
    }
    else if (!GameManager.Instance.Sandbox)
    {
      Locked.SetActive(true);
      gameObject.GetComponent<Button>().interactable = false;
      RankIcon.sprite = XPManager.Instance.GetRankBadge(VehicleProperties.RequiredRank);
    }
  }

  public void SelectItem()
  {
    Battle.Outline.transform.SetParent(gameObject.transform);
    // Zero offsets stretch the outline to fill this button.
    Battle.Outline.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
    Battle.Outline.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
    Battle.Outline.SetActive(true);
    AddToGrid();
  }

  void AddToGrid()
  {
    Battle.TempItem.ObjToSpawn = VehicleProperties.VehiclePrefab;
    Battle.TempItem.ObjIcon = VehicleProperties.Icon;
    Battle.TempItem.ObjPrice = VehicleProperties.Price;
    Battle.TempItem.ObjXP = VehicleProperties.xpAmount;
  }
}
