/*
 * Empty Feature subclass; its unlock state and percentage modifier come from Feature.
 */
namespace TechTree.Features
{
    public class PassiveCompostGenerationFeature : Feature
    {
    }
}
