// Stand-in for the I2 Localization asset (namespace I2.Loc): src/ imports it but calls none of it (the game's text goes through UnityEngine.Localization).
namespace I2.Loc { }
