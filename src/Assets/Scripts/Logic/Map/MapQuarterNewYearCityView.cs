/*
 * A MapQuarterView that puts two optional sprites on fixed depth layers and chooses the visible
 * objects and shield state from the quarter's logic. BindLogic runs the base binding and then sets
 * only the z of each sprite. Refresh runs the base refresh, then hides the quarter if its logic is
 * unavailable. Otherwise it branches on state: unbuilt shows the broken object, building or
 * upgrading shows the building shield, and working shows the working object plus a shield driven
 * by the active contract.
 */
using UnityEngine;
using System.Linq;

public class MapQuarterNewYearCityView : MapQuarterView
{
    public GameObject m_TopSprite;
    public GameObject m_BottomSprite;

    public int m_ResourceTextureId = 990020;

    public override void BindLogic(MapQuarterLogic logic)
    {
        base.BindLogic(logic);

        if (m_TopSprite != null)
        {
            // Only z changes, so the sprite keeps the x and y it has in the prefab.
            var pos = m_TopSprite.transform.position;
            pos.z = GameGrid.CityTopLayer;
            m_TopSprite.transform.position = pos;
        }
        if (m_BottomSprite != null)
        {
            var pos = m_BottomSprite.transform.position;
            pos.z = GameGrid.BuildingsLayer;
            m_BottomSprite.transform.position = pos;
        }
    }

    public override void Refresh()
    {
        base.Refresh();

        // Unavailability is checked before state and overrides it.
        if (!m_Logic.IsAvailable)
        {
            gameObject.SetActive(false);
            UpdateShield(ShieldState.Hiden);
        }
        else if (m_Logic.State == MapQuarterState.Unbuilded)
        {
			// The shield is reparented to the unbuilt anchor and zeroed so that it sits exactly on
			// that anchor.
			m_Shield.transform.parent = m_UnbuildedShieldPosition;
			m_Shield.transform.localPosition = Vector3.zero;
			gameObject.SetActive(true);
			if (m_BrokenObject != null)
			{
				m_BrokenObject.SetActive(true);
			}
			if (m_WorkingObject != null)
			{
				m_WorkingObject.SetActive(false);
			}

            UpdateShield(ShieldState.UnbuildedMine);
        }
        else if (m_Logic.State == MapQuarterState.Building || m_Logic.State == MapQuarterState.Upgrading)
        {
            // This branch leaves the shield parent and the broken and working objects as the
            // previous refresh left them.
            gameObject.SetActive(true);
            UpdateShield(ShieldState.Building);
        }
        else if (m_Logic.State == MapQuarterState.Working)
        {
			m_Shield.transform.parent = m_BuildedShieldPosition;
			m_Shield.transform.localPosition = Vector3.zero;
			gameObject.SetActive(true);
			if (m_BrokenObject != null)
			{
				m_BrokenObject.SetActive(false);
			}
			if (m_WorkingObject != null)
			{
				m_WorkingObject.SetActive(true);
			}

            if (m_Logic.ActiveContract != null)
            {
                // Only a contract waiting to be closed or completed asks for a click; in every
                // other contract state the shield is hidden.
                if ((m_Logic.ActiveContract.State == ContractState.WaitingForClose) || (m_Logic.ActiveContract.State == ContractState.WaitingForComplete))
                {
                    Drameren.Pay pay = m_Logic.ActiveContract.GetFixedReward();

                    if (pay.m_Items != null)
                    {
                        // The shield shows the first item of the fixed reward; with no items, the
                        // previous ResourceTextureId stays.
                        ItemPrice itemPrice = pay.m_Items.FirstOrDefault();
                        if (itemPrice != null)
                        {
                            m_Shield.ResourceTextureId = itemPrice.m_ItemId;
                        }
                    }
                    UpdateShield(ShieldState.NeedClick);
                }
                else
                {
                    UpdateShield(ShieldState.Hiden);
                }
            }
            else
            {
                // With no contract, the shield goes back to the serialized default texture id.
                m_Shield.ResourceTextureId = m_ResourceTextureId;
                UpdateShield(ShieldState.Idle);
            }
        }
    }
}
