// Stand-in for the Unity engine (not rebuilt): WWWForm, the fields of a POST sent url-encoded.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<string> m_Fields = new List<string>();

		public void AddField(string fieldName, string value) => m_Fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value ?? ""));

		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

		public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", m_Fields));
	}
}
