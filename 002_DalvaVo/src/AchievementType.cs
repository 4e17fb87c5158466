/*
 * Lists the categories an achievement can belong to, numbered from zero.
 */
namespace DalvaVo
{
    public enum AchievementType
    {
        Arenas,
        Ships,
        Kills,
        Missions,
        Die,
        Start,
        Rank
    }
}
