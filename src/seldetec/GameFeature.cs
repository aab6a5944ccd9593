/// Game features that are locked until the player reaches them (GameFeatureUtility).
public enum GameFeature
{
	Research,
	ScienceQuarter,
	EngineModification,
	Modification,
	Dismantle,
	Dismantling
}
