/*
 * Serializable name and prefab pair that Unity can store in component fields.
 */
using UnityEngine;

[System.Serializable]
public class Categorie
{
    public string name;

    public GameObject prefab;

}
