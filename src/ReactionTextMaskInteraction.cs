using TMPro;
using UnityEngine;

/// <summary>
/// Gives the count text its own material copy so it draws only where the note's stencil mask has
/// written 1.
/// </summary>
public class ReactionTextMaskInteraction : MonoBehaviour
{
    void Start()
    {
        if (GetComponent<TextMeshPro>())
        {
            TextMeshPro text = GetComponent<TextMeshPro>();
            // A copy, so changing it does not alter the shared font material of other texts.
            Material fontMaterial = new Material(text.fontMaterial);
            // Set the material properties as needed
            fontMaterial.renderQueue = 3002;
            fontMaterial.SetInt("_Stencil", 1);
            fontMaterial.SetInt("_StencilComp", 3); // 3 is generally "Equal"
            fontMaterial.SetInt("_StencilOp", 0);
            fontMaterial.EnableKeyword("MASK_SOFT");

            // Apply the material to the TextMeshPro component
            text.fontMaterial = fontMaterial;
        }
    }
}
