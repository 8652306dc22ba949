/*
 * Two avatar options, Male as zero and Female as one.
 */
namespace PlayerProfile
{
    public enum PlayerAvatarSex
    {
        Male,
        Female
    }
}
