/*
 * Flag values where the combined session ORs both bits, giving 0x03.
 */
namespace Highscores2
{
  public enum SessionType
  {
    None            = 0x00,
    HighscoresOnly  = 0x01,
    GameOnly        = 0x02,
    HighscoresAndGame = (HighscoresOnly | GameOnly)
  }
}
