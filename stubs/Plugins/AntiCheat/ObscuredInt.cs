// Stand-in for Anti-Cheat Toolkit (not rebuilt): CodeStage.AntiCheat.ObscuredTypes, an int kept as a plain value.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	[System.Serializable]
	public struct ObscuredInt
	{
		private int m_Value;

		private ObscuredInt(int value) { m_Value = value; }

		public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
		public static implicit operator int(ObscuredInt value) => value.m_Value;
		public override string ToString() => m_Value.ToString();
	}
}
