/*
 * Shows the cost of a map building's next upgrade and starts the upgrade when the player can pay.
 * OnOpened takes the MapBuildingLogic from the window context, hooks the two buttons and the
 * building's state event, then CreateResourceList fills the time slot and price grid from
 * NextItemData. When more than three prices are shown, it also widens the frame. OnClosed removes
 * the same handlers, so every open must be paired with a close. The window closes itself when the
 * building leaves the Working state or after a successful upgrade purchase.
 */
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

public class UIMapBuildingUpgradeWindow : UIBaseWindow, IDefaultButtonContainer
    {
        #region Fields

        [SerializeField] private UIBaseButton m_closeButton;

        [SerializeField] private UIBaseButton m_upgradeButton;
        [SerializeField] private UIAllignedGridPlus m_resourceList;

        [SerializeField] private GameObject m_Time;

        [SerializeField] private List<UISprite> m_resizeBackgrounds;
        [SerializeField] private List<GameObject> m_resizeObjects;

        /// <summary>
        /// Building whose NextItemData is shown. It is set from the open context, so it is null
        /// when the context is not a MapBuildingLogic.
        /// </summary>
        private MapBuildingLogic m_MapBuilding;

        #endregion

        /// <summary>
        /// The upgrade button is exposed as the container's default action.
        /// </summary>
        public UIBaseButton DefaultButton { get { return m_upgradeButton;} }

        protected override void OnOpened(object context)
        {
            // `as` yields null for any other context type, and the state subscription below is
            // then skipped.
            m_MapBuilding = context as MapBuildingLogic;
            
            m_closeButton.OnButtonClick += OnCloseButtonClick;
            m_upgradeButton.OnButtonClick += OnUpgradeButtonClick;
            
            if (m_MapBuilding != null)
            {
                m_MapBuilding.OnStateChange += OnStateChange;
            }

            CreateResourceList();
        }

        private void OnStateChange(MapBuildingLogic arg1, MapBuildingState state)
        {
            // Reads the stored building's State rather than the state argument. Any state other
            // than Working closes the window.
            if(m_MapBuilding.State != MapBuildingState.Working)
                Close();
        }

        protected override void OnClosed()
        {
            if (m_MapBuilding != null)
            {
                m_MapBuilding.OnStateChange -= OnStateChange;
            }

            m_closeButton.OnButtonClick -= OnCloseButtonClick;
            m_upgradeButton.OnButtonClick -= OnUpgradeButtonClick;
        }

        private void CreateResourceList()
        {
            // Both containers are emptied first so that items from an earlier call are not shown
            // twice.
            Drameren.Tools.DestroyAllChildren(m_resourceList.transform);
            Drameren.Tools.DestroyAllChildren(m_Time.transform);
            
            var deliveryTime = Drameren.Tools.CreateResourceItem(m_Time, "ResourceItem");
            deliveryTime.Init(UIResourceItem.CLOCK, m_MapBuilding.NextItemData.m_deliveryTime);
            
            // Counts the entries placed in the price grid. The delivery time sits in its own
            // container and is not counted.
            var priceCount = 0;
            
            if(m_MapBuilding.NextItemData.m_priceReal>0)
            {
                var realResource = Drameren.Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
                realResource.Init(UIResourceItem.GOLD, m_MapBuilding.NextItemData.m_priceReal);
                priceCount++;
            }

            if (m_MapBuilding.NextItemData.m_priceGame > 0)
            {
                var gameResource = Drameren.Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
                gameResource.Init(UIResourceItem.SILVER, m_MapBuilding.NextItemData.m_priceGame);
                priceCount++;
            }
                        
            // The button uses the gold sprite only when the real-currency price is positive.
            // Otherwise it is blue, including prices made only of game currency or items.
            m_upgradeButton.GetComponentInChildren<UISprite>().spriteName = m_MapBuilding.NextItemData.m_priceReal > 0 ? "gold_button" : "blue_button";
            foreach (var itemPrice in m_MapBuilding.NextItemData.m_priceItems)
            {
                var itemResource = Drameren.Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
                itemResource.Init(itemPrice.m_ItemId, itemPrice.m_Amount);
                priceCount++;
            }
            
            // Lays out the entries just created as grid cells.
            m_resourceList.Reposition();

            // Three entries fit without resizing, and each extra entry adds one cellWidth.
            // Example: 5 prices and cellWidth 100 give deltaX (5-3)*100 = 200.
            if (priceCount > 3)
            {
                float deltaX = (priceCount - 3) * m_resourceList.cellWidth;
                foreach (var back in m_resizeBackgrounds)
                {
                    back.transform.localScale += new Vector3(deltaX, 0, 0);
                }

                foreach (var go in m_resizeObjects)
                {
                    // Objects with x > 0 move right by half of deltaX and all others move left by
                    // half, so each side takes half the added width. With deltaX 200, an object at
                    // x 50 goes to 150.
                    go.transform.localPosition += go.transform.localPosition.x > 0 ? new Vector3(deltaX/2, 0, 0) : new Vector3(-deltaX/2, 0, 0);
                }
            }
        }

        private void CloseWindow()
        {
            this.Close();
        }

        private void OnCloseButtonClick(UIBaseControl obj)
        {
          CloseWindow();  
        }

        private void OnUpgradeButtonClick(UIBaseControl obj)
        {
            // CheckWithdraw gets the price, a purpose key, the building's name key and this same
            // handler as a callback for a repeated attempt. The upgrade starts and the window
            // closes only when it returns true.
            if(Drameren.Tools.CheckWithdraw(m_MapBuilding.NextItemData.GetPrice(), "shop_purpose_upgrade", m_MapBuilding.ItemData.m_itemNameKey, () => OnUpgradeButtonClick(obj)))
            {
                m_MapBuilding.StartUpgrading();
                CloseWindow();    
            }
        }

        public void ShowUpgradeGuide(int[] IDs)
        {
            // Checks whether any given ID matches an m_itemId among the building's upgrade items.
            // An empty array gives false, which cancels the action queue.
            if (IDs.Any(x => m_MapBuilding.UpgradesItemData.Any(y => y.m_itemId == x)))
            {
                // The guide is optional: if the upgrade button has no BaseGuide, nothing is shown
                // and the queue is left as it is.
                var guide = m_upgradeButton.GetComponent<BaseGuide>();
                if (guide != null)
                {
                    guide.ShowGuide();
                }
            }
            else
            {
                ActionQueue.CancelActionQueue();
            }
        }
    }
