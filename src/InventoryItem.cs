/*
 * One inventory stack: a Pickup type, its count and the UI button that shows it.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryItem
{
    public Pickup type;
    public int amount;
    public GameObject myButton;

    public void UpdateText()
    {
        if (myButton != null)
        {
            // The label uses rich-text bold tags; for two of an item it starts with "2x " followed
            // by the display name.
            myButton.GetComponentInChildren<Text>().text =
                amount + "x " + type.displayName + "\n(<b>+" + type.awakenessValue + "% Awakeness</b>,\nRaid Value: <b>" + type.pointValue + " Points</b>)\nClick to consume one";
        }
    }
}
