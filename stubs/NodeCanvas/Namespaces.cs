// Stand-in for the NodeCanvas asset: namespaces the game imports.
namespace NodeCanvas.DialogueTrees { }
