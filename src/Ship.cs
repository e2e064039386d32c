/*
 * Serializable record of a ship's model, text, price and opened flag.
 */
using UnityEngine;

[System.Serializable]
public class Ship
{
    public GameObject obj;
    public string name;
    public string description;
    public float price;
    public bool opened;
}
