using UnityEngine;

/// <summary>
/// Класс элемента списка контрактов
/// </summary>
public class UIContractListItem : MonoBehaviour
{
	/// <summary>
	/// Определяет, выбран ли элемент списка в данный момент
	/// </summary>
	private bool _isSelected = false;
	/// <summary>
	/// Every set starts a 0.2 s colour tween, even when the value is unchanged. Nothing happens
	/// without a background.
	/// </summary>
	public bool m_isSelected
	{
		get
		{
			return _isSelected;
		}
		set
		{
			_isSelected = value;
			if (m_background != null)
			{
				TweenColor.Begin(m_background.gameObject, 0.2f,
				                 m_isSelected
					? m_selectedColor
					: m_unselectedColor);
			}
		}
	}

	/// <summary>
	/// Объект, которому UIContractListItem будет отправлять сообщения. Для элементов списка должен совпадать с UIContractList
	/// </summary>
	public GameObject m_target;
    
	/// <summary>
	/// Цвет выбранного элемента
	/// </summary>
	[SerializeField]
	private Color m_selectedColor = Color.green;
    
	[SerializeField]
	private UILabel m_name;

	[SerializeField]
	private UILabel m_cityName;

	[SerializeField]
	private UILabel m_time;

	[SerializeField]
	private UILabel m_money;

	/// <summary>
	/// Цвет фона невыбранного элемента
	/// </summary>
	private Color m_unselectedColor;

	[SerializeField]
	private UIWidget m_background;

	/// <summary>
	/// Цвет фона активного элемента
	/// </summary>
	[SerializeField]
	private Color m_activeColor = Color.blue;
    
	/// <summary>
	/// Определяет, доступен ли для выбора данный контракт
	/// </summary>
	private bool m_available = true;

	/// <summary>
	/// Текущий выбранный контракт
	/// </summary>
	public Contract ActiveContract { get; set; }
    
	/// <summary>
	/// Множитель к длительности контракта
	/// </summary>
	[System.NonSerialized]
	public float m_ContractDurationFactor = 1;

	[SerializeField]
	private UIResourceItem m_resourceItemPrefab;

	private ContractItem m_item;
    
	/// <summary>
	/// Инициализация
	/// </summary>
	public void Init(ContractItem item, float durationFactor)
	{
		m_item = item;

		m_ContractDurationFactor = durationFactor;

		m_name.text = LocMan.GetStr(m_item.m_itemNameKey);
		
		// The shown duration is the base duration times the factor. For example, 3600 s with a
		// factor of 0.5 formats 1800 s.
		m_time.text = Drameren.Tools.GetHHMMSStime(System.TimeSpan.FromSeconds(m_item.m_duration*m_ContractDurationFactor));
		m_money.text = m_item.m_startMoneyGame.ToString();

		// An unaffordable contract shows a red price and a black background, and OnClick ignores
		// it.
		if (m_item.m_startMoneyGame > PlayerProfileManager.Instance.MoneyGame)
		{
			m_money.color = Color.red;
			m_available = false;
			m_background.color = Color.black;
		}
	}

	private CityItem _cityItem;
	public CityItem m_cityItem
	{
		get
		{
			return _cityItem;
		}
		set
		{
			_cityItem = value;
			// The setter localizes the city name at once, so the value must not be null.
			m_cityName.text = LocMan.GetStr(m_cityItem.m_itemNameKey);
		}
	}


	public int m_routeId;
    
	/// <summary>
	/// Captures the colour set in the editor as the unselected colour before Init can repaint the
	/// background black.
	/// </summary>
	void Awake()
	{
		if (m_background != null)
		{
			m_unselectedColor = m_background.color;
		}
	}
    
	void OnClick()
	{
		// No selection is made while a contract is running or while the contract is unaffordable.
		if (ActiveContract != null || !m_available)
		{
			return;
		}

		m_isSelected = true;

		if (m_target != null)
		{
			// DontRequireReceiver means a target without SelectItem is not an error.
			m_target.SendMessage("SelectItem", gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Update()
	{
		// While a contract runs, the background colour and the countdown are rewritten every
		// frame, which overrides the selection tween.
		if (ActiveContract != null)
		{
			m_background.color = m_activeColor;
			m_time.text = Drameren.Tools.GetHHMMSStime(System.TimeSpan.FromSeconds(ActiveContract.RemainingTime));
		}
	}
}
