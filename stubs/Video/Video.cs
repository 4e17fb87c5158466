// Stands in for XNA's Video (Microsoft.Xna.Framework.Media), which MonoGame's DesktopGL build
// does not implement: a clip of a given length, loaded from content (XML through XmlImporter).
// It is declared in the game's namespace DalvaVo, so the game's files, which import
// Microsoft.Xna.Framework.Media, find it before MonoGame's Video.
using System;

namespace DalvaVo
{
    public class Video
    {
        public TimeSpan Duration;
    }
}
