/*
 * Extends IPreGameView with seed input control: toggling read-only, validating the number, reading
 * the edited seed string, and setting the input text.
 */
using Evlemex.OpenCoop;

namespace Evlemex.OccupyMars.MarsCoop
{
    public interface MarsCoopIPreGameView : IPreGameView
    {
        void SetInputFieldReadOnly(bool readOnly);

        void CheckIfInputNumberIsvalid();

        string OnInputNumberSeedEdited();

        void SetSeedInputText(string value);
    }
}
