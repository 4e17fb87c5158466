namespace DalvaVo
{
    /// <summary>
    /// Enum describes the screen transition state.
    /// </summary>
    public enum ScreenState
    {
        /// <summary>
        /// A screen's lifecycle runs from transitioning on, to active, to transitioning off, to
        /// hidden.
        /// </summary>
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
