/*
 * Extension methods that pick a player picture source, fetch the shared AsyncTexture for it and
 * pass it to UIAsyncImage.Display. Any exception while choosing is logged and a null texture is
 * displayed instead, so Display is always reached.
 */
using System;
using UnityEngine;

public static class PlayerPictureExtension
{
    /// <summary>
    /// Display player picture
    /// </summary>
    public static void DisplayPlayerPicture(this UIAsyncImage picture, FacebookUser facebookUser)
    {
        AsyncTexture texture;
        try
        {
            // Silhouette pictures and missing picture data display nothing, so no download is
            // requested for them.
            if (facebookUser != null && 
                facebookUser.Picture != null && 
                facebookUser.Picture.Data != null && 
                !facebookUser.Picture.Data.IsSilhouette)
            {
                texture = GUIManager.Instance.WwwTextureController.GetTexture(facebookUser.Picture.Data.Url);
            }
            else
            {
                texture = null;
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            texture = null;
        }

        picture.Display(texture);
    }

    /// <summary>
    /// Display player picture
    /// </summary>
    /// <param name="sharedUserId">GooglePlayUserId</param>
    public static void DisplayPlayerPicture(this UIAsyncImage picture, string facebookUserId, string sharedUserId)
    {
        AsyncTexture texture;
        try
        {
            // A Facebook id takes priority over the shared id; an empty string or "0" counts as
            // absent for both.
            if (!string.IsNullOrEmpty(facebookUserId) && facebookUserId != "0")
            {
                string pictureUrl = FacebookUser.GetPictureUrl(facebookUserId);
                texture = GUIManager.Instance.WwwTextureController.GetTexture(pictureUrl);
            }
            else if (!string.IsNullOrEmpty(sharedUserId) && sharedUserId != "0")
            {
                // The shared id itself is the key; the Google Play controller turns it into an
                // image URL when it loads.
                texture = GUIManager.Instance.GooglePlayTextureController.GetTexture(sharedUserId);
            }
            else
            {
                texture = null;
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            texture = null;
        }

        picture.Display(texture);
    }
}
