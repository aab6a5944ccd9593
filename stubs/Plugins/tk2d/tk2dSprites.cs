// Stand-in for 2D Toolkit (not rebuilt): sprite collections and sprites that keep their collection, sprite id, color and scale.
using System;
using UnityEngine;

public static class tk2dSystem
{
	public static string CurrentPlatform { get; set; } = "";
}

[Serializable]
public class tk2dSpriteDefinition
{
	public string name = "";
	public Vector3[] untrimmedBoundsData = new Vector3[2];

	public Bounds GetUntrimmedBounds() => new Bounds(untrimmedBoundsData[0], untrimmedBoundsData[1]);
}

// A collection stands in for a whole atlas: a sprite it does not list yet is a blank placeholder added on first use.
public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	public int GetSpriteIdByName(string name)
	{
		int id = Array.FindIndex(spriteDefinitions, d => d != null && d.name == name);
		if (id < 0)
		{
			id = spriteDefinitions.Length;
			Definition(id).name = name;
		}
		return id;
	}

	internal tk2dSpriteDefinition Definition(int id)
	{
		if (id >= spriteDefinitions.Length)
		{
			Array.Resize(ref spriteDefinitions, id + 1);
		}
		return spriteDefinitions[id] ?? (spriteDefinitions[id] = new tk2dSpriteDefinition());
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] private tk2dSpriteCollectionData collection;
	[SerializeField] protected int _spriteId;
	[SerializeField] private Color _color = Color.white;
	[SerializeField] private Vector3 _scale = Vector3.one;

	public tk2dSpriteCollectionData Collection => collection;
	public int spriteId { get => _spriteId; set => _spriteId = value; }
	public Color color { get => _color; set => _color = value; }
	public Vector3 scale { get => _scale; set => _scale = value; }

	public float colorAlpha
	{
		get => _color.a;
		set => _color.a = value;
	}

	public tk2dSpriteDefinition CurrentSprite => collection != null && _spriteId >= 0 ? collection.Definition(_spriteId) : null;

	public int GetSpriteIdByName(string name) => collection != null ? collection.GetSpriteIdByName(name) : -1;

	public bool SetSprite(string spriteName)
	{
		if (collection == null)
		{
			// the atlas is missing art: a blank collection stands in for it
			collection = gameObject.AddComponent<tk2dSpriteCollectionData>();
		}
		_spriteId = collection.GetSpriteIdByName(spriteName);
		return true;
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		_spriteId = newSpriteId;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dTiledSprite : tk2dBaseSprite
{
	[SerializeField] private Vector2 _dimensions = new Vector2(50f, 50f);

	public Vector2 dimensions { get => _dimensions; set => _dimensions = value; }
}

public class tk2dUICamera : MonoBehaviour
{
}
