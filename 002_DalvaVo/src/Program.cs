namespace DalvaVo
{
    static class Program
    {
        static void Main(string[] args)
        {
        }
    }
}
