// Stand-in for the DrLuke animations asset (namespace DrLuke.Animations): src/ imports it but calls none of it.
namespace DrLuke.Animations { }
