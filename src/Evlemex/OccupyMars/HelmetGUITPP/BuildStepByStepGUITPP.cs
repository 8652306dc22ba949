/*
 * Helmet element with an empty Update, so Toggle only shows or hides its listed objects.
 */
using System;

namespace Evlemex.OccupyMars.HelmetGUITPP
{
    [Serializable]
    public class BuildStepByStepGUITPP : HelmetGUITPPElement
    {
        public override void Update()
        {
        }
    }
}
