namespace _01_TelsaRen.Scripts.SDK
{
    /// <summary>The store's language setting, as the shops map it and Language turns it into a locale code.</summary>
    public enum ShopLanguage
    {
        NONE,
        ENG,
        DE,
        FR,
        IT,
        PL,
        RU,
        CHI,
        CHT,
        ESP,
        JP,
        NL,
        TR,
        PtBR,
        UK,
        RO
    }
}
