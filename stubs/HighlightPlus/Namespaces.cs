// Stand-in for the Highlight Plus asset: namespaces the game imports.
namespace HighlightPlus { }
