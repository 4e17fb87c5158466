using Microsoft.Xna.Framework.Net;

namespace Highscores2
{
  /// <summary>
  /// Represents the method to call when events that require 
  /// notification of a session establish occur.
  /// </summary>
  public delegate void SessionEstablishedHandler(object sender, SessionEstablishedEventArgs e);
}
