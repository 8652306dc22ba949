// Stand-in for the PathologicalGames PoolManager asset (namespace PathologicalGames): src/ imports it but calls none of it.
namespace PathologicalGames { }
