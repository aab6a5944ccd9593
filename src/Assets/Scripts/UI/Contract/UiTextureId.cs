// Texture ids of the interface's own pictures (see ImageManager).
public enum UiTextureId
{
    None = 0,
    SilverDollar = ImageManager.SILVER_IMAGE,
    Experience = ImageManager.EXP_IMAGE,
    CityReputation = ImageManager.CITY_REPUTATION,
    NoTrain = ImageManager.TRAIN_SILHOUETTE,
    WagonSimple = ImageManager.WAGON_SILHOUETTE,
    NoShip = ImageManager.WATER_SILHOUETTE
}
