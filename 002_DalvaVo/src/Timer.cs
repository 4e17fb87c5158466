/*
 * Counts elapsed game time up to a set duration and reports whether it is still running and the
 * fraction done; call Start, then Update once per frame.
 */
using Microsoft.Xna.Framework;

namespace DalvaVo
{
    public class Timer
    {
        public double CurrentDuration;
        public double TotalDuration;

        public bool IsActive
        {
            get
            {
                return CurrentDuration < TotalDuration;
            }
        }

        public float PercentComplete
        {
            get
            {
                // Update clamps CurrentDuration, so this never exceeds 1; with TotalDuration 0 it
                // is NaN.
                return (float)(CurrentDuration / TotalDuration);
            }
        }

        public void Start(double seconds)
        {
            CurrentDuration = 0;
            TotalDuration = seconds;
        }

        public void Update(GameTime gameTime)
        {
            CurrentDuration += gameTime.ElapsedGameTime.TotalSeconds;
            // Start(2) followed by 2.5 s of updates leaves CurrentDuration at 2.
            if (CurrentDuration > TotalDuration)
            {
                CurrentDuration = TotalDuration;
            }
        }
    }
}
