/// Game features that are locked until the player reaches them (GameFeatureUtility); a second name stands for the same feature.
public enum GameFeature
{
	Research,
	ScienceQuarter,
	EngineModification,
	Modification = EngineModification,
	Dismantle,
	Dismantling = Dismantle
}
