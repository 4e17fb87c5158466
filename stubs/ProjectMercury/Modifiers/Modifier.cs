// Stands in for ProjectMercury's Modifier (a particle engine). The game imports the namespace
// ProjectMercury.Modifiers without using its types; this gives that namespace a type.
namespace ProjectMercury.Modifiers
{
    public class Modifier
    {
    }
}
