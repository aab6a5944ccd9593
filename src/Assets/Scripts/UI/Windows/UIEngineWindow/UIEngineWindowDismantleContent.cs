/*
 * Shows the dismantle rewards of the selected engine, wagon or their item definitions as a
 * horizontally scrolling row of resource icons, and lets the player dismantle a live engine or
 * wagon. OnDataChanged picks a display method from the runtime type of Data. Each display method
 * sets whether the dismantle button is visible and passes the reward item ids to DisplayResources,
 * which rebuilds the row. Clicking dismantle asks for confirmation and then calls the craft
 * controller. On success ObjectDismantle is raised with the result; otherwise any reported error
 * is handed to GameErrorHandler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIEngineWindowDismantleContent : UIDataWidget<object>
{
	#region Exposed to inspector
	[SerializeField] private Transform m_Container;
	[SerializeField] private UICustomDraggablePanel m_DraggablePanel;
	[SerializeField] private UILabel m_CaptionLabel;
	[SerializeField] private UIBaseButton m_ScrollLeftButton;
	[SerializeField] private UIBaseButton m_ScrollRightButton;
	[SerializeField] private UIBaseButton m_DismantleButton;
	#endregion

	/// <summary>
	/// Raised only after a successful dismantle, with this widget and the non-null result returned
	/// by the craft controller.
	/// </summary>
	public event Action<UIEngineWindowDismantleContent, DismantleResult> ObjectDismantle;

	#region Properties
	public Transform Container { get { return m_Container; } }
	public UICustomDraggablePanel DraggablePanel { get { return m_DraggablePanel; } }
	public UILabel CaptionLabel { get { return m_CaptionLabel; } }
	public UIBaseButton ScrollLeftButton { get { return m_ScrollLeftButton; } }
	public UIBaseButton ScrollRightButton { get { return m_ScrollRightButton; } }
	public UIBaseButton DismantleButton { get { return m_DismantleButton; } }
	#endregion

	#region Constants
	/// <summary>
	/// Used both as the step when arranging icons and as the per-icon width of the scroll panel, so
	/// the two stay in step.
	/// </summary>
	private const float LIST_ELEMENT_WIDTH = 276f;
	/// <summary>
	/// Distance passed to DraggablePanel.Scroll for each arrow click; the left button passes the
	/// negated value.
	/// </summary>
	private const float SCROLL_AMOUNT = 400f;
	#endregion

	#region Methods
	protected override void OnInitialize()
	{
		base.OnInitialize();

		CaptionLabel.text = LocMan.GetStr("transinfo_win_dismantle_header");
		DismantleButton.CaptionLabel.text = LocMan.GetStr("transinfo_win_dismantle_btn");

		// Handlers are attached once here rather than on every data change, so each click runs
		// each handler once.
		ScrollLeftButton.OnButtonClick += OnScrollLeftButtonClicked;
		ScrollRightButton.OnButtonClick += OnScrollRightButtonClicked;
		DismantleButton.OnButtonClick += OnDismantleButtonClicked;
	}

	protected override void OnDataChanged()
	{
		base.OnDataChanged();

		// The first matching type wins; null or any other type falls through to DisplayEmpty,
		// which clears the row and hides the dismantle button.
		if (Data is TransportEngine)
			DisplayEngineContent(Data as TransportEngine);
		else if (Data is TransportItem)
			DisplayEngineItemContent(Data as TransportItem);
		else if (Data is TransportWagon)
			DisplayWagonContent(Data as TransportWagon);
		else if (Data is WagonItem)
			DisplayWagonItemContent(Data as WagonItem);
		else
			DisplayEmpty();
	}

	private void DisplayEngineContent(TransportEngine engine)
	{
		// Only live engines and wagons show the button, matching the only two cases
		// OnDismantleButtonClicked acts on; the item-definition branches just preview rewards.
		DismantleButton.gameObject.SetActiveAndUpdateWidgets(true);
		DisplayResources(engine.DismantleRandomReward.GetRewardItemIds());
	}

	private void DisplayEngineItemContent(TransportItem engineItem)
	{
		DismantleButton.gameObject.SetActiveAndUpdateWidgets(false);
		DisplayResources(engineItem.m_DismantleRandomReward.GetRewardItemIds());
	}

	private void DisplayWagonContent(TransportWagon wagon)
	{
		DismantleButton.gameObject.SetActiveAndUpdateWidgets(true);
		DisplayResources(wagon.DismantleRandomReward.GetRewardItemIds());
	}

	private void DisplayWagonItemContent(WagonItem wagonItem)
	{
		DismantleButton.gameObject.SetActiveAndUpdateWidgets(false);
		DisplayResources(wagonItem.m_DismantleRandomReward.GetRewardItemIds());
	}

	private void DisplayEmpty()
	{
		DismantleButton.gameObject.SetActiveAndUpdateWidgets(false);
		DisplayResources(null);
	}

	private void DisplayResources(List<int> resourceItemIds)
	{
		// Old icons are destroyed first so that switching data replaces the row instead of
		// appending to it; with null ids the row is simply left empty.
		Container.DestroyChildren();

		if (resourceItemIds != null)
		{
			foreach (int item in resourceItemIds)
			{
				var uiResourceItemGameObject = Container.InstantiateChild("Prefabs/GUI/Engine/Dismantle Item");
				var uiResourceItem = uiResourceItemGameObject.GetComponent<UIResourceItem>();
				uiResourceItem.Init(item, 0, true);
			}

			Container.ArrangeChildren(new Vector3(LIST_ELEMENT_WIDTH, 0), true);

			// The panel width grows with the count: 3 rewards give 828 by 100, and 5 rewards give
			// 1380 by 100.
			DraggablePanel.Size = new Vector2(LIST_ELEMENT_WIDTH * resourceItemIds.Count, 100);
			// Four or fewer rewards reset to relative x 0.5, while five or more reset to 0, so a
			// long row starts from its left end.
			DraggablePanel.relativePositionOnReset = resourceItemIds.Count > 4 ? new Vector2(0, 0) : new Vector2(0.5f, 0);
			DraggablePanel.ResetPosition();

			// The arrows are shown only when the resized panel reports that it can move
			// horizontally, which is read after ResetPosition.
			ScrollLeftButton.gameObject.SetActive(DraggablePanel.shouldMoveHorizontally);
			ScrollRightButton.gameObject.SetActive(DraggablePanel.shouldMoveHorizontally);
		}
	}

	private void OnScrollRightButtonClicked(UIBaseControl sender)
	{
		DraggablePanel.Scroll(SCROLL_AMOUNT);
	}

	private void OnScrollLeftButtonClicked(UIBaseControl sender)
	{
		DraggablePanel.Scroll(-SCROLL_AMOUNT);
	}

	private void OnDismantleButtonClicked(UIBaseControl sender)
	{
		if (Data is TransportEngine)
		{
			// The confirmation text depends on the Broken flag. The dismantle runs only if the
			// dialog returns Ok, and Data is cast inside the callback, when the dialog closes.
			UiUtility.ShowConfirmationWindow(
				caption: LocMan.GetStr("transinfo_win_tab_dismantle"),
				message: (Data as TransportEngine).Broken ? LocMan.GetStr("transinfo_win_dismantle_broken_confirm") : LocMan.GetStr("transinfo_win_dismantle_confirm"),
				callback: result =>
				{
					if (result == UIActionWindow.DialogResult.Ok)
					{
						DismantleEngine(Data as TransportEngine);
					}
				});
		}
		else if (Data is TransportWagon)
		{
			UiUtility.ShowConfirmationWindow(
				caption: LocMan.GetStr("transinfo_win_tab_dismantle"),
				message: (Data as TransportWagon).Broken ? LocMan.GetStr("transinfo_win_dismantle_broken_confirm") : LocMan.GetStr("transinfo_win_dismantle_confirm"),
				callback: result =>
				{
					if (result == UIActionWindow.DialogResult.Ok)
					{
						DismantleWagon(Data as TransportWagon);
					}
				});
		}
	}

	private void DismantleEngine(TransportEngine engine)
	{
		// The controller may fill this with an error; a null result with no error is ignored.
		var error = new OptionalOut<GameError>();

		// A non-null result means success and is forwarded through ObjectDismantle; otherwise the
		// filled error, if any, goes to GameErrorHandler.
		DismantleResult dismantle = TransportManager.Instance.CraftController.DismantleEngine(engine, error);
		if(dismantle != null)
		{
			if(ObjectDismantle != null)
				ObjectDismantle(this, dismantle);
		}
		else
		{
			if (error.Value != null)
				GameErrorHandler.Handle(error.Value);
		}
	}

	private void DismantleWagon(TransportWagon wagon)
	{
		// Same flow as DismantleEngine, but using the controller's wagon call.
		var error = new OptionalOut<GameError>();

		DismantleResult dismantle = TransportManager.Instance.CraftController.DismantleWagon(wagon, error);
		if (dismantle != null)
		{
			if (ObjectDismantle != null)
				ObjectDismantle(this, dismantle);
		}
		else
		{
			if (error.Value != null)
				GameErrorHandler.Handle(error.Value);
		}
	}
	#endregion
}
