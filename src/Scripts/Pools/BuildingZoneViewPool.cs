public class BuildingZoneViewPool : GameObjectPool<BuildingZoneView>
{
	public BuildingZoneViewPool(BuildingZoneView obj, int count) : base(obj, count)
	{
	}
}
