/*
 * Entry point: creates the game, runs its loop, then disposes it.
 */
namespace DalvaVo
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (DalvaVo game = new DalvaVo())
            {
                game.Run();
            }
        }
    }
}
