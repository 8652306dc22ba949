/*
 * Message with no conditions of its own: callers Toggle it directly, and each Update writes the
 * localized can't-park text.
 */
using System;

namespace Evlemex.OccupyMars.HelmetGUITPP
{
    [Serializable]
    public class CantParkOnTruckMessageGUITPP : MessageDisplayGUITPP
    {
        public override void Update()
        {
            base.Update();
            SetInfo(Language.Get(KeyTranslation.YouCanNotPark), imageColor, textColor);
        }
    }
}
