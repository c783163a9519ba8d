/*
 * Sends a click on an equipment item to the strengthen panel, which then selects that item. Items
 * with no ID, or marked "Locked", are ignored.
 */
using UnityEngine;

public class ClickEquipment_JALVALIN : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }

    void OnClick()
    {
        string equipmentID = gameObject.GetComponent<EquipmentItemScript>().mEquipmentID;
        if (string.IsNullOrEmpty(equipmentID))
        {
            return;
        }

        if (equipmentID.Equals("Locked"))
        {
            return;
        }

        // FindWithTag returns only an active object, so the panel must be open when an item is
        // clicked.
        GameObject ui = GameObject.FindWithTag("equipmentstrengthenpanel");
        EquipmentStrengthen script = ui.GetComponent<EquipmentStrengthen>();
        script.UpdateSelectEquipment(gameObject);
    }
}
