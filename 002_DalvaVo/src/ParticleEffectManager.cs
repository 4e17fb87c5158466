namespace DalvaVo
{
    /// <summary>
    /// Holder of the arena's particle effects. World declares one but calls none of its members:
    /// the effects themselves are kept by WorldRules and the ships.
    /// </summary>
    public class ParticleEffectManager
    {
    }
}
