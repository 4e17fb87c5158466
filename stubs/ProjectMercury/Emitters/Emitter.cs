// Stands in for ProjectMercury's Emitter (a particle engine). The game imports the namespace
// ProjectMercury.Emitters without using its types; this gives that namespace a type.
namespace ProjectMercury.Emitters
{
    public class Emitter
    {
    }
}
