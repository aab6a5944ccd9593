using System;

public interface IRapidObject
{
	event Action<float> OnUpdateTime;
	event Action OnCloseRapidWindow;
	int ID { get; }
	float Timer { get; }
	string TitleLabel { get; }
	string TimerLabel { get; }
	string PriceLabel { get; }
	Drameren.Pay RapidPrice { get; }
	bool Rapid();
}
