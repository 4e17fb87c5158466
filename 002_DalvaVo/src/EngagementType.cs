/*
 * Kinds of engagement: Training, LocalCombat or OnlineCombat, numbered 0 to 2.
 */
namespace DalvaVo
{
    public enum EngagementType
    {
        Training,
        LocalCombat,
        OnlineCombat
    }
}
