/*
 * Accepts a save version at or above the configured minimum; a null version fails, because a
 * lifted comparison with null is false.
 */
namespace Evlemex.OccupyMars.Core.DATA.TagFormat
{
    public class SaveVersionValidator
    {
        private readonly int minValidVersion;

        public SaveVersionValidator(int minValidVersion)
        {
            this.minValidVersion = minValidVersion;
        }

        public bool ValidateVersion(int? version)
        {
            return version >= minValidVersion;
        }
    }
}
