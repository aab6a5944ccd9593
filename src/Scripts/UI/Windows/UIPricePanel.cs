using Drameren;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

// Note: supports only 3 types of currency/item: Silver, Gold and items having iconId as "ItemId".

// SETUP: 
// 1. place "PricePanelItem" prefab on scene
// 2. place a gameObject with a UI grid next to it, set it's arangement to horizontal (free width), pivot to center, start pos. to the left, origin to bl. 
//    stick it to the same panel as the prefab and use UIAllignedGridPlus instead of normal grid
// 3. add this script to the parent panel of 2 
// 4. (optional) provide a width per char property. characters will shift by their half of that value when grower bigger/smaller than the default 1 char

// Public methods:
// - Display(pay)       - opens panel with given price, no check is done if user actually cannot afford the deal.
// - Display(pay, bool) - opens panel and checks if use can actually afford the deal. If bool is true the item's too be colored 
public class UIPricePanel : MonoBehaviour {
    [SerializeField] private UIAllignedGridPlus m_allignedGrid;                       // this is the grid that will hold all items. Make it cover nessesery area, UIAllignedGrid is to keep it aligned

    [SerializeField]
    private float m_textCharWidth       = 22f;                                   // How wide your chars are. Used to shift items by half of that value for each char after the default 1.

    public void Display(Drameren.Pay price, bool checkLack = false) {
        List<UIPricePanelItem> panels = new List<UIPricePanelItem>();

        // piece of case-proof tech
        if (m_allignedGrid == null) { Debug.LogError(ToString() + ": No grid specified to instance items"); }
        Tools.DestroyAllChildren(m_allignedGrid.gameObject);

        string prefabPath = "Prefabs/GUI/Windows/GridItems/PricePanelItem";
        GameObject prefab = DynamicContentProvider.Load(prefabPath) as GameObject;

        #region Gold
        if (price.m_GameMoney > 0) {
            if (prefab == null) {
                Debug.LogError(ToString() + ": Could not find prefab \"" + prefabPath + "\"!");
                return;
            }

            GameObject refresher = Tools.Instantiate(prefab, m_allignedGrid.gameObject);
            refresher.name = "000_GOLD";
            UIPricePanelItem goldPanel = refresher.GetComponent<UIPricePanelItem>();
            if (goldPanel == null) {
                Debug.LogError(ToString() + ": Wrong prefab!");
                return;
            }

            goldPanel.m_IconID = 900004;
            goldPanel.m_Amount = price.m_GameMoney.ToString();
            goldPanel.m_renderLayer = gameObject.layer;
            panels.Add(goldPanel);
        }
        #endregion

        #region Silver
        if (price.m_RealMoney > 0) {
            if (prefab == null) {
                Debug.LogError(ToString() + ": Could not find prefab \"" + prefabPath + "\"!");
                return;
            }

            GameObject refresher = Tools.Instantiate(prefab, m_allignedGrid.gameObject);
            refresher.name = "111_SILVER";
            UIPricePanelItem silverPanel = refresher.GetComponent<UIPricePanelItem>();
            if (silverPanel == null) {
                Debug.LogError(ToString() + ": Wrong prefab!");
                return;
            }

            silverPanel.m_IconID = 900003;
            silverPanel.m_Amount = price.m_RealMoney.ToString();
            silverPanel.m_renderLayer = gameObject.layer;
            panels.Add(silverPanel);
        }
        #endregion

        #region Items
        if (price.m_Items != null) {
            ItemManager itemManager = PrefabData<ItemManager>.Instance;
            foreach (ItemPrice itemPrice in price.m_Items) {
                if (prefab == null) {
                    Debug.LogError(ToString() + ": Could not find prefab \"" + prefabPath + "\"!");
                    return;
                }

                BaseItem item = itemManager.GetItem(itemPrice.m_ItemId);
                if (item == null) { 
                    continue; 
                }

                GameObject refresher = Tools.Instantiate(prefab, m_allignedGrid.gameObject);
                refresher.name = string.Format("222_{0:D3}_{1:D6}", item.m_kindId, item.m_itemId);
                UIPricePanelItem panel = refresher.GetComponent<UIPricePanelItem>();
                if (panel == null) {
                    Debug.LogError(ToString() + ": Wrong prefab!");
                    return;
                }

                panel.m_IconID = itemPrice.m_ItemId;
                panel.m_Amount = itemPrice.m_Amount.ToString();
                panel.m_renderLayer = gameObject.layer;
                panels.Add(panel);
            }
        }
        #endregion

        #region Lack
        if (checkLack) {

            // cycle all items, grant lack color to all you find. If you happen to find gold or silver while looking for additional lack - grant it too
            Drameren.Pay lack = Drameren.Tools.GetWithdrawLack(price);
            foreach (ItemPrice ip in lack.m_Items) {
                ItemPrice item = ip;
                UIPricePanelItem res = panels.FirstOrDefault(x => x.m_IconID == item.m_ItemId);

                if (res != null) {
                    res.SetLackColor(true);
                }
            }

            if (lack.m_GameMoney > 0) {
                UIPricePanelItem res = panels.FirstOrDefault(x => x.m_IconID == 900004);
                if (res != null) {
                    res.SetLackColor(true);
                }
            }

            if (lack.m_RealMoney > 0) {
                UIPricePanelItem res = panels.FirstOrDefault(x => x.m_IconID == 900003);
                if (res != null) {
                    res.SetLackColor(true);
                }
            }
        }
        #endregion

        m_allignedGrid.Reposition();

        // now to the tricky part that will center your resources: 
        // we have to spread chars correctly, then express offset value. Sadly UIGrid doesn't know how to do it - it's here to space things boringly equal.
        float totalYDiff = 0f;
        foreach (UIPricePanelItem panel in panels) {
            // how many extra chars we have
            float diff = -Mathf.Max(0, panel.m_Amount.Length - 1) * m_textCharWidth;                               // number of characters, multiplied by char width - that's how much space we have
            foreach (UIPricePanelItem otherPanel in panels.Where(p=>panels.IndexOf(p) <= panels.IndexOf(panel))) { // (yes, you can nest linq)
                Vector3 refresher = otherPanel.transform.localPosition;
                refresher.x += diff;
                otherPanel.transform.localPosition = refresher;
            }
            totalYDiff += diff;
            }

        // and correct panel offset to center it in case there are two elements, for example. I can't figure out anything more flexible than this
        foreach (UIPricePanelItem panel in panels) {
            Vector3 refresher = panel.transform.localPosition;
            refresher.x -= totalYDiff / 2f;
            panel.transform.localPosition = refresher;
            }
        }
    }
