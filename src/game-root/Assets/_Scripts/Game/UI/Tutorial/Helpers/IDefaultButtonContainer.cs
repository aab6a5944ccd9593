public interface IDefaultButtonContainer
{
    UIBaseButton DefaultButton { get; }
}
