namespace DalvaVo
{
    /// <summary>
    /// Fixed numbers shared by the game.
    /// </summary>
    public static class Constant
    {
        public const int SECSPERMINUTE = 60;
    }
}
