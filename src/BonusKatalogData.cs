/*
 * Keeps the bonus catalog's product list and heart balance in a ScriptableObject and persists both
 * in PlayerPrefs. OnEnable loads the saved list. On first run it instead builds the default list
 * from productsMatrixLegacy and saves it, and in both cases it then publishes itself through
 * Database.bonusKatalogData. Every read goes through GetCurrentProductData, which first calls
 * LoadIfNeverSaved; that method rebuilds everything when the marker int is missing. Products are
 * saved as one string of "[name,price,owned]" entries, so only owned changes survive a reload, and
 * available comes back as true for every entry.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BonusKatalogData : ScriptableObject
{

    /// <summary>
    /// Any change made through SetHearts is written at once under BONUSKATALOG_MONEY_KEY. Loading a
    /// saved product list overwrites this value.
    /// </summary>
    [SerializeField]
    private int hearts;
    /// <summary>
    /// No PlayerPrefs key is written for this count here. OnEnable sets it to 0 when it creates a
    /// fresh save.
    /// </summary>
    [SerializeField]
    private int unlockedItems;

    /// <summary>
    /// Positions matter because the int overloads below index into this array. The order comes from
    /// productsMatrixLegacy or from the saved string.
    /// </summary>
    [SerializeField]
    private Product[] currentProductData;

    /// <summary>
    /// Holds only the int marker checked by LoadIfNeverSaved. The product string itself is stored
    /// under the literal key "BonusKatalogData".
    /// </summary>
    [System.NonSerialized]
    public string BONUSKATALOG_DATA_KEY = "BONUSKATALOG_DATA_KEY";
    [System.NonSerialized]
    public string BONUSKATALOG_MONEY_KEY = "BONUSKATALOG_MONEY_KEY";


    private static bool DEBUG_UNLOCK_ALL_ITEMS = false;
    /// <summary>
    /// Entry i prices the i-th triple of priced Back/Middle/Front groups and the i-th priced wheel
    /// in productsMatrixLegacy. Adding a tier there therefore needs a new entry here, or the index
    /// goes out of range.
    /// </summary>
    private static readonly int[] priceParts = new int[]{5,7,10,15,20,25,30,40,50,60,75,100,125,150,200}; //first element is the starting price
    /// <summary>
    /// Its ten entries price the ten purchasable AddOns in productsMatrixLegacy, one each, in
    /// order.
    /// </summary>
    private static readonly int[] priceAccessories = new int[]{5,10,15,20,25,30,40,60,100,150}; //first element is the starting price

    public void OnEnable()
    {
        currentProductData = LoadFromPlayerPrefs();
        if (currentProductData == null)
        {
            currentProductData = productsMatrixLegacy();
            // A fresh save starts with this balance and it is written straight away with the
            // marker that LoadIfNeverSaved checks, so every later launch loads it from PlayerPrefs.
            hearts = 999999999;
            unlockedItems = 0;
            PlayerPrefs.SetInt(BONUSKATALOG_DATA_KEY, 12);
            SaveDataToPlayerPrefs();
            SaveMoneyTpPlayerPrefs();
        }
        // This runs in both branches, so the global reference points at the instance enabled last.
        Database.bonusKatalogData = this;
    }


    #region Get/SetData

    public int GetUnlockedItemCount()
    {
        return unlockedItems;
    }
    /// <summary>
    /// Unlike SetHearts, this setter writes nothing to PlayerPrefs.
    /// </summary>
    public void SetUnlockedCount(int newAmountOfUnlockedItems)
    {
        unlockedItems = newAmountOfUnlockedItems;
    }

    public int GetHearts()
    {
        return hearts;
    }

    public void SetHearts(int newAmountOfHearts)
    {
        hearts = newAmountOfHearts;
        SaveMoneyTpPlayerPrefs();
    }

    /// <summary>
    /// Returns a new 119-entry array in fixed order: 24 owned part groups at price 1, then 45
    /// priced groups (15 tiers of Back/Middle/Front), then 7 owned and 15 priced wheels, then 8
    /// owned and 10 priced AddOns. The last 10 entries are engines and fans at 7, 8 or 9, of which
    /// the first six are owned. Every entry is available. The order fixes the indexes the int
    /// overloads use. Existing saves keep their stored list until ResetBonusKatalog or
    /// LoadIfNeverSaved rebuilds it.
    /// </summary>
    private Product[] productsMatrixLegacy()
    {
        Product[] productMatrix = new Product[]{ new Product("Back1Group",1,true,true), new Product("Middle1Group",1,true,true), new Product("Front1Group",1,true,true),
new Product("Back16Group",1,true,true),new Product("Middle16Group",1,true,true),new Product("Front16Group",1,true,true),
new Product("Back7Group",1,true,true),new Product("Middle7Group",1,true,true),new Product("Front7Group",1,true,true),
new Product("Back2Group",1,true,true),new Product("Middle2Group",1,true,true),new Product("Front2Group",1,true,true),
new Product("Back5Group",1,true,true),new Product("Middle5Group",1,true,true),new Product("Front5Group",1,true,true),
new Product("Back8Group",1,true,true),new Product("Middle8Group",1,true,true),new Product("Front8Group",1,true,true),
new Product("Back18Group",1,true,true),new Product("Middle18Group",1,true,true),new Product("Front18Group",1,true,true),
new Product("Back28Group",1,true,true),new Product("Middle21Group",1,true,true),new Product("Front29Group",1,true,true),
new Product("Back4Group",priceParts[0],false,true),new Product("Middle4Group",priceParts[0],false,true),new Product("Front4Group",priceParts[0],false,true),
new Product("Back10Group",priceParts[1],false,true),new Product("Middle10Group",priceParts[1],false,true),new Product("Front10Group",priceParts[1],false,true),
new Product("Back26Group",priceParts[2],false,true),new Product("Middle26Group",priceParts[2],false,true),new Product("Front26Group",priceParts[2],false,true),
new Product("Back12Group",priceParts[3],false,true),new Product("Middle12Group",priceParts[3],false,true),new Product("Front12Group",priceParts[3],false,true),
new Product("Back9Group",priceParts[4],false,true),new Product("Middle9Group",priceParts[4],false,true),new Product("Front9Group",priceParts[4],false,true),
new Product("Back3Group",priceParts[5],false,true),new Product("Middle3Group",priceParts[5],false,true),new Product("Front3Group",priceParts[5],false,true),
new Product("Back6Group",priceParts[6],false,true),new Product("Middle6Group",priceParts[6],false,true),new Product("Front6Group",priceParts[6],false,true),
new Product("Back13Group",priceParts[7],false,true),new Product("Middle13Group",priceParts[7],false,true),new Product("Front13Group",priceParts[7],false,true),
new Product("Back24Group",priceParts[8],false,true),new Product("Middle23Group",priceParts[8],false,true),new Product("Front20Group",priceParts[8],false,true),
new Product("Back15Group",priceParts[9],false,true),new Product("Middle15Group",priceParts[9],false,true),new Product("Front15Group",priceParts[9],false,true),
new Product("Back27Group",priceParts[10],false,true),new Product("Middle27Group",priceParts[10],false,true),new Product("Front27Group",priceParts[10],false,true),
new Product("Back17Group",priceParts[11],false,true),new Product("Middle17Group",priceParts[11],false,true),new Product("Front17Group",priceParts[11],false,true),
new Product("Back14Group",priceParts[12],false,true),new Product("Middle14Group",priceParts[12],false,true),new Product("Front14Group",priceParts[12],false,true),
new Product("Back19Group",priceParts[13],false,true),new Product("Middle22Group",priceParts[13],false,true),new Product("Front25Group",priceParts[13],false,true),
new Product("Back11Group",priceParts[14],false,true),new Product("Middle11Group",priceParts[14],false,true),new Product("Front11Group",priceParts[14],false,true),

new Product("Wheel1",1,true,true),
new Product("Wheel8",1,true,true),
new Product("Wheel9",1,true,true),
new Product("Wheel19",1,true,true),
new Product("Wheel17",1,true,true),
new Product("Wheel21",1,true,true),
new Product("Wheel12",1,true,true),
new Product("Wheel5",priceParts[0],false,true),
new Product("Wheel2",priceParts[1],false,true),
new Product("Wheel23",priceParts[2],false,true),
new Product("Wheel24",priceParts[3],false,true),
new Product("Wheel7",priceParts[4],false,true),
new Product("Wheel16",priceParts[5],false,true),
new Product("Wheel4",priceParts[6],false,true),
new Product("Wheel13",priceParts[7],false,true),
new Product("Wheel20",priceParts[8],false,true),
new Product("Wheel15",priceParts[9],false,true),
new Product("Wheel3",priceParts[10],false,true),
new Product("Wheel18",priceParts[11],false,true),
new Product("Wheel22",priceParts[12],false,true),
new Product("Wheel14",priceParts[13],false,true),
new Product("Wheel11",priceParts[14],false,true),

new Product("AddOn22",1,true,true),
new Product("AddOn15",1,true,true),
new Product("AddOn14",1,true,true),
new Product("AddOn10",1,true,true),
new Product("AddOn17",1,true,true),
new Product("AddOn19",1,true,true),
new Product("AddOn7",1,true,true),
new Product("AddOn13",1,true,true),
new Product("AddOn1",priceAccessories[0],false,true),
new Product("AddOn23",priceAccessories[1],false,true),
new Product("AddOn20",priceAccessories[2],false,true),
new Product("AddOn16",priceAccessories[3],false,true),
new Product("AddOn24",priceAccessories[4],false,true),
new Product("AddOn21",priceAccessories[5],false,true),
new Product("AddOn11",priceAccessories[6],false,true),
new Product("AddOn26",priceAccessories[7],false,true),
new Product("AddOn3",priceAccessories[8],false,true),
new Product("AddOn25",priceAccessories[9],false,true),

new Product("petrolBigENGINE",7,true,true),
new Product("electricBigENGINE",8,true,true),
new Product("fourFAN",9,true,true),

new Product("petrolSmallENGINE",7,true,true),
new Product("electricSmallENGINE",8,true,true),
new Product("threeFAN",9,true,true),

new Product("fiveFAN",9,false,true),

new Product("petrolSuperENGINE",7,false,true),
new Product("electricSuperENGINE",8,false,true),
new Product("eightFAN",9,false,true),


};
        return productMatrix;
    }

    /// <summary>
    /// Concatenates every entry without a separator, for example "[Wheel1,1,True][Wheel5,5,False]".
    /// A bool prints as "True" or "False", which is the form LoadFromPlayerPrefs tests. Names must
    /// not contain ',', '[' or ']', because the parser splits on those characters.
    /// </summary>
    private void SaveDataToPlayerPrefs()
    {
        string savedData = string.Empty;
        foreach (Product product in currentProductData)
        {
            savedData += "[" + product.prefabPartName + "," + product.price + "," + product.owned + "]";
        }
        PlayerPrefs.SetString("BonusKatalogData", savedData);
    }

    private void SaveMoneyTpPlayerPrefs()
    {
        PlayerPrefs.SetInt(BONUSKATALOG_MONEY_KEY, this.hearts);
    }

    /// <summary>
    /// Returns null when no product string is saved. Otherwise it reloads hearts, peels entries off
    /// the front of the string one at a time, and splits each on commas into name, price and owned.
    /// int.Parse throws on a price that is not an integer.
    /// </summary>
    private Product[] LoadFromPlayerPrefs()
    {
        Product[] array = null;
        List<string> entries = new List<string>();

        string loadedData = PlayerPrefs.GetString("BonusKatalogData");

        if (loadedData != string.Empty)
        {
            hearts = PlayerPrefs.GetInt(BONUSKATALOG_MONEY_KEY);
            while (loadedData != string.Empty)
            {
                // Substring's second argument is a length. The first ']' index plus one works as
                // that length only because each remaining entry starts at index 0. For
                // "[A,5,False][B,1,True]" the ']' is at 10, giving "[A,5,False]" (11 characters),
                // and the loop continues on "[B,1,True]".
                string data = loadedData.Substring(loadedData.IndexOf("["), loadedData.IndexOf("]")+1);
                loadedData = loadedData.Replace(data, string.Empty);
                entries.Add(data);
            }

            array = new Product[entries.Count];
            int j = 0;
            foreach (string entry in entries)
            {
                string prefabPartName = entry.Split(",".ToCharArray())[0].Replace("[", string.Empty);
                int price = int.Parse(entry.Split(",".ToCharArray())[1]);
                // The comparison is case-sensitive, so anything other than "True" loads as not
                // owned.
                bool owned = entry.Split(",".ToCharArray())[2].Replace("]", string.Empty).Equals("True");
                array[j] = new Product(prefabPartName, price, owned,true);
                j++;
            }

        }

        return array;
    }
    #endregion

    /// <summary>
    /// Unlockar sex stycken items i sekvens ordningsföljd i currentProductData.
    /// </summary>
    public void UnlockNext()
    {
        // Scans in array order and stops once six entries have been switched; if fewer entries are
        // unavailable, it switches all of them. The change is not saved, because available is not
        // part of the stored string.
        int accessoriesToUnlock = 6;

        for (int i = 0; i < GetCurrentProductData().Length; i++)
        {
            if (accessoriesToUnlock == 0)
            {
                break;
            }
            Product product = GetCurrentProductData()[i];

            if (product.available == false)
            {
                product.available = true;
                accessoriesToUnlock--;
            }

        }
    }

    public Product[] GetCurrentProductData()
    {
        // The marker check runs on every access, so a missing marker resets the catalog and hearts
        // at the next read.
        LoadIfNeverSaved();
        return currentProductData;
    }


    /// <summary>
    /// returnar null om den inte finns.
    /// </summary>
    /// <returns></returns>
    public Product GetCurrentUnOwnedProductByType(string str)
    {
        // Matching is by substring, and the first unowned hit in array order wins. On the default
        // list "Back" yields Back4Group, while "Wheel1" yields Wheel16, because Wheel1, Wheel19,
        // Wheel17 and Wheel12 are owned.
        Product productData = null;
        for (int i = 0; i < GetCurrentProductData().Length; i++)
        {
            if (GetCurrentProductData()[i].prefabPartName.Contains(str))
            {
                if (GetCurrentProductData()[i].owned == false)
                {
                    productData = GetCurrentProductData()[i];
                    break;
                }
            }
        }
        return productData;
    }

    /// <summary>
    /// Rebuilds the defaults, resets hearts, then writes the marker and both saves. It finally
    /// reloads the list, so the working array is the parsed copy rather than the freshly built one.
    /// unlockedItems is left unchanged.
    /// </summary>
    private void LoadIfNeverSaved()
    {
        if (PlayerPrefs.GetInt(BONUSKATALOG_DATA_KEY) != 12)
        {

            currentProductData = productsMatrixLegacy();
            hearts = 999999999;
            PlayerPrefs.SetInt(BONUSKATALOG_DATA_KEY, 12);
            Debug.Log("inited datase");
            SaveDataToPlayerPrefs();
            SaveMoneyTpPlayerPrefs();
            currentProductData = LoadFromPlayerPrefs();
        }
    }

    public bool DoesPlayerOwnThisItem(string prefabName)
    {
        bool itemIsOwned = false;
        // Strips the "(Clone)" suffix that Unity adds to instantiated objects, then needs an exact
        // name match. An unknown name returns false.
        prefabName = prefabName.Replace("(Clone)", string.Empty);
        foreach (Product item in GetCurrentProductData())
        {
            if(item.prefabPartName.Equals(prefabName))
            {
                if (item.owned == true)
                {
                    itemIsOwned = true;
                }
            }
            if (itemIsOwned == true)
            {
                break;
            }
        }
        return itemIsOwned;
    }

    /// <summary>
    /// The index follows productsMatrixLegacy's order, and an index outside the array throws.
    /// </summary>
    public bool DoesPlayerOwnThisItem(int productIndex)
    {
        return GetCurrentProductData()[productIndex].owned;
    }
    /// <summary>
    /// Changes only the first exact match and does not save, so the flag is rebuilt as true on the
    /// next load.
    /// </summary>
    public void SetItemToAvailable(string prefabName)
    {
        prefabName = prefabName.Replace("(Clone)", string.Empty);
        foreach (Product item in GetCurrentProductData())
        {
            if (item.prefabPartName.Equals(prefabName))
            {
                item.available = true;
                break;
            }
        }
    }


    /// <summary>
    /// Counts the owned AddOns, fills an array of that size, and then picks one with
    /// Random.Range(0, x), whose upper bound is exclusive. With no owned AddOn the array is empty
    /// and indexing it throws; the default list owns eight.
    /// </summary>
    public string GetRandomOwnedAddonName()
    {
        int x = 0;
        foreach (Product item in GetCurrentProductData())
        {
            if (item.prefabPartName.Contains("AddOn") && item.owned == true)
            {
                x++;
            }
        }
        Product[] part = new Product[x];
        x = 0;
        foreach (Product item in GetCurrentProductData())
        {
            if (item.prefabPartName.Contains("AddOn") && item.owned == true)
            {
                part[x] = item;
                x++;
            }
        }
        return part[Random.Range(0,x)].prefabPartName;
    }

    /// <summary>
    /// Restores and saves the default list, leaving hearts and the marker as they are.
    /// </summary>
    public void ResetBonusKatalog()
    {
        currentProductData = productsMatrixLegacy();
        SaveDataToPlayerPrefs();
    }

    public void SetItemToAvailable(int productIndex)
    {
        GetCurrentProductData()[productIndex].available = true;
    }
    /// <summary>
    /// Saves the whole list straight away.
    /// </summary>
    public void SetItemToOwned(int productIndex)
    {
        GetCurrentProductData()[productIndex].owned = true;
        SaveDataToPlayerPrefs();
    }

    /// <summary>
    /// Sets owned on the argument whenever a catalog entry shares its name, then saves the
    /// catalog's own entries. The change is saved only when the argument is the catalog's instance,
    /// such as one returned by GetCurrentUnOwnedProductByType.
    /// </summary>
    public void SetItemToOwned(Product product)
    {
        foreach (Product item in GetCurrentProductData())
        {
            if (item.prefabPartName.Equals(product.prefabPartName))
            {
                product.owned = true;
            }
        }
        SaveDataToPlayerPrefs();
    }
}
