// Stand-in for the EnhancedScroller asset (namespace EnhancedUI.EnhancedScroller.Editor): src/ imports its editor namespace but calls none of it.
namespace EnhancedUI.EnhancedScroller.Editor { }
