/*
 * Button standing for one city item. BindCity looks the item up by id, keeps it as CityItem and
 * shows its localized name. A click raises OnButtonClick with this button, and ButtonEnabled shows
 * or hides the button object.
 */
using System;
using UnityEngine;

public class UICityButton : MonoBehaviour
{
    public UILabel buttonLabel;
    public GameObject buttonObject;
    public event Action<UICityButton> OnButtonClick;

    private void OnClick()
    {
        if (OnButtonClick != null)
        {
            OnButtonClick(this);
        }
    }

    public CityItem CityItem { get; private set; }

    public bool ButtonEnabled
    {
        get
        {
            return this.buttonObject.activeSelf;
        }
        set
        {
            buttonObject.SetActive(value);
        }
    }

    public void BindCity(Int32 cityItemId)
    {
        this.CityItem = PrefabData<ItemManager>.Instance.GetItem(cityItemId) as CityItem;
        this.buttonLabel.text = LocMan.GetStr(this.CityItem.m_itemNameKey);
    }
}
