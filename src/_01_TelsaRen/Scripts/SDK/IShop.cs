using UnityEngine;

namespace _01_TelsaRen.Scripts.SDK
{
    /// <summary>
    /// A store's SDK as SDKFacade drives it: started once, updated each frame, stopped on destroy,
    /// and asked for the player, achievements, language and DLC ownership.
    /// </summary>
    public interface IShop
    {
        bool Initialized { get; }
        void InitShop();
        void UpdateShop();
        void DisableShop();
        ShopLanguage GetDefaultLanguage();
        string RequestPlayerName();
        Texture2D RequestPlayerAvatar();
        void ResetStats();
        void SetAchievementProgress(Achievement achievement, int current, int max);
        void UnlockShopAchievement(Achievement achievement);
        bool CheckDLC(DLC dlc);
    }
}
