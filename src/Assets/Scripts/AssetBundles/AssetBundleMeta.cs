/*
 * Holds one asset bundle's version, size, quality and optional flag, and converts it to and from a
 * string-keyed dictionary shaped like parsed JSON. Quality is stored as a short tag. The two
 * static helpers map tags and enum values both ways, and any unknown value falls back to All.
 */
using System.Collections.Generic;

namespace TransportEmpire.AssetBundlesContentProvider
{
	public class AssetBundleMeta
	{
		public enum QualityType
		{
			All, HD, SD
		}

		public const string QUALITY_TAG_ALL = "all";
		public const string QUALITY_TAG_HD  = "hd";
		public const string QUALITY_TAG_SD  = "sd";

		public int Version {
			get;
			set;
		}

		public long Size {
			get;
			set;
		}

		public QualityType Quality {
			get;
			set;
		}

		public bool Optional {
			get;
			set;
		}

		/// <summary>
		/// The keys must match the ones Deserialize reads, and Quality is written as its tag
		/// string.
		/// </summary>
		public Dictionary<string, object> Serialize()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();

			dict.Add("version", this.Version);
			dict.Add("size", this.Size);
			dict.Add("quality", MetaQualityToString(this.Quality));
			dict.Add("optional", this.Optional);

			return dict;
		}

		static Dictionary<string, int> s_BaseAssetBuildsDistribution;

		/// <summary>
		/// Version is unboxed as long first because a boxed long can't be cast straight to int, so
		/// the numbers must arrive boxed as long; a missing key or other type throws.
		/// </summary>
		public static AssetBundleMeta Deserialize(Dictionary<string, object> serializedMeta)
		{
			AssetBundleMeta meta = new AssetBundleMeta() {
				Version = (int)((long)serializedMeta["version"]),
				Size    = (long)serializedMeta["size"],
				Quality = MetaQualityStringToEnum((string)serializedMeta["quality"]),
				Optional = (bool)serializedMeta["optional"]
			};

			return meta;
		}

		public static string MetaQualityToString(QualityType quality)
		{
			string result = null;
			switch (quality) {
			case QualityType.HD:
				result = QUALITY_TAG_HD;
				break;
			case QualityType.SD:
				result = QUALITY_TAG_SD;
				break;
			default:
				result = QUALITY_TAG_ALL;
				break;
			}
			return result;
		}



		public static AssetBundleMeta.QualityType MetaQualityStringToEnum(string qualityTag)
		{
			QualityType result = default(QualityType);
			switch (qualityTag) {
			case QUALITY_TAG_SD:
				result = QualityType.SD;
				break;
			case QUALITY_TAG_HD:
				result = QualityType.HD;
				break;
			default:
				result = QualityType.All;
				break;
			}
			return result;
		}
	}
}
