// Stand-in for the server-to-client protocol definitions S2CProto (not shipped): only the ad provider type that VungleHelper sends.
namespace S2CProto
{
    public enum PPVProviderType
    {
        PPVProviderType_Vungle,
    }
}
