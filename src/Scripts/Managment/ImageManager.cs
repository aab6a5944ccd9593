/*
 * Hands out item images by numeric id and size variant, plus standalone textures by resource name,
 * and counts uses so assets can be unloaded. An id first passes through a remap table read from a
 * settings asset, following chains of mappings to a final id. ImageContainer then keeps one Image
 * per id and variant and loads it from Textures/Items on first use. It falls back to other
 * variants and finally to a no_texture placeholder. Callers pair each GetTexture with
 * ReleaseTexture and each GetDynTexture with ReleaseDynTexture; when a count drops to zero, the
 * asset is unloaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class ImageManager
{
    public const int PASSENGERS = 990010;

    public const int EMPTY_IMAGE = 900000;
    public const int CLOCK_IMAGE = 900001;
    public const int COAL_IMAGE = 900002;
    public const int GOLD_IMAGE = 900003;
    public const int SILVER_IMAGE = 900004;
    public const int EXP_IMAGE = 900005;
    public const int ATTENTION = 900006;
    public const int CONSTRUCT = 900007;
    public const int DESTROY = 900014;
    public const int ROAD = 900008;
    public const int SILVER_COIN = 900009;
    public const int GOLD_COIN = 900010;

    public const int UNBUILDED_MINE = 900011;
    public const int BUILDING_ZONE = 900013;
    public const int CITY_REPUTATION = 900014;

    public const int TRAIN_IMAGE = 900016;
    public const int SHIP_IMAGE = 900017;
    public const int AIR_IMAGE = 900018;

    public const int DROP_IMAGE = 900020;
    public const int USER_RATING_IMAGE = 900021;
    public const int CHEST_IMAGE = 900022;

    public const int TRAIN_SILHOUETTE = 990003;
    public const int WAGON_SILHOUETTE = 990004;
    public const int WATER_SILHOUETTE = 990005;
    public const int AIR_SILHOUETTE = 990008;

    public const int ADMINISTRATORS_IMAGE = 3066;

    #region Singleton

    private static ImageManager m_instance;

    private ImageContainer m_ImageContainer = new ImageContainer();
    /// <summary>
    /// Maps a destination id to the source id whose image it borrows; filled by Refresh.
    /// </summary>
    private Dictionary<int, int> m_ImageResolveTable = new Dictionary<int, int>();

    /// <summary>
    /// Both tables point at the same TextureInfo, so a dynamic texture is found by name when
    /// loading and by reference when releasing.
    /// </summary>
    private Dictionary<string, TextureInfo> m_TextureByNameTable = new Dictionary<string, TextureInfo>();
    private Dictionary<Texture, TextureInfo> m_TextureByRefTable = new Dictionary<Texture, TextureInfo>();

    static public ImageManager Instance
    {
        get
        {
            // Created on first access; the constructor reads the resolve table right away.
            if (m_instance == null)
            {
                m_instance = new ImageManager();
            }
            return m_instance;
        }
    }

    public ImageManager()
    {
        Refresh();
    }

    #endregion

    #region Public

    public Texture GetTexture(int id)
    {
        // Defaults to the _32 variant.
        return GetTexture(id, TextureType._32);
    }

    public Texture GetTexture(int id, TextureType type)
    {
        // Remapping happens before the lookup, so Image entries are keyed by the final id, not the
        // one requested.
        int finalId = ResolveId(id);
        return m_ImageContainer.GetTexture(finalId, type);
    }

    public void ReleaseTexture(Texture texture)
    {
        // Only textures the container recorded as loaded by an Image are released; others, such as
        // the no_texture placeholder, are ignored.
        m_ImageContainer.ReleaseTexture(texture);
    }

    public Texture GetDynTexture(string name)
    {
        TextureInfo info;
        if (m_TextureByNameTable.TryGetValue(name, out info))
        {
            // A cache hit adds a reference and returns the same instance, so each hit needs its
            // own ReleaseDynTexture.
            info.m_RefCount++;
            return info.m_Texture;
        }

        info = new TextureInfo();

        info.m_Texture = DynamicContentProvider.Load(name) as Texture;
        if (info.m_Texture != null)
        {
            // A first successful load starts the count at one.
            info.m_RefCount++;
            info.m_Name = name;

            m_TextureByNameTable[name] = info;
            m_TextureByRefTable[info.m_Texture] = info;

            return info.m_Texture;
        }

        // Failures are not cached, so the next call tries the load again.
        Debug.LogWarning("Cannot load texture with name '" + name + "'");
        return null;
    }

    public bool ReleaseDynTexture(Texture texture)
    {
        if (texture == null)
        {
            Debug.LogWarning("Texture is null");
            return false;
        }

        TextureInfo info;
        if (m_TextureByRefTable.TryGetValue(texture, out info))
        {
            info.m_RefCount--;
            // At zero, both table entries are removed and the asset is unloaded; true is returned
            // whether or not this release was the last.
            if (info.m_RefCount <= 0)
            {
                m_TextureByRefTable.Remove(info.m_Texture);
                m_TextureByNameTable.Remove(info.m_Name);

                Resources.UnloadAsset(info.m_Texture);
            }
            return true;
        }

        Debug.LogWarning("Texture '" + texture + "' is not in cache");
        return false;
    }

    public void Refresh()
    {
        ImageManagerSettings settings = DynamicContentProvider.Load("GameData/Settings/ImageManagerSettings", typeof(ImageManagerSettings)) as ImageManagerSettings;
        if (settings != null && settings.m_ImageResolveData != null)
        {
            foreach (ImageResolveData irs in settings.m_ImageResolveData)
            {
                // A later entry with the same destination id overwrites an earlier one; keys are
                // never cleared, so a repeat Refresh only adds or overwrites.
                m_ImageResolveTable[irs.m_DstItemId] = irs.m_SrcItemId;
            }
        }
    }

    public int ResolveId(int itemId)
    {
        // Unmapped ids come back unchanged.
        if (!m_ImageResolveTable.ContainsKey(itemId))
            return itemId;

        int currentItemId = itemId;
        // Follows the chain until an id has no mapping: with 5 mapped to 7 and 7 mapped to 9,
        // ResolveId(5) returns 9.
        while (true)
        {
            int resolvedItemId;
            if (!m_ImageResolveTable.TryGetValue(currentItemId, out resolvedItemId))
                break;
            currentItemId = resolvedItemId;
        }
        return currentItemId;
    }

    #endregion

    #region Private

    #region Class: Image

    /// <summary>
    /// Lazily loaded texture for one id and variant, with its own use count.
    /// </summary>
    sealed class Image
    {
        #region Data
        int m_UsageCount;

        /// <summary>
        /// Set after a failed load, so this Image never tries to load again.
        /// </summary>
        bool m_Locked;
        #endregion

        #region Properties

        public int Id { get; private set; }
        public Texture CachedTexture { get; private set; }
        public TextureType Type { get; private set; }

        #endregion

        #region Events

        public event Action<Image> OnTextureLoad;
        public event Action<Image> OnTextureUnload;

        #endregion

        #region Methods

        public Image(int id, TextureType type)
        {
            Id = id;
            Type = type;
        }

        public Texture GetTexture()
        {
            if (CachedTexture == null && !m_Locked)
            {
                // The id is padded to six digits and followed by the enum name; for example, id 42
                // with _64 gives Textures/Items/000042_64.
                string path = "Textures/Items/" + Id.ToString("D6") + Type.ToString();
                CachedTexture = DynamicContentProvider.Load(path) as Texture;

                if (CachedTexture == null)
                {
                    m_Locked = true;
                }
                else if (OnTextureLoad != null)
                {
                    OnTextureLoad(this);
                }
            }
            // The count rises on every call, including calls that return null.
            m_UsageCount++;
            return CachedTexture;
        }

        public void ReleaseTexture()
        {
            m_UsageCount--;
            // When the count reaches zero with a texture cached, the count is clamped to zero and
            // the texture is unloaded and cleared, so the next GetTexture loads it again.
            if (m_UsageCount <= 0 && CachedTexture != null)
            {
                m_UsageCount = 0;

                Resources.UnloadAsset(CachedTexture);
                CachedTexture = null;

                if (OnTextureUnload != null)
                {
                    OnTextureUnload(this);
                }
            }
        }

        #endregion
    };

    #endregion

    #region Class: TextureInfo

    /// <summary>
    /// Entry for a texture loaded by name through GetDynTexture.
    /// </summary>
    class TextureInfo
    {
        public string m_Name;
        public Texture m_Texture;
        public int m_RefCount;
    };

    #endregion

    #region Class: ImageContainer

    sealed class ImageContainer
    {
        #region Constants

        /// <summary>
        /// Search order for fallback variants: numeric sizes from smallest to largest, then the
        /// named variants.
        /// </summary>
        static readonly List<TextureType> REPLACEMENT_TYPE_LOOKUP;
        /// <summary>
        /// Maps a variant to the next smaller one; used only at SD quality.
        /// </summary>
        static readonly Dictionary<TextureType, TextureType> LD_TYPE_LOOKUP;

        #endregion

        #region Data

        Dictionary<TextureType, Dictionary<int, Image>> m_ImageLookupTable = new Dictionary<TextureType, Dictionary<int, Image>>();
        Dictionary<Texture, Image> m_ImageByTextureLookupTable = new Dictionary<Texture, Image>();

        #endregion

        public ImageContainer()
        {
            // Creates an inner table for every TextureType, so indexing by any enum value never
            // misses.
            foreach (TextureType type in Enum.GetValues(typeof(TextureType)))
            {
                m_ImageLookupTable.Add(type, new Dictionary<int, Image>());
            }
        }

        static ImageContainer()
        {
            REPLACEMENT_TYPE_LOOKUP = new List<TextureType>()
            {
                   TextureType._32,
                   TextureType._64,
                   TextureType._128,
                   TextureType._256,
                   TextureType._512,
                   TextureType._1024,
                   TextureType._2048,

                   TextureType._large,
                   TextureType._medium_sd,
                   TextureType._medium,
                   TextureType._small,
                   TextureType._large_0,
                   TextureType._large_1,
                   TextureType._large_2,
                   TextureType._256_r,
                   TextureType._512_r,
            };

            LD_TYPE_LOOKUP = new Dictionary<TextureType, TextureType>()
            {
               { TextureType._64,       TextureType._32     },
               { TextureType._128,      TextureType._64     },
               { TextureType._256,      TextureType._128    },
               { TextureType._512,      TextureType._256    },
               { TextureType._1024,     TextureType._512    },
               { TextureType._2048,     TextureType._1024   },

               { TextureType._512_r,    TextureType._256_r  },

               { TextureType._medium,   TextureType._medium_sd  },
            };
        }

        public Texture GetTexture(int id, TextureType type)
        {
            // At SD quality the variant drops one step only, so _512 becomes _256, not _32;
            // variants missing from the table keep their value.
            if (Quality.Current == Quality.QualityType.SD)
            {
                TextureType fallbackType;
                if (LD_TYPE_LOOKUP.TryGetValue(type, out fallbackType))
                {
                    type = fallbackType;
                }
            }

            Texture texture = GetTextureFromImage(id, type);
            if (texture != null)
            { 
                return texture;
            }

            // The fallback tries the variants after the requested one in list order, then those
            // before it going backwards. Asking for _128 tries _128, then _256 through _512_r,
            // then _64 and _32. A type missing from the list gives -1, so the forward loop covers
            // every entry and the backward loop is skipped.
            int typeIndex = REPLACEMENT_TYPE_LOOKUP.IndexOf(type);

            for (int i = typeIndex + 1; i < REPLACEMENT_TYPE_LOOKUP.Count; i++)
            {
                texture = GetTextureFromImage(id, REPLACEMENT_TYPE_LOOKUP[i]);
                if (texture != null)
                {
                    return texture;
                }
            }

            for (int i = typeIndex - 1; i >= 0; i--)
            {
                texture = GetTextureFromImage(id, REPLACEMENT_TYPE_LOOKUP[i]);
                if (texture != null)
                {
                    return texture;
                }
            }

            // Placeholder used when no variant has an image; it is not tracked, so releasing it
            // has no effect.
            string path = "Textures/Items/no_texture" ;
            texture = DynamicContentProvider.Load(path) as Texture;

            return texture;
        }

        public void ReleaseTexture(Texture texture)
        {
            Image image;
            if (texture != null && m_ImageByTextureLookupTable.TryGetValue(texture, out image))
            {
                image.ReleaseTexture();
            }
        }

        Texture GetTextureFromImage(int id, TextureType type)
        {
            Image image = GetOrCreateImage(id, type);
            return image.GetTexture();
        }

        Image GetOrCreateImage(int id, TextureType type)
        {
            Image image;
            // Each id and variant pair gets one Image, kept for the container's lifetime with its
            // load and unload handlers attached.
            if (!m_ImageLookupTable[type].TryGetValue(id, out image))
            {
                image = new Image(id, type);
                m_ImageLookupTable[type].Add(id, image);

                image.OnTextureLoad += OnImageTextureLoaded;
                image.OnTextureUnload += OnImageTextureUnloaded;
            }
            return image;
        }

        #region Callbacks

        private void OnImageTextureLoaded(Image image)
        {
            if (image.CachedTexture != null)
            {
                // Records which Image owns a loaded texture, so ReleaseTexture can find it by
                // reference.
                m_ImageByTextureLookupTable[image.CachedTexture] = image;
            }
        }

        private void OnImageTextureUnloaded(Image image)
        {
            if (image.CachedTexture != null)
            {
                m_ImageByTextureLookupTable.Remove(image.CachedTexture);
            }
        }

        #endregion
    };

    #endregion

    #endregion

}
