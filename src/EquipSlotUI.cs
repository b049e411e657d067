/*
 * Receives pointer clicks on an equipment slot but takes no action on them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EquipSlotUI : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {

    }
}
