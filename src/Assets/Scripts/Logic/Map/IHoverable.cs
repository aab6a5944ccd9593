/// <summary>
/// Объект карты, подсвечиваемый под курсором.
/// </summary>
public interface IHoverable
{
    void OnHover(bool hover);
}
