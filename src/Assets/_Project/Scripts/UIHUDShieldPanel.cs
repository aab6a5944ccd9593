using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The column of shields on the left HUD: one per owner (an offer, an event location, the social connection,
// a tutorial quest, the reputation rewards), each with the controller that runs it.
public class UIHUDShieldPanel : MonoBehaviour
{
	public UIHUDShieldView m_CommonShieldPrefab;
	public UIHUDShieldViewSocial m_SocialShieldPrefab;
	public UIHUDShieldViewOffer m_OfferShieldPrefab;
	public UIHUDShieldViewLocation m_LocationShieldPrefab;
	public UIGrid m_Grid;

	private readonly Dictionary<object, UIHUDShieldController> m_Controllers = new Dictionary<object, UIHUDShieldController>();

	public UIHUDShieldController CreateShield(object owner)
	{
		UIHUDShieldController controller = GetController(owner);
		if (controller != null)
		{
			return controller;
		}
		if (owner is NewOffer)
		{
			UIHUDShieldControllerOffer offerController = AddController<UIHUDShieldViewOffer, UIHUDShieldControllerOffer>(m_OfferShieldPrefab);
			offerController.Init((NewOffer)owner, offerController.GetComponent<UIHUDShieldViewOffer>());
			controller = offerController;
		}
		else if (owner is Location)
		{
			UIHUDShieldControllerLocation locationController = AddController<UIHUDShieldViewLocation, UIHUDShieldControllerLocation>(m_LocationShieldPrefab);
			locationController.Init((Location)owner, locationController.GetComponent<UIHUDShieldViewLocation>());
			controller = locationController;
		}
		else if (owner is ConnectToSocialManager)
		{
			UIHUDShieldControllerFacebook socialController = AddController<UIHUDShieldViewSocial, UIHUDShieldControllerFacebook>(m_SocialShieldPrefab);
			socialController.Init(socialController.GetComponent<UIHUDShieldViewSocial>());
			controller = socialController;
		}
		else
		{
			controller = AddController<UIHUDShieldView, UIHUDShieldController>(m_CommonShieldPrefab);
			controller.GetComponent<UIHUDShieldView>().OnShieldClicked += () => OnCommonShieldClicked(owner);
			controller.Init();
		}
		m_Controllers[owner] = controller;
		Reposition();
		return controller;
	}

	private TController AddController<TView, TController>(TView prefab) where TView : UIHUDShieldView where TController : UIHUDShieldController
	{
		GameObject view = Drameren.Tools.Instantiate(prefab.gameObject, m_Grid != null ? m_Grid.gameObject : gameObject);
		view.SetActive(true);
		return view.AddComponent<TController>();
	}

	private void OnCommonShieldClicked(object owner)
	{
		if (owner is Quest)
		{
			UIQuestItem.Open((Quest)owner);
		}
		else if (owner is ReputationEventManager)
		{
			ServerPendingRewardReputationLeaderboard reward = ((ReputationEventManager)owner).PendingServerRewards.FirstOrDefault();
			WindowsManager.Instance.OpenWindow("UIReputationRewardWindow", new UIReputationRewardWindow.ContextData { m_Reward = reward });
		}
	}

	public UIHUDShieldController GetController(object owner)
	{
		UIHUDShieldController controller;
		return owner != null && m_Controllers.TryGetValue(owner, out controller) ? controller : null;
	}

	public UIHUDShieldView GetView(object owner)
	{
		UIHUDShieldController controller = GetController(owner);
		return controller != null ? controller.GetComponent<UIHUDShieldView>() : null;
	}

	public void RemoveShield(object owner)
	{
		UIHUDShieldController controller = GetController(owner);
		if (controller != null)
		{
			m_Controllers.Remove(owner);
			controller.Remove();
			Destroy(controller.gameObject);
			Reposition();
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	private void Reposition()
	{
		if (m_Grid != null)
		{
			m_Grid.repositionNow = true;
		}
	}
}
