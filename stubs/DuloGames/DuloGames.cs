// Stand-in for the DuloGames UI asset (namespace DuloGames.UI): src/ imports it but calls none of it.
namespace DuloGames.UI { }
