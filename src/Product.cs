/*
 * Holds one catalog entry: part name, price, owned and available. BonusKatalogData saves only the
 * first three and sets available to true on load.
 */
using UnityEngine;

[System.Serializable]
public class Product
{
    [SerializeField]
    public string prefabPartName = null;
    [SerializeField]
    public int price;
    [SerializeField]
    public bool owned = false;
    [SerializeField]
    public bool available = false;

    public Product(string prefabPartName, int price, bool owned, bool available)
    {
        this.prefabPartName = prefabPartName;
        this.price = price;
        this.owned = owned;
        this.available = available;
    }
}
