/*
 * Runs a horizontally scrolling carousel of contract panels. At any time only three panels are
 * placed, in the previous, active and next slots, and every other panel waits in the inactive
 * slot. Initialize builds one panel and one lamp per contract and then moves toward the last
 * enabled contract. Moves tween SlotsMovePos, which shifts m_Slots; LateUpdate watches m_Slots
 * crossing a threshold and then snaps it back one slot. At the same time it rotates the active
 * index and calls ReArrange and UpdateIndicator. FinishMove settles the slots back to zero. From
 * the start of a drag or a settle until the settle tween completes, clicks on panel buttons are
 * ignored.
 */
using System;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Drameren;

public class UIContractContainer : MonoBehaviour
{
    /// <summary>
    /// Width of one slot at scale 1. Initialize multiplies it by the ScaleObject factor into
    /// m_SlotSize, while the wrap step in LateUpdate shifts by this unscaled value.
    /// </summary>
    const float m_BaseSlotSize = 1140f;

	public float m_MoveDelta = 10f;
	public UIContractPanelBig m_contractPanelPrefab;
	public Transform m_Slots;
	public Transform m_ActiveSlot;
	public Transform m_NextSlot;
	public Transform m_PrevSlot;
	public Transform m_InactiveSlot;
	public UISwitcher[] m_Indicators;

	private UIContractPanelItemData[] m_contracts;
	private UIContractPanelBig[] m_ContractPanels;
	private int m_ActiveContractIndex;
	/// <summary>
	/// Set when a drag starts and cleared when FinishMove's tween completes or MoveTo cuts a
	/// running move. While it is set, start and transport clicks are dropped.
	/// </summary>
	private bool m_DontOpenWindows = false;
	private bool m_IsMoving = false;
	private int m_Direction;

	private Vector3 m_SlotsMovePos = Vector3.zero;
	
	private UIScrollableArea m_ScrollableArea;
	private Tweener m_MoveTweener;

	[SerializeField]
	private ScaleObject m_ScaleObject;
	private float m_SlotSize = m_BaseSlotSize;

	/// <summary>
	/// The setter moves m_Slots by the difference from the previous value instead of placing it, so
	/// a tween only adds its own motion on top of the current position.
	/// </summary>
	public Vector3 SlotsMovePos 
	{
		get {
			return m_SlotsMovePos;
		}
		set {
			var delta = value - m_SlotsMovePos;
			m_SlotsMovePos = value;

			if(m_Slots != null)
				m_Slots.Translate(delta);
		}
	}

	public UIContractPanelBig[] ContractPanels
	{
		get 
		{
			return m_ContractPanels;
		}
	}
	
	private void Awake()
	{
		m_ScrollableArea = GetComponent<UIScrollableArea>();
		if(m_ScrollableArea != null)
		{
			m_ScrollableArea.OnFinishMove += FinishMove;
			m_ScrollableArea.OnStartDrag += OnStartDrag;
		}
	}

	/// <summary>
	/// Number of real contracts. With exactly two contracts this is 2, while m_ContractPanels holds
	/// 4.
	/// </summary>
	private int m_ContractsCount;
	[SerializeField] private UIGridPlus m_LampsGrid;
	[SerializeField] private UISwitcher m_LampPrefab;
	[SerializeField] private UIScrollableContent m_ScrollableContent;

	private void OnStartDrag()
	{
		m_DontOpenWindows = true;

		// A drag hides every panel's start-button guide and stops any running tween, so the drag
		// controls the slots.
		foreach (var panel in m_ContractPanels) 
		{
			panel.HideStartButtonGuide();
		}

		if(m_MoveTweener != null)
		{
			m_MoveTweener.Kill();
		}
	}
	
	private void OnStartClick (UIContractPanelBig obj) 
	{
		if(m_DontOpenWindows)
		{
			return;
		}

		if(OnStartButtonClicked != null)
			OnStartButtonClicked(obj);
	}

	private void OnTransportClick(UIContractPanelBig obj) 
	{
		if(m_DontOpenWindows)
		{
			return;
		}

		if(OnTransportButtonClicked != null)
			OnTransportButtonClicked(obj);
	}

	public event System.Action<UIContractPanelBig> OnTransportButtonClicked;
	public event System.Action<UIContractPanelBig> OnStartButtonClicked;
	
	public void Initialize(UIContractPanelItemData[] contractDatas)
	{
        if (m_ScaleObject != null)
            m_SlotSize = m_BaseSlotSize * m_ScaleObject.GetScaleFactor();

        m_ContractsCount = contractDatas.Length;
		m_ActiveContractIndex = 0;

		// With two contracts the previous and next neighbours would be the same panel. Doubling
		// the list to A, B, A, B gives the three slots distinct panels.
		if (m_ContractsCount == 2)
		{
			contractDatas = new[] 
			{ 
				contractDatas[0], contractDatas[1], 
				contractDatas[0], contractDatas[1] 
			};
		}
        // With a single contract, drag scrolling is turned off, and MovePrev, MoveNext and
        // LateUpdate return early.
        if (m_ContractsCount == 1)
        {
            m_ScrollableContent.enabled = false;
        }
		m_contracts = contractDatas;


		var initialIndex = 0;

		// On re-initialization the old panels are unhooked and destroyed before the new ones are
		// built.
		if (m_ContractPanels != null) 
		{
			for (int i = 0; i < m_ContractPanels.Length; i++)
			{
				m_ContractPanels[i].OnTransportClick -= OnTransportClick;
				m_ContractPanels[i].OnStartClick -= OnStartClick;
				Destroy(m_ContractPanels[i].gameObject);
			}

		}

		m_ContractPanels = new UIContractPanelBig[m_contracts.Length];


		for (var i = 0; i < m_contracts.Length; i++)
		{
			m_ContractPanels[i] = Instantiate(m_contractPanelPrefab);
			m_ContractPanels[i].transform.parent = m_InactiveSlot;
			m_ContractPanels[i].transform.localScale = Vector3.one;
			m_ContractPanels[i].transform.localPosition = Vector3.zero;
				
			m_ContractPanels[i].name = i + " - Contract Panel";

			m_ContractPanels[i].OnTransportClick += OnTransportClick;
			m_ContractPanels[i].OnStartClick += OnStartClick;
			m_ContractPanels[i].Initialize(m_contracts[i]);

			// This is overwritten for each enabled contract, so it ends as the last enabled index,
			// or 0 if every contract is disabled. With the doubled list an index of 2 or 3 folds
			// back to 0 or 1.
			if (!m_contracts[i].IsDisabled) initialIndex = i;
		}

		if (m_ContractsCount == 2 && initialIndex > 1)
			initialIndex -= 2;

		// While GUIManager's lock is set, the carousel stays on index 0.
		if (!GUIManager.Instance.m_ContractAutoScrollLock)
		{
			MoveTo(initialIndex, false);
		}

		CreateIndicator();
		// Both calls use m_ActiveContractIndex, which is still 0 here. Any move started above
		// changes it later, through LateUpdate.
		UpdateIndicator ();
		ReArrange ();

	}

	public void Refresh()
	{
		foreach (var panel in m_ContractPanels) 
		{
			panel.Refresh();
		}
	}

	private void CreateIndicator()
	{
        // Lamps are rebuilt on each Initialize, one per real contract rather than one per panel.
        // Each UILampButton gets its number and this container.
        Drameren.Tools.DestroyAllChildren(((Component)m_LampsGrid).transform);

		m_Indicators = new UISwitcher[m_ContractsCount];
		
		for (int i = 0; i < m_ContractsCount; i++)
		{
			m_Indicators[i] = Instantiate(m_LampPrefab);
			m_Indicators[i].transform.parent = m_LampsGrid.transform;
			m_Indicators[i].transform.localPosition = Vector3.zero;
			m_Indicators[i].transform.localScale=Vector3.one;
			m_Indicators[i].name = i + "_Lamp";
			var lamp = m_Indicators[i].gameObject.GetComponent<UILampButton>();
			
			if (lamp != null)
			{
				lamp.m_Number = i;
				lamp.m_ContractContainer = this;
			}
		}
				
		m_LampsGrid.Reposition();
	}
	
	private void UpdateIndicator()
	{
		int index = m_ActiveContractIndex;

		// Panels 2 and 3 of the doubled list light lamps 0 and 1.
		if (m_ContractsCount == 2 && index > 1)
			index -= 2;

		for (int i = 0; i < m_Indicators.Length; i++)
		{
			m_Indicators[i].IsOn = i == index;
		}
	}

	/// <summary>
	/// Moves to the first panel whose contract item id matches. With the doubled list that is the
	/// lower index. Does nothing if no panel matches.
	/// </summary>
	public void MoveToContractItem(int contractItemId, bool showguide)
	{
		int i = 0;

		for (i = 0; i < ContractPanels.Length; i++) 
		{
			if (ContractPanels[i].ContractPanelItemData.Contract.ItemData.m_itemId == contractItemId)
			{
				MoveTo(i, showguide);
				break;
			}
		}
	}

	public void MoveTo(int index, bool showguide)
	{
		// A move that is still running is cut off first: slots snap to zero and the click block is
		// cleared.
		if (m_IsMoving && m_MoveTweener != null) 
		{
			m_MoveTweener.Kill();
			m_Slots.transform.localPosition = Vector3.zero;

			m_DontOpenWindows = false;
			m_IsMoving = false;
			m_SlotsMovePos = Vector3.zero;
		}

		if (m_ActiveContractIndex == index) 
		{
			if(showguide)
			{
				ShowGuideActiveContract();
			}
			return;
		}
		
		
		
		// The tween does not set the active index. It slides by one slot width per step, and
		// LateUpdate advances the index as the threshold is crossed. From 0 to 2 with a slot of
		// 1140, it moves -2280 over min(2, 2) = 2 seconds. Each step takes 1 second, up to a cap
		// of 2.
		var delta = index - m_ActiveContractIndex;
		var move = m_SlotSize * -delta;
		
		m_IsMoving = true;
		
		var movePos = new Vector3(m_SlotsMovePos.x + move, 0f, 0f);
		var duration = Mathf.Min(1f*Mathf.Abs(delta), 2f);
		
		m_MoveTweener = DOTween.To
		(
			() => {return SlotsMovePos;}, 
			(v) => {SlotsMovePos = v;}, 
			movePos,
			duration
		)
		.OnComplete(()=>{FinishMove(); if(showguide){ShowGuideActiveContract();}});
	}
	
	public void MovePrev()
	{
		if (m_ContractsCount == 1) return;

		m_IsMoving = true;

		if(m_MoveTweener != null)
		{
			m_MoveTweener.Kill();
		}

		// A positive shift pushes x above 500, so LateUpdate steps the index back. MoveNext shifts
		// the other way.
		var movePos = new Vector3(m_SlotsMovePos.x + m_SlotSize, 0f, 0f);
		var duration = 0.5f;

		m_MoveTweener = DOTween.To
		(
			() => {return SlotsMovePos;}, 
			(v) => {SlotsMovePos = v;}, 
			movePos,
			duration
		)
		.OnComplete(FinishMove);
	}
	
	public void MoveNext()
	{
		if (m_ContractsCount == 1) return;

		m_IsMoving = true;

		if(m_MoveTweener != null)
		{
			m_MoveTweener.Kill();
		}

		var movePos = new Vector3(m_SlotsMovePos.x - m_SlotSize, 0f, 0f);
		var duration = 0.5f;

		m_MoveTweener = DOTween.To
		(
			() => {return SlotsMovePos;}, 
			(v) => {SlotsMovePos = v;}, 
			movePos,
			duration
		)
		.OnComplete(FinishMove);
	}

	private void ShowGuideActiveContract()
	{
		m_ContractPanels[m_ActiveContractIndex].ShowStartButtonGuide();
	}
	
	/// <summary>
	/// Cuts the current tween and starts the SavedDOLocalMove tween toward local zero; clicks are
	/// allowed again only when it completes. m_SlotsMovePos is zeroed so the next tween measures
	/// from zero.
	/// </summary>
	private void FinishMove()
	{
		if(m_MoveTweener != null)
		{
			m_MoveTweener.Kill();
		}
		
		m_MoveTweener = TweenerExtentions.SavedDOLocalMove(m_Slots, Vector3.zero, 0.5f).OnComplete(()=>
		{
			m_DontOpenWindows = false;
		});
		m_IsMoving = false;

		m_SlotsMovePos = Vector3.zero;
	}
		
	void LateUpdate()
	{
		if (m_ContractsCount == 1) return;

		if ((m_ScrollableArea != null && m_ScrollableArea.ShouldMove) || m_IsMoving)
		{
			// Above 500, slots jump back by one base slot and the active index steps back with
			// wrap. Below -600 the reverse happens. With four panels, index 0 steps back to 3 and
			// index 3 steps forward to 0.
			if (m_Slots.localPosition.x > 500f)
			{
				var pos = m_Slots.transform.localPosition;
			
				pos.x-=m_BaseSlotSize;

				m_Slots.transform.localPosition = pos;
			
				
				var i = m_ActiveContractIndex - 1 < 0 ? m_ContractPanels.Length-1 : m_ActiveContractIndex - 1;
				m_ActiveContractIndex = i;
				ReArrange();
				UpdateIndicator();
			}
			else if (m_Slots.localPosition.x < -600f)
			{
				var pos = m_Slots.localPosition;
				
				pos.x+=m_BaseSlotSize;
				m_Slots.localPosition = pos;
							
				var i = m_ActiveContractIndex + 1 > m_ContractPanels.Length - 1 ? 0 : m_ActiveContractIndex + 1;
				m_ActiveContractIndex = i;
				ReArrange();
				UpdateIndicator();
			}
		}
	}
	
	/// <summary>
	/// With four panels and active 0, panel 3 goes to previous, panel 1 to next and panel 2 to
	/// inactive. With one contract only the active slot is used. With none, nothing is placed.
	/// </summary>
	private void ReArrange()
	{
		if (m_ContractsCount > 1)
		{
			var max = m_ContractPanels.Length - 1;

			var prevIndex = m_ActiveContractIndex - 1 < 0 ? max : m_ActiveContractIndex - 1;
			var nextIndex = m_ActiveContractIndex + 1 > max ? 0 : m_ActiveContractIndex + 1;
			
			for (int i = 0; i < m_ContractPanels.Length; i++) 
			{
				if (i == prevIndex)
				{
					m_ContractPanels[i].transform.parent = m_PrevSlot;
					m_ContractPanels[i].transform.localPosition = Vector3.zero;
				}
				else if (i == m_ActiveContractIndex)
				{
					m_ContractPanels[i].transform.parent = m_ActiveSlot;
					m_ContractPanels[i].transform.localPosition = Vector3.zero;
				}
				else if (i == nextIndex)
				{
					m_ContractPanels[i].transform.parent = m_NextSlot;
					m_ContractPanels[i].transform.localPosition = Vector3.zero;
				}
				else
				{
					m_ContractPanels[i].transform.parent = m_InactiveSlot;
					m_ContractPanels[i].transform.localPosition = Vector3.zero;
				}
			}
		}
		else if (m_ContractsCount == 1)
		{
			m_ContractPanels[0].transform.parent = m_ActiveSlot;
			m_ContractPanels[0].transform.localPosition = Vector3.zero;
		}
	}
}
