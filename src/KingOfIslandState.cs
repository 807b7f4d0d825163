/// <summary>
/// King-of-island status: not logged, King, OtherKing, NoKing, or downloading results.
/// </summary>
public enum KingOfIslandState
{
    NotLogged,
    King,
    OtherKing,
    NoKing,
    DownloadingResults
}
