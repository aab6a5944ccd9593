/*
 * Classifies the device from the screen into a RunPlatform and lets a stored preference switch
 * phone and HD devices between a bigger and a smaller interface. InitialPlatform is recomputed
 * from Screen on every access. CurrentPlatform maps either switchable class to AndroidHDBig or
 * AndroidHDSmall, depending on IsBiggerInterfaceTurnedOn. That property reads a PlayerPrefs flag
 * whose meaning is inverted on phones.
 */
using UnityEngine;

public class PlatformManager
{
    #region CONSTANTS

    private const string OVERRIDE_ANDROID_INTERFACE_KEY = "enable_bigger_interface";

    #endregion
    #region PUBLIC PROPERTIES

    public static bool AreInterfaceChangesAvailable
    {
        get
        {
            return InitialPlatform == RunPlatform.AndroidHD ||
                   InitialPlatform == RunPlatform.AndroidPhone;
        }
    }

    public static bool IsBiggerInterfaceTurnedOn
    {
        get
        {
            // On phones the stored flag means "smaller", so an unset flag gives phones the bigger
            // interface and HD devices the smaller one.
            if (InitialPlatform == RunPlatform.AndroidPhone)
            {
                return !GetOverrideAndroidInterfaceValue();
            }

            if (InitialPlatform == RunPlatform.AndroidHD)
            {
                return GetOverrideAndroidInterfaceValue();
            }

            return false;
        }
        set
        {
            // The setter inverts the value the same way the getter does, so reading back returns
            // what was set. On other platforms the value is dropped.
            if (InitialPlatform == RunPlatform.AndroidPhone)
            {
                SetOverrideAndroidInterfaceValue(!value);
            }
            else if (InitialPlatform == RunPlatform.AndroidHD)
            {
                SetOverrideAndroidInterfaceValue(value);
            }
        }
    }

    public static RunPlatform InitialPlatform
    {
        get
        {
            // Any screen under 768 pixels high is AndroidLD, whatever its density.
            if (Screen.height < 768)
            {
                return RunPlatform.AndroidLD;
            }

            // Diagonal in inches: 1920x1080 at 400 dpi gives about 2203 / 400 = 5.5, which is
            // below 6.1, so the result is AndroidPhone. When dpi is 0 this value is ignored and
            // AndroidHD is returned.
            float diagonalSize = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;

            if (Screen.dpi != 0)
            {
                if(diagonalSize < 6.1f)
                {
                    return RunPlatform.AndroidPhone;
                }
                return RunPlatform.AndroidHD;
            }
            return RunPlatform.AndroidHD;
        }
    }

    public static RunPlatform CurrentPlatform
    {
        get
        {
            if (AreInterfaceChangesAvailable)
            {
                return IsBiggerInterfaceTurnedOn ? RunPlatform.AndroidHDBig : RunPlatform.AndroidHDSmall;
            }

            return InitialPlatform;
        }
    }

    #endregion
    #region PRIVATE METHODS

    private static void SetOverrideAndroidInterfaceValue(bool value)
    {
        PlayerPrefs.SetInt(OVERRIDE_ANDROID_INTERFACE_KEY, value ? 1 : 0);
    }

    private static bool GetOverrideAndroidInterfaceValue()
    {
        // A missing key reads as 0 and so as false.
        int value = PlayerPrefs.GetInt(OVERRIDE_ANDROID_INTERFACE_KEY, 0);
        return value > 0;
    }

    #endregion
}
