using System;
using Microsoft.Xna.Framework.Net;

namespace DalvaVo
{
    /// <summary>
    /// What each gamer of a session keeps in its Tag: the ship it flies and the colour and type
    /// chosen for it in the lobby, which are sent to the other gamers.
    /// </summary>
    public class PlayerData
    {
        Ship ship = new Ship();
        byte shipColor;
        byte shipVariation;

        public Ship Ship
        {
            get { return ship; }
        }

        /// <summary>
        /// An index into Ship.ShipColors; the ship takes that colour.
        /// </summary>
        public byte ShipColor
        {
            get { return shipColor; }
            set
            {
                shipColor = value;
                ship.Color = Ship.ShipColors[shipColor];
            }
        }

        /// <summary>
        /// The ship type, an index into WorldRules.shipList.
        /// </summary>
        public byte ShipVariation
        {
            get { return shipVariation; }
            set
            {
                shipVariation = value;
                ship.Variation = shipVariation;
            }
        }

        public void Serialize(PacketWriter packetWriter)
        {
            if (packetWriter == null)
            {
                throw new ArgumentNullException("packetWriter");
            }
            packetWriter.Write(shipColor);
            packetWriter.Write(shipVariation);
        }

        public void Deserialize(PacketReader packetReader)
        {
            if (packetReader == null)
            {
                throw new ArgumentNullException("packetReader");
            }
            ShipColor = packetReader.ReadByte();
            ShipVariation = packetReader.ReadByte();
        }
    }
}
