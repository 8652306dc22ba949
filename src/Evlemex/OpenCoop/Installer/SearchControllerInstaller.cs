/*
 * Pairs ISearchController with SearchController through the base installer's two type arguments.
 */
namespace Evlemex.OpenCoop.Installer
{
    public class SearchControllerInstaller : BaseInstallerFromResolve<ISearchController, SearchController>
    {
    }
}
