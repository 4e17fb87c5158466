namespace DalvaVo
{
    /// <summary>
    /// Selects the kind of popup to show: an awardment, a mission status, or a custom message.
    /// </summary>
    public enum PopupScreenType
    {
        //Achievement type: Download, arenas, ships, etc...
        Awardment,
        //Mission type: Mission Started, Mission Completed, Mission Failed
        Mission,
        //Some custom message
        Message
    }
}
