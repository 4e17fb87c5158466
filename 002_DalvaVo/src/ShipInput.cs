/*
 * Captures one frame of a player's controls as two stick vectors and six button flags, built
 * either from local keyboard and gamepad state or from a network packet. Keyboard input wins over
 * the gamepad: any of a stick's four keys replaces that stick, and Space replaces every trigger
 * and button read. Serialize writes an Int32, two half-precision packed sticks and one flag byte.
 * The PacketReader constructor reads the sticks and the byte, popping flag bits in the reverse of
 * the order Serialize pushed them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;

using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace DalvaVo
{
	public struct ShipInput
	{
		public static ShipInput Empty
		{
			get { return empty; }
		}
		/// <summary>
		/// Both sticks are zero and all six flags false.
		/// </summary>
		static ShipInput empty = new ShipInput(Vector2.Zero, Vector2.Zero, false, false, false, false, false, false);

		public Vector2 LeftStick;
		public Vector2 RightStick;
		public bool MineFired;
		public bool MineDetonate;
		public bool APressed;
		public bool BPressed;
		public bool XPressed;
		public bool YPressed;

		public ShipInput(Vector2 leftStick, Vector2 rightStick, bool mineFired, bool mineDetonate, bool aPressed, bool bPressed, bool xPressed, bool yPressed)
		{
			this.LeftStick = leftStick;
			this.RightStick = rightStick;
			this.MineFired = mineFired;
			this.MineDetonate = mineDetonate;
			this.APressed = aPressed;
			this.BPressed = bPressed;
			this.XPressed = xPressed;
			this.YPressed = yPressed;
		}

        /// <summary>
        /// Shifts the existing bits up and ORs the value into the freed low bits. The value must
        /// fit in bitCount bits, or it spills into the field pushed just before it.
        /// </summary>
        private void AddToBitfield(ref int bitfield, int bitCount, int value)
        {
            bitfield = bitfield << bitCount;
            bitfield = bitfield | value;
        }

        /// <summary>
        /// Masks off the lowest bitCount bits, then shifts them away, so fields come back in the
        /// reverse of the order AddToBitfield pushed them. With bitCount 1 the mask is 1.
        /// </summary>
        private int ReadFromBitfield(ref int bitfield, int bitCount)
        {
            int result = bitfield & ((1 << bitCount) - 1);
            bitfield = bitfield >> bitCount;

            return result;
        }

        /// <summary>
        /// Reads no leading Int32. It matches Serialize output only once the caller has consumed
        /// the Int32 that Serialize writes first.
        /// </summary>
        public ShipInput(PacketReader packetReader)
		{
			// Preset everything in case an exception is thrown during construction.
			this.MineFired = false;
			this.MineDetonate = false;
			this.APressed = false;
			this.BPressed = false;
			this.XPressed = false;
			this.YPressed = false;
			//
			this.LeftStick = Vector2.Zero;
			this.RightStick = Vector2.Zero;

			if (packetReader == null)
			{
				throw new ArgumentNullException("packetReader");
			}

            // Each stick travels as two 16-bit halves packed into one uint, so received values are
            // rounded to half precision.
            HalfVector2 temp = new HalfVector2();

            temp.PackedValue = packetReader.ReadUInt32();
            this.LeftStick = temp.ToVector2();

            temp.PackedValue = packetReader.ReadUInt32();
            this.RightStick = temp.ToVector2();

            // Bit 0 is MineFired, bit 1 MineDetonate, then A, B, X and Y, and the top two bits are
            // ignored. For example, a byte of 5 (binary 101) sets MineFired and APressed.
            int bitfield = packetReader.ReadByte();
            this.MineFired          = ReadFromBitfield(ref bitfield, 1) == 0 ? false : true;
            this.MineDetonate       = ReadFromBitfield(ref bitfield, 1) == 0 ? false : true;
            this.APressed           = ReadFromBitfield(ref bitfield, 1) == 0 ? false : true;
            this.BPressed           = ReadFromBitfield(ref bitfield, 1) == 0 ? false : true;
            this.XPressed           = ReadFromBitfield(ref bitfield, 1) == 0 ? false : true;
            this.YPressed           = ReadFromBitfield(ref bitfield, 1) == 0 ? false : true;
		}

        /// <summary>
        /// The keyboard replaces a gamepad stick only when one of that stick's four keys is down.
        /// Otherwise the gamepad value is used as is.
        /// </summary>
        public ShipInput(GamePadState gamePadState, KeyboardState keyboardState)
		{
			// Preset everything in case an exception is thrown during construction.
			this.MineFired = false;
			this.MineDetonate = false;
			this.APressed = false;
			this.BPressed = false;
			this.XPressed = false;
			this.YPressed = false;

			//
            bool anyKeysDown = false;
			this.LeftStick = Vector2.Zero;
			if(keyboardState.IsKeyDown(Keys.W))
			{
				LeftStick += Vector2.UnitY;
				anyKeysDown = true;
			}
			if(keyboardState.IsKeyDown(Keys.A))
			{
				LeftStick += Vector2.Multiply(Vector2.UnitX, -1.0f);
				anyKeysDown = true;
			}
			if(keyboardState.IsKeyDown(Keys.S))
			{
				LeftStick += Vector2.Multiply(Vector2.UnitY, -1.0f);
				anyKeysDown = true;
			}
			if(keyboardState.IsKeyDown(Keys.D))
			{
				LeftStick += Vector2.UnitX;
				anyKeysDown = true;
			}
            // O and N set a global overview flag as a side effect, whatever else is pressed. If
            // both are down, N wins because it is checked second.
            if (keyboardState.IsKeyDown(Keys.O))
            {
                WorldRules.OverviewEnabled = true;
            }
            if (keyboardState.IsKeyDown(Keys.N))
            {
                WorldRules.OverviewEnabled = false;
            }
			if(anyKeysDown)
			{
				// Opposite keys cancel, so W with S gives zero, and the length check keeps a zero
				// vector from being normalized. A diagonal such as W with D becomes about (0.707,
				// 0.707).
				if(LeftStick.LengthSquared() > 0)
				{
					LeftStick.Normalize();
				}
			}
			else
			{
				LeftStick = gamePadState.ThumbSticks.Left;
			}

			anyKeysDown = false;
			this.RightStick = Vector2.Zero;
			if(keyboardState.IsKeyDown(Keys.Up))
			{
				RightStick += Vector2.UnitY;
				anyKeysDown = true;
			}
			if(keyboardState.IsKeyDown(Keys.Left))
			{
				RightStick += Vector2.Multiply(Vector2.UnitX, -1.0f);
				anyKeysDown = true;
			}
			if(keyboardState.IsKeyDown(Keys.Down))
			{
				RightStick += Vector2.Multiply(Vector2.UnitY, -1.0f);
				anyKeysDown = true;
			}
			if(keyboardState.IsKeyDown(Keys.Right))
			{
				RightStick += Vector2.UnitX;
				anyKeysDown = true;
			}
			if(anyKeysDown)
			{
				if(RightStick.LengthSquared() > 0)
				{
					RightStick.Normalize();
				}
			}
			else
			{
				RightStick = gamePadState.ThumbSticks.Right;
			}
			// Y is flipped whichever source filled the right stick, so the Up key ends as (0, -1).
			// The left stick keeps its sign.
			RightStick.Y *= -1;

            anyKeysDown = false;
            this.MineFired = false;
            if (keyboardState.IsKeyDown(Keys.Space))
            {
                this.MineFired = true;
                anyKeysDown = true;
            }

            // Holding Space skips this whole block, so both triggers and A, B, X and Y stay false
            // from the presets.
            if (!anyKeysDown)
            {
                // A trigger counts only at 0.9 or more of full travel.
                bool triggerPulled = gamePadState.Triggers.Right >= .9f;
                if (triggerPulled)
                {
                    this.MineFired = true;
                }

                bool mineDetonatePulled = gamePadState.Triggers.Left >= .9f;
                if (mineDetonatePulled)
                {
                    this.MineDetonate = true;
                }

                this.APressed = (gamePadState.Buttons.A == ButtonState.Pressed);
                this.BPressed = (gamePadState.Buttons.B == ButtonState.Pressed);
                this.XPressed = (gamePadState.Buttons.X == ButtonState.Pressed);
                this.YPressed = (gamePadState.Buttons.Y == ButtonState.Pressed);
            }
		}

		public void Serialize(PacketWriter packetWriter)
		{
            if (packetWriter == null)
            {
                throw new ArgumentNullException("packetWriter");
            }

            // Writes a constant Int32 ahead of the sticks. The PacketReader constructor does not
            // read it.
            packetWriter.Write(4); // used to be Int32 playerIndex

            HalfVector2 temp = new HalfVector2(LeftStick);
            packetWriter.Write(temp.PackedValue);
            temp = new HalfVector2(RightStick);
            packetWriter.Write(temp.PackedValue);

            int bitfield = 0;
            // Y is pushed first and MineFired last, so MineFired lands in bit 0 and is the first
            // bit the reader pops. Six one-bit flags give at most 63, which fits the byte.
            AddToBitfield(ref bitfield, 1, YPressed         ? 1 : 0);
            AddToBitfield(ref bitfield, 1, XPressed         ? 1 : 0);
            AddToBitfield(ref bitfield, 1, BPressed         ? 1 : 0);
            AddToBitfield(ref bitfield, 1, APressed         ? 1 : 0);
            AddToBitfield(ref bitfield, 1, MineDetonate     ? 1 : 0);
            AddToBitfield(ref bitfield, 1, MineFired        ? 1 : 0);

            packetWriter.Write((Byte)bitfield);
		}
	}
}
