/// <summary>
/// Ids of the IAPConfig list: the shop's packs.
/// </summary>
public enum IAPIds
{
    IAP_VIDEO_AD_PACK,
    IAP_COINS_PACK_SMALL,
    IAP_COINS_PACK_MEDIUM,
    IAP_COINS_PACK_LARGE
}
