using System.Collections.Generic;

/// <summary>
/// Container for save playlists in specific format with specific names
/// </summary>
public class PlaylistContainerES2
{
    public string playlistName;
    public List<string> clipNames = new List<string>();

    /// <summary>
    /// Parameterless constructor for code that creates an instance first and fills the fields
    /// afterwards.
    /// </summary>
    public PlaylistContainerES2(){

    }

    public PlaylistContainerES2(List<string> clipNames, string name){
        // Stores the caller's list itself, so later changes to that list show up here.
        this.clipNames = clipNames;
        playlistName = name;
    }
}
