// Stands in for XNA's VideoPlayer (Microsoft.Xna.Framework.Media), which MonoGame's DesktopGL
// build does not implement: it plays a Video for the clip's length, then reports Stopped.
// Declared in the game's namespace DalvaVo, like Video. The State is MonoGame's MediaState.
using System.Diagnostics;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace DalvaVo
{
    public class VideoPlayer
    {
        private Video video;
        private Stopwatch clock = new Stopwatch();
        private MediaState state = MediaState.Stopped;

        public MediaState State
        {
            get
            {
                if (state == MediaState.Playing && clock.Elapsed >= video.Duration)
                    Stop();
                return state;
            }
        }

        public void Play(Video video)
        {
            this.video = video;
            clock.Restart();
            state = MediaState.Playing;
        }

        public void Stop()
        {
            clock.Stop();
            state = MediaState.Stopped;
        }

        /// <summary>
        /// The clip has no pictures, and content loading hands the stand-in no graphics device to
        /// make a frame with, so there is no frame: null, which both video screens check for.
        /// </summary>
        public Texture2D GetTexture()
        {
            return null;
        }
    }
}
