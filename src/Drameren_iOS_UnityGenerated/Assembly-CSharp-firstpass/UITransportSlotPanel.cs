/*
 * Shows a train's slots as textures: the first slot is the engine and each later slot one wagon.
 * Display hands any held textures back to ImageManager, then requests new ones, using the
 * configured empty-slot texture ids for a missing engine or a null wagon and hiding slots beyond
 * the wagon count. Slot buttons are mapped by list position: button 0 raises OnEngineSlotClick and
 * button n raises OnWagonSlotClick with wagon index n-1. OnDestroy releases the textures again so
 * fetched ones are handed back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Drameren;

public class UITransportSlotPanel : MonoBehaviour
{
	[SerializeField]
	public List<UITexture> m_SlotTextures;

	[SerializeField]
	private List<UIBaseButton> m_SlotButtons;

	[SerializeField]
	private int m_EmptyEngineSlotTextureId = 990003;

	[SerializeField]
	private int m_EmptyWagonSlotTextureId = 990004;

	public event Action<UITransportSlotPanel> OnEngineSlotClick;

	public event Action<UITransportSlotPanel, int> OnWagonSlotClick;

	private void Start()
	{
		this.Initialize();
	}

	private void OnDestroy()
	{
		this.ReleaseTextures();
	}

	private void Initialize()
	{
		using (List<UIBaseButton>.Enumerator enumerator = this.m_SlotButtons.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UIBaseButton current = enumerator.Current;
				if (current != null)
				{
					current.OnButtonClick += new Action<UIBaseControl>(this.OnSlotButtonClicked);
				}
			}
		}
	}

	private void OnSlotButtonClicked(UIBaseControl button)
	{
		// IndexOf gives -1 for a control not in m_SlotButtons, which matches neither branch.
		int num = this.m_SlotButtons.IndexOf(button as UIBaseButton);
		if (num == 0)
		{
			if (this.OnEngineSlotClick != null)
			{
				this.OnEngineSlotClick(this);
			}
		}
		else if (num > 0 && this.OnWagonSlotClick != null)
		{
			this.OnWagonSlotClick(this, num - 1);
		}
	}

	public void Display(TransportEngine engine, List<TransportWagon> wagons)
	{
		// Release comes before the early returns, so old textures are handed back even when
		// nothing new is shown.
		this.ReleaseTextures();
		ImageManager instance = ImageManager.Instance;
		if (instance == null)
		{
			return;
		}
		if (this.m_SlotTextures.Count == 0)
		{
			return;
		}
		if (this.m_SlotTextures[0] != null && engine != null)
		{
			this.m_SlotTextures[0].mainTexture = instance.GetTexture(engine.ItemData.m_itemId, TextureType._256);
		}
		else
		{
			this.m_SlotTextures[0].mainTexture = instance.GetTexture(this.m_EmptyEngineSlotTextureId);
		}
		// Wagons beyond the available slots are dropped, e.g. 4 textures and 5 wagons show wagons
		// 0 to 2.
		int num = Mathf.Min(this.m_SlotTextures.Count - 1, wagons.Count);
		for (int i = 0; i < num; i++)
		{
			this.m_SlotTextures[i + 1].enabled = true;
			if (wagons[i] != null)
			{
				this.m_SlotTextures[i + 1].mainTexture = instance.GetTexture(wagons[i].ItemData.m_itemId, TextureType._256);
			}
			else
			{
				this.m_SlotTextures[i + 1].mainTexture = instance.GetTexture(this.m_EmptyWagonSlotTextureId);
			}
		}
		// Starts just after the last filled wagon slot, e.g. num 2 hides indices 3 upward.
		for (int i = num + 1; i < this.m_SlotTextures.Count; i++)
		{
			if (this.m_SlotTextures[i] != null)
			{
				this.m_SlotTextures[i].enabled = false;
			}
		}
	}

	private void ReleaseTextures()
	{
		ImageManager instance = ImageManager.Instance;
		if (instance != null)
		{
			using (List<UITexture>.Enumerator enumerator = this.m_SlotTextures.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					UITexture current = enumerator.Current;
					if (current != null && current.mainTexture != null)
					{
						instance.ReleaseTexture(current.mainTexture);
						current.mainTexture = null;
					}
				}
			}
		}
	}
}
