// Stand-in for the Devion Games assets (Inventory System, Level Editor, UI Widgets): src/ imports their namespaces but calls none of them.
namespace DevionGames.InventorySystem { }
namespace DevionGames.LevelEditor { }
namespace DevionGames.UIWidgets { }
