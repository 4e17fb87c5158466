using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Highscores2
{
  /// <summary>
  /// Represents the method to call when events that require 
  /// notification of a gamer occur.
  /// </summary>
  public delegate void GamerEventHandler(object sender, GamerEventArgs e);
}
