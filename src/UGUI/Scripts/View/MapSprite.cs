/*
 * Lets map code read and change the tk2d sprite shown for a tile and its tint, with the tile id
 * turned into grid coordinates on request. The sprite component is looked up once and cached. The
 * color property tolerates a missing sprite, while the name and switch members do not check for
 * one.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dBaseSprite))]
public class MapSprite : MonoBehaviour {
    public int m_tileId;
    public string m_name;
    
    public Vector2 m_tileCoords {
        get {
            return GameGrid.TileIdToCoords(m_tileId);
        }
    }
    public string m_spriteName {
        get {
            tk2dSpriteCollectionData data = m_sprite.Collection;
            return data.spriteDefinitions[m_sprite.spriteId].name;
        }
    }
    public Color SpriteColor {
        get {
            return this.m_sprite == null ? Color.white : this.m_sprite.color;
        }
        set {
            if (this.m_sprite != null) {
                this.m_sprite.color = value;
            }
        }
    }
    /// <summary>
    /// Lazily fetched from this GameObject, where RequireComponent makes the component present.
    /// </summary>
    private tk2dBaseSprite m_sprite {
        get {
            if (_sprite == null) {
                this._sprite = GetComponent<tk2dBaseSprite>();
            }
            return this._sprite;
        }
    }
    
    public void SwitchCollectionAndSprite(tk2dSpriteCollectionData newCollection, int newSpriteId) {
        m_sprite.SetSprite(newCollection, newSpriteId);
    }
    public void SwitchSprite(int newSpriteId) {
        m_sprite.spriteId = newSpriteId;
    }
    public void SwitchSprite(string newSpriteName) {
        // Resolves the name within the current collection only.
        int id = m_sprite.Collection.GetSpriteIdByName(newSpriteName);
        m_sprite.spriteId = id;
    }
    
    private tk2dBaseSprite _sprite;
}
