/*
 * Renames tags in an ES2 save file whose names begin or end with any configured string, replacing
 * the current UI culture's decimal separator with the invariant one.
 */
using System.Globalization;
using System.Linq;

namespace Evlemex.OccupyMars.Core.DATA.TagFormat
{
    public class TagFormatAdjuster
    {
        private readonly string fileName;
        private readonly string[] adjustableTags;

        public TagFormatAdjuster(string fileName, params string[] adjustableTags)
        {
            this.fileName = fileName;
            this.adjustableTags = adjustableTags;
        }

        public void AdjustTags()
        {
            string[] tags = ES2.GetTags(fileName);

            foreach (string tag in tags)
            {
                if (adjustableTags.Any(adjustableTag => tag.StartsWith(adjustableTag) || tag.EndsWith(adjustableTag)))
                {
                    AdjustTag(tag);
                }
            }
        }

        private void AdjustTag(string tag)
        {
            // Under a culture whose separator is a comma, a matching tag "x,5" becomes "x.5";
            // every occurrence in the name is replaced.
            string newTag = tag.Replace(CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalSeparator, 
                                        CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
            ES2.Rename(fileName + "?tag=" + tag, fileName + "?tag=" + newTag);
        }
    }
}
