/// The boat that sails along a water route while it is being built.
public class Kater : TieLayer
{
	protected override System.Collections.IList Builders
	{
		get { return TransportManager.Instance.Katers; }
	}
}
