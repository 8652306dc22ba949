/*
 * An input holder for a Rewired player, with start, key update and reset calls.
 */
using Rewired;

public interface IInputVariable
{
    Player PlayerInput { get; set; }
    void OnStart(Player sendPlayerInput);
    void UpdateKeys();
    void ResetVariables();
}
