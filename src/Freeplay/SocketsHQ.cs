namespace Freeplay
{
    /// <summary>
    /// Values are implicit and sequential; inserting a member shifts every later member's number.
    /// </summary>
    internal enum SocketsHQ
    {
        // ########### GROUND ends
        // Winter garden entry
        Entry1,
        Entry2,

        // Trading enery
        Entry3,
        Entry4,

        // ########### DOWN first
        Down1,
        Down2,

        // Door
        Down3,
        Down4,

        // ########## UP first

        // Toilet
        Up,
        Up1,

        // Window garden
        UpWindow,
        
        Up3,
        Up4NearWindow,

        // Lab door
        Up5,
        Up6,

        Up7NearWindow
    }
}
