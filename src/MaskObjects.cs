/*
 * Sets this object's mesh or sprite material render queue to 3002, two past Transparent, on
 * enable.
 */
using UnityEngine;

public class MaskObjects : MonoBehaviour
{
    void OnEnable()
    {
        if (GetComponent<MeshRenderer>())
        {
            GetComponent<MeshRenderer>().material.renderQueue = 3002;
        }
        else if (GetComponent<SpriteRenderer>())
        {
            GetComponent<SpriteRenderer>().material.renderQueue = 3002;
        }
    }
}
