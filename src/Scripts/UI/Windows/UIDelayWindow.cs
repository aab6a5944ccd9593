/// <summary>
/// Окно ожидания, которое туториал крафта пропускает через свой фильтр окон; своих полей и действий у него нет.
/// </summary>
public class UIDelayWindow : UIBaseWindow
{
}
