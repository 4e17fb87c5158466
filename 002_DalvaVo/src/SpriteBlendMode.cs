/*
 * Two sprite blend choices, Additive and AlphaBlend, numbered 0 and 1.
 */
namespace DalvaVo
{
    public enum SpriteBlendMode
    {
        Additive,
        AlphaBlend,
    }
}
