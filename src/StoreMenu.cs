/*
 * Runs the ship store. Each Shippy pairs a model with its price, unlock state and store images.
 * GameController's static activeShip and activeUnlockedShips hold the selection and a
 * comma-separated list of unlocked shipIndex values. Init must run before any selection, because
 * it sets currShip and shows only the active model. OpenStore rebuilds every entry's look from the
 * saved list, and BuyShip selects or buys a ship and then rewrites the list through
 * GameController. Escape closes the store.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class Shippy
{
    public int shipIndex; // zero index in ship list
    public GameObject obj;
    public int price;
    public bool unlocked;
    public Image selectedImg;
    public Image artImg;
    public Text priceTxt;
}

public class StoreMenu : MonoBehaviour {

    [Header("Models")]
    public Shippy[] shipz;
    public GameObject RootUI;
    /// <summary>
    /// Controls whether SelectShip touches the selection markers; it is true only between OpenStore
    /// and CloseStore.
    /// </summary>
    bool isOnStore;

    [Header("Current")]
    public GameObject currShip;

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            CloseStore();
        }
    }

    /// <summary>
    /// currShip is set before SelectShip because SelectShip hides the current model first. All
    /// models are hidden so that only the active ship shows.
    /// </summary>
    public void Init()
    {
        currShip = shipz[GameController.activeShip].obj;

        foreach (var item in shipz)
        {
            item.obj.SetActive(false);
        }
        SelectShip(GameController.activeShip);
        
    }
   
    public void OpenStore()
    {
        RootUI.SetActive(true);
        isOnStore = true;
        LoadUnlockedShipsByIndex(GameController.activeUnlockedShips);

        if (GUIManager.guiInstance.IsVideoAdReady())
        {
            GUIManager.guiInstance.AdPlusBonusObj.SetActive(true);
        }
        else
        {
            GUIManager.guiInstance.AdPlusBonusObj.SetActive(false);
        }
    }

    public void CloseStore()
    {
        RootUI.SetActive(false);
        isOnStore = false;
    }

    /// <summary>
    /// An unlocked ship is simply selected. A locked ship is bought if the tokens cover its price;
    /// for example, a price of 500 with 600 tokens leaves 100. With too few tokens nothing changes,
    /// but the unlocked list is still saved.
    /// </summary>
    public void BuyShip(int index)
    {
        if (shipz[index].unlocked)
        {
            SelectShip(index);
        }
        else if (GameController.tokenScore >= shipz[index].price)
        {
            GameController.Instance.AddTokenScore(-shipz[index].price);
            GameController.Instance.SaveTokenScore();
            
            shipz[index].unlocked = true;
            SelectShip(index);
            Color c = shipz[index].artImg.color;
            c.a = 1f;
            shipz[index].artImg.color = c;
            shipz[index].priceTxt.gameObject.SetActive(false);
        }

        SaveAllUnlocked(index);
    }

    void SelectShip(int index)
    {
        if (isOnStore)
        {
            foreach (var item in shipz)
            {
                item.selectedImg.gameObject.SetActive(false);
            }
        }

        currShip.SetActive(false);
        currShip = shipz[index].obj;
        currShip.SetActive(true);
        GameController.activeShip = index;
        
        if (isOnStore)
        {
            shipz[index].selectedImg.gameObject.SetActive(true);
        }
        

        // Only unlocked ships are stored as the saved selection.
        if (shipz[index].unlocked)
        {
            GameController.Instance.SaveSelectedShip(index);
        } 
    }

    void SaveAllUnlocked(int selectedShipIndex)
    {
        List<string> allUnlocked = new List<string>();
        foreach (Shippy item in shipz)
        {        
            if (item.unlocked)
            {
                allUnlocked.Add(item.shipIndex.ToString());
            }
        }
        // For example, entries with shipIndex 0 and 2 unlocked are saved as "0,2".
        string active = String.Join(",", allUnlocked.ToArray());
        GameController.activeUnlockedShips = active;
        GameController.Instance.SaveUnlockedShips(active);
    }

    void LoadUnlockedShipsByIndex(string usi)
    {
        // Every comma-separated piece must parse as an integer, because int.Parse throws
        // otherwise. Entries are matched on shipIndex, not on array position.
        List<int> actShips = System.Linq.Enumerable.ToList(Array.ConvertAll(usi.Split(','), int.Parse));

        foreach (Shippy item in shipz)
        {
            if (actShips.Contains(item.shipIndex))
            {
                item.unlocked = true;

                Color c = item.artImg.color;
                c.a = 1f;
                item.artImg.color = c;
                item.priceTxt.gameObject.SetActive(false);
            }
            else
            {
                // Locked ships show at half alpha with their price visible.
                item.unlocked = false;

                Color c = item.artImg.color;
                c.a = 0.5f;
                item.artImg.color = c;
                item.priceTxt.gameObject.SetActive(true);
                item.priceTxt.text = item.price.ToString();
            }

            if(item.shipIndex == GameController.activeShip)
            {                
                item.selectedImg.gameObject.SetActive(true);
            }
            else
            {
                item.selectedImg.gameObject.SetActive(false);
            }
        }
    }
}
