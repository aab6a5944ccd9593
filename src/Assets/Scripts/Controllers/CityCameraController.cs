/// <summary>
/// Камера экрана города: те же масштаб и наведение, что у камеры карты.
/// </summary>
public class CityCameraController : MapCameraController
{
}
