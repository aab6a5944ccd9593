using System.Collections.Generic;

/// A Facebook user as the Graph API describes one (id, name, installed, devices, picture).
public class FacebookUser
{
	public class Device
	{
		public string Os;
	}

	public class PictureData
	{
		public string Url;
		public bool IsSilhouette;
	}

	public class PictureInfo
	{
		public PictureData Data;
	}

	public string Id { get; private set; }

	public string Name { get; private set; }

	public bool Installed { get; private set; }

	public List<Device> Devices { get; private set; }

	public PictureInfo Picture { get; private set; }

	public static string GetPictureUrl(string facebookUserId)
	{
		return string.Format("https://graph.facebook.com/{0}/picture?type=square", facebookUserId);
	}

	public static FacebookUser Parse(Dictionary<string, object> json)
	{
		if (json == null || string.IsNullOrEmpty(json.GetString("id", null)))
			return null;

		var user = new FacebookUser();
		user.Id = json.GetString("id");
		user.Name = json.GetString("name", string.Empty);
		user.Installed = json.GetBool("installed", false);
		user.Devices = new List<Device>();
		foreach (var rawDevice in json.GetList("devices"))
		{
			var device = rawDevice as Dictionary<string, object>;
			if (device != null)
				user.Devices.Add(new Device { Os = device.GetString("os", string.Empty) });
		}
		var pictureData = json.GetData("picture").GetData("data", null);
		if (pictureData != null)
			user.Picture = new PictureInfo { Data = new PictureData { Url = pictureData.GetString("url", null), IsSilhouette = pictureData.GetBool("is_silhouette", false) } };
		return user;
	}

	public override string ToString()
	{
		return string.Format("[FacebookUser: Id={0}, Name={1}]", Id, Name);
	}
}
