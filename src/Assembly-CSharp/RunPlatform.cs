public enum RunPlatform
{
  Unknown,
  iPhone4,
  iPhone5,
  iPhone6AndFurther,
  iPad2Gen,
  iPad3Gen,
  iPad4Gen,
  iPadAirAndFurther,
  AndroidLD,
  AndroidPhone,
  AndroidHD,
  WindowsPhone,
  WindowsStore_x86,
  WindowsStore_ARM,
}
