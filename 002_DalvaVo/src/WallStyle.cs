namespace DalvaVo
{ 
    public enum WallStyle
    {
        /// <summary>
        /// None is explicitly 0, which is the default value of this enum.
        /// </summary>
        None = 0,
        One,
        Two,
        Three
    }
}
