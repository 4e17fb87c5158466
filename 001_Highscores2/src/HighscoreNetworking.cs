using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Highscores2
{
    /// <summary>
    /// Oturum bilgileri tutuluyor.
    /// </summary>
    public class SessionEstablishedEventArgs : EventArgs
    {
        /// <summary>
        /// Ağ bilgilerini tutuyor.
        /// </summary>
        public NetworkSession Session;
    }

    /// <summary>
    /// Event data for a gamer entering or leaving; Joined tells which, since the same type serves
    /// both cases.
    /// </summary>
    public class GamerEventArgs : EventArgs
    {
        /// <summary>
        /// Gamerde kaydediliyorsa ayarlanıyor.
        /// </summary>
        public Gamer Gamer;

        /// <summary>
        /// True when the gamer joined, false when they left.
        /// </summary>
        public bool Joined;
    }

    /// <summary>
    /// Çeşitli format mesajlarıyla ilgili değerler tutuluyor.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        /// <summary>
        /// Gerekli enum tipleri tutuluyor.
        /// </summary>
        public enum Kind
        {
            /// <summary>
            /// Default value of the field, so a new MessageEventArgs reports no message until one
            /// is set.
            /// </summary>
            None,
            NotSignedIn,
            OnlineNotAllowed,
            /// <summary>
            /// Covers connection failures, apart from the sign-in and permission cases above.
            /// </summary>
            NetworkError,
        }

        /// <summary>
        /// Hatalardan biri kontrol ediliyor.
        /// </summary>
        public Kind Message;
    }
}
