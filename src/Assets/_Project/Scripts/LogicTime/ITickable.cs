/// An object that LogicTimeManager ticks with the elapsed game time.
public interface ITickable
{
	void Tick(float deltaTime);
}
