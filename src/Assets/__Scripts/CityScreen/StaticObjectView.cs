using UnityEngine;

/// <summary>
/// Class that shows static object's view. 
/// </summary>
public class StaticObjectView : MonoBehaviour
{

    #region public properties

    public CityStaticObjectProfile Profile{get;private set;}

    /// <summary>
    /// initialize static object
    /// </summary>
    /// <param name="staticObjectProfile">profile</param>
    public void Setup(CityStaticObjectProfile staticObjectProfile)
    {
        this.Profile = staticObjectProfile;

        tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
        // Without a sprite collection the sprite id is left unchanged, but the position is still
        // applied.
        if (sprite && sprite.Collection)
        {
            sprite.spriteId = sprite.GetSpriteIdByName(Profile.m_SpriteName);
        }
        UpdatePosition();
    }

    /// <summary>
    /// update static object's position
    /// </summary>
    public void UpdatePosition()
    {
        transform.localPosition = Profile.m_Position;
        Vector3 localPosition = transform.localPosition;
        // Depth follows height: a lower y gives a more negative z. For y = 1036, z = -(1536 -
        // 1036) * 0.01 = -5, and at y = 1536 z is 0.
        localPosition.z = -(1536f - localPosition.y) * 0.01f;
        transform.localPosition=localPosition;
    }

    #endregion public properties
}
