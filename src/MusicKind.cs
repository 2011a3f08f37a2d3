/// <summary>
/// Names the music tracks; Lobby is its only member.
/// </summary>
public enum MusicKind
{
    Lobby
}
