/*
 * Passes one hover state to each HoverProperties in its list, so a single pointer event recolours
 * several texts or images together.
 */
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class HoverManager : MonoBehaviour
{
    public List<HoverProperties> hoverProperties = new List<HoverProperties>();

    public void ApplyHoverEffect(bool isHover)
    {
        foreach (HoverProperties hoverProperty in hoverProperties)
        {
            hoverProperty.ChangeHoverColor(isHover);
        }
    }
}
