// Stand-in for the Leguar TotalJSON asset (namespace Leguar.TotalJSON): src/ imports it but calls none of it.
namespace Leguar.TotalJSON { }
