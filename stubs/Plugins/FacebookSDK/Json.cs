// Stand-in for the Facebook SDK (not rebuilt): its MiniJSON copy, handed on to the MiniJSON stand-in.
namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json) => global::MiniJSON.Json.Deserialize(json);

		public static string Serialize(object obj) => global::MiniJSON.Json.Serialize(obj);
	}
}
