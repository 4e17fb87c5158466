/*
 * Delegate shape for handling one received packet with its reader, sender and type byte.
 */
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Highscores2
{
  public delegate void PacketFunc(LocalNetworkGamer player, PacketReader reader, NetworkGamer sender, byte type);
}
