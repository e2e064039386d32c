/*
 * Enlarges the assigned button to 110% in x and y while a pointer is held on it, and restores
 * normal size on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButton : MonoBehaviour , IPointerDownHandler, IPointerUpHandler
{
    public RectTransform button;

    public void OnPointerDown(PointerEventData eventData)
    {
        button.localScale = new Vector3(1.1f, 1.1f, 1f);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        button.localScale = new Vector3(1, 1, 1);
    }
}
