/// <summary>
/// The three kinds of game: FFA, AR and DUOS.
/// </summary>
public enum GameType { FFA, AR, DUOS }
