// Stands in for XNA's VideoPlayer (Microsoft.Xna.Framework.Media), which MonoGame's DesktopGL
// build does not implement: it plays a Video for the clip's length, then reports Stopped, or
// starts the clip again when it loops.
// Declared in the game's namespace DalvaVo, like Video. The State is MonoGame's MediaState.
using System;
using System.Diagnostics;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace DalvaVo
{
    public class VideoPlayer : IDisposable
    {
        private Video video;
        private Stopwatch clock = new Stopwatch();
        private MediaState state = MediaState.Stopped;
        private Texture2D frame;

        public MediaState State
        {
            get
            {
                if (state == MediaState.Playing && clock.Elapsed >= video.Duration)
                {
                    if (IsLooping)
                        clock.Restart();
                    else
                        Stop();
                }
                return state;
            }
        }

        public bool IsLooping { get; set; }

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
        /// The clip has no pictures: a blank black frame, made on the running game's graphics
        /// device (MonoGame keeps the running game in its internal Game.Instance).
        /// </summary>
        public Texture2D GetTexture()
        {
            if (frame == null)
            {
                Game game = (Game)typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                frame = new Texture2D(game.GraphicsDevice, 1, 1);
                frame.SetData(new[] { Color.Black });
            }
            return frame;
        }

        public void Dispose()
        {
            Stop();
            if (frame != null)
                frame.Dispose();
        }
    }
}
