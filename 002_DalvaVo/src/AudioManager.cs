/*
 * Loads sound effects and music into static collections once, then exposes static calls that play
 * them through XNA's SoundEffect and MediaPlayer. Initialize must run first: it builds the single
 * instance, and the constructor scans the folders, loads the assets and sorts their names into
 * pools by prefix. Random taunt and music draws pull from working copies of those pools and remove
 * each pick, so no entry repeats until the copy empties and is refilled. Positional overloads
 * derive volume and pan from the sound's offset to World.LocalScreenPosition and scale volume by
 * WorldRules.SFXVolume; music volume lives in WorldRules.MusicVolume.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using ProjectMercury;

namespace DalvaVo
{
    public class AudioManager : GameComponent
    {
        /// <summary>
        /// Set only by Initialize; the effect and random-draw methods return early while it is
        /// null, so those calls do nothing before Initialize.
        /// </summary>
        private static AudioManager audioManager = null;
        private FileInfo[] audioFileList;
        private FileInfo[] musicFileList;
        private DirectoryInfo audioFolder;
        private DirectoryInfo musicFolder;
        /// <summary>
        /// Keyed by asset file name without extension; the taunt, comp and music lists hold names,
        /// not the sounds themselves.
        /// </summary>
        private static Dictionary<string, SoundEffect> soundList;
        private static List<string> musicList;
        private static List<string> tauntList;
        /// <summary>
        /// Working copies that are drained one random pick at a time and refilled from the full
        /// lists when empty.
        /// </summary>
        private static List<string> tauntListCopy;
        private static List<string> musicListCopy;
        private static List<string> compList;
        private static Random rndGen;
        private static Song soundtrack;
        private static Song splashMusic;
        private static Song poemMusic;

        private AudioManager(Game game, DirectoryInfo audioDirectory)
            : base(game)
        {
            try
            {
                // If NoAudioHardwareException is thrown partway through, construction stops there
                // and fields after the throwing call are left unassigned.
                audioFolder = audioDirectory;
                musicFolder = new DirectoryInfo(game.Content.RootDirectory + "/audio/music");
                musicFileList = musicFolder.GetFiles("*.xnb");
                audioFileList = audioFolder.GetFiles("*.xnb");
                soundList = new Dictionary<string, SoundEffect>();
                musicList = new List<string>();
                tauntList = new List<string>();
                tauntListCopy = new List<string>();
                musicListCopy = new List<string>();
                compList = new List<string>();
                rndGen = new Random();

                for (int counter = 0; counter < audioFileList.Length; counter++)
                {
                    // Names come from the files in audioDirectory, but the assets load from
                    // audio/wav under the content root, so both places must carry the same names.
                    string soundName = Path.GetFileNameWithoutExtension(audioFileList[counter].Name);
                    soundList[soundName] = game.Content.Load<SoundEffect>("audio/wav/" + soundName);
                    soundList[soundName].Name = soundName;
                    // A name such as TAUNT_X stays in soundList and is also added to the taunt
                    // pool; CC_ names likewise go to the comp pool.
                    if (soundName.StartsWith("TAUNT_", StringComparison.Ordinal)) tauntList.Add(soundName);
                    if (soundName.StartsWith("CC_", StringComparison.Ordinal)) compList.Add(soundName);
                }

                for (int counter = 0; counter < musicFileList.Length; counter++)
                {
                    string musicName = Path.GetFileNameWithoutExtension(musicFileList[counter].Name);
                    // Only MusicGM_ tracks join the random rotation; the menu and poem songs are
                    // loaded by fixed name below.
                    if (musicName.StartsWith("MusicGM_", StringComparison.Ordinal)) musicList.Add(musicName);
                }

                poemMusic = game.Content.Load<Song>("audio/music/IfRudyardKipling");
                splashMusic = game.Content.Load<Song>("audio/music/MusicSM_KM_Truth of the Legend");
                // The first MusicGM_ name in GetFiles order becomes the starting soundtrack.
                soundtrack = game.Content.Load<Song>("audio/music/" + musicList[0]);
            }
            catch (NoAudioHardwareException)
            {
                return;
            }
        }

        public static void Initialize(Game game, DirectoryInfo audioDirectory)
        {
            if (game == null) return;

            audioManager = new AudioManager(game, audioDirectory);
            game.Components.Add(audioManager);

        }

        public static void PlaySoundTrack()
        {
            if (soundtrack == null) return;

            MediaPlayer.Play(soundtrack);
            // Volume is reapplied on every start, so a level set through SetMusicVolume carries
            // over to each new track.
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Volume = WorldRules.MusicVolume;
        }

        public static void PlayMenuMusic()
        {
            if (splashMusic == null) return;

            MediaPlayer.Play(splashMusic);
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Volume = WorldRules.MusicVolume;
        }

        public static void PlayPoem()
        {
            if (splashMusic == null) return;

            MediaPlayer.Play(poemMusic);
            // Played once rather than looped.
            MediaPlayer.IsRepeating = false;
            MediaPlayer.Volume = WorldRules.MusicVolume;
        }

        public static void SetMusicVolume(float volume)
        {
            // Stored so later tracks start at this level, and applied to MediaPlayer at once for
            // the current track.
            WorldRules.MusicVolume = volume;
            MediaPlayer.Volume = WorldRules.MusicVolume;
        }

        public static void SetSFXVolume(float volume)
        {
            // Only stored; the positional overloads read it on each call, while the overloads
            // without a position do not use it.
            WorldRules.SFXVolume = volume;
        }

        public static void FillTauntList()
        {
            // Cleared first so repeated calls do not duplicate entries.
            tauntListCopy.Clear();

            for (int i = 0; i < tauntList.Count; i++)
            {
                tauntListCopy.Add(tauntList[i]);
            }
        }

        public static void FillMusicList()
        {
            musicListCopy.Clear();

            for (int i = 0; i < musicList.Count; i++)
            {
                musicListCopy.Add(musicList[i]);
            }
        }

        /// <summary>
        /// Returns the taunt's length in seconds, or 0 when nothing was played.
        /// </summary>
        public static float PlayRandomTaunt()
        {
            float randTimeInSeconds = 0;

            if (audioManager == null || soundList == null || tauntList == null) return 0;
            if (tauntListCopy.Count < 1)
            {
                FillTauntList();
            }
            // Example: with taunts A, B and C, three calls play all three in some order, and the
            // fourth call refills the copy.
            int nRand = rndGen.Next(0, tauntListCopy.Count);
            string tauntName = tauntListCopy[nRand];
            tauntListCopy.RemoveAt(nRand);
            if (soundList.ContainsKey(tauntName))
            {
                soundList[tauntName].Play();
                TimeSpan timeInSeconds = soundList[tauntName].Duration;
                int nSecs = timeInSeconds.Seconds;
                int nMilliSecs = timeInSeconds.Milliseconds;
                // Example: a 2.5 s clip gives 2 + 500 / 1000 = 2.5.
                randTimeInSeconds = nSecs + nMilliSecs / 1000.0f;
            }
            // RadioBuzz plays alongside every draw, even when the drawn taunt is missing from
            // soundList.
            if (soundList.ContainsKey("RadioBuzz"))
            {
                soundList["RadioBuzz"].Play();
            }
            return randTimeInSeconds;
        }

        public static void PlayRandomMusic(Game game)
        {

            // Stopping comes before the guard, so without an initialised manager the music simply
            // stops.
            MediaPlayer.Stop();
            if (audioManager == null || musicList == null) return;
            if (musicListCopy.Count < 1)
            {
                FillMusicList();
            }
            int nRand = rndGen.Next(0, musicListCopy.Count);
            string musicName = musicListCopy[nRand];
            musicListCopy.RemoveAt(nRand);
            soundtrack = null;
            soundtrack = game.Content.Load<Song>("audio/music/" + musicName);
            if (soundtrack == null) return;
            // PlaySoundTrack sets repeating, so this track loops until the next draw replaces it.
            PlaySoundTrack();
        }

        public static void PlayRandomComp()
        {
            if (audioManager == null || soundList == null || compList == null) return;
            // Unlike taunts, comp clips are drawn with replacement, so the same clip can play
            // twice in a row.
            int nRand = rndGen.Next(0, compList.Count);
            string compName = compList[nRand];
            if (soundList.ContainsKey(compName))
            {
                soundList[compName].Play();
            }
        }

        public static void PlaySoundEffect(string soundName)
        {
            if (audioManager == null || soundList == null) return;
            if (soundList.ContainsKey(soundName))
            {
                // Play() without arguments, so WorldRules.SFXVolume is not applied here.
                soundList[soundName].Play();
            }
        }

        public static void PlaySoundEffect(string soundName, Vector2 position)
        {
            if (audioManager == null || soundList == null) return;
            // The offset is measured in screen widths.
            Vector2 vecPan = (position - World.LocalScreenPosition) /
                             World.dimensions.Width;
            // Example: an offset of 1.5 widths gives 2 - 1.5 = 0.5, squared to 0.25, then scaled
            // by SFXVolume; anything within one width starts at 1, and two widths or more is
            // silent.
            float volume = MathHelper.Clamp(2f - vecPan.Length(), 0f, 1f);
            volume *= volume * WorldRules.SFXVolume;
            // Half a width to the right gives 0.5; beyond one width it clamps to full left or
            // right.
            float pan = MathHelper.Clamp(vecPan.X, -1f, 1f);

            if (soundList.ContainsKey(soundName))
            {
                soundList[soundName].Play(volume, 0f, pan);
            }
        }

        public static void PlaySoundEffect(string soundName, Vector2 position, int pitchVariation)
        {
            if (audioManager == null || soundList == null) return;
            Vector2 vecPan = (position - World.LocalScreenPosition) /
                             World.dimensions.Width;
            float volume = MathHelper.Clamp(2f - vecPan.Length(), 0f, 1f);
            volume *= volume * WorldRules.SFXVolume;
            float pan = MathHelper.Clamp(vecPan.X, -1f, 1f);

            if (soundList.ContainsKey(soundName))
            {
                // 0 lowers the pitch by a tenth of an octave, 2 raises it by the same amount, and
                // 1 or any other value leaves it unchanged.
                switch (pitchVariation)
                {
                    case 0:
                        soundList[soundName].Play(volume, -0.1f, pan);
                        break;
                    case 1:
                        soundList[soundName].Play(volume, 0f, pan);
                        break;
                    case 2:
                        soundList[soundName].Play(volume, 0.1f, pan);
                        break;
                    default:
                        soundList[soundName].Play(volume, 0f, pan);
                        break;
                }
            }
        }

        /// <summary>
        /// The instance goes back through the out parameter so the caller can stop a looped sound;
        /// it is null when the manager is uninitialised or the name is unknown.
        /// </summary>
        public static void PlaySoundEffect(string soundName, bool looped, out SoundEffectInstance instance)
        {
            instance = null;
            if (audioManager == null || soundList == null) return;

            if (soundList.ContainsKey(soundName))
            {
                // When the play limit is hit, the exception is swallowed and the caller keeps
                // whatever instance was assigned before the throw.
                try
                {
                    instance = soundList[soundName].CreateInstance();
                    if (instance != null)
                    {
                        instance.IsLooped = looped;
                        instance.Play();
                    }
                }
                catch (InstancePlayLimitException)
                {

                }
            }
        }

        public static void PlaySoundEffect(string soundName, bool looped, out SoundEffectInstance instance, Vector2 position)
        {
            instance = null;
            if (audioManager == null || soundList == null) return;

            Vector2 vecPan = (position - World.LocalScreenPosition) /
                             World.dimensions.Width;
            float volume = MathHelper.Clamp(2f - vecPan.Length(), 0f, 1f);
            volume *= volume * WorldRules.SFXVolume;
            // Uses the same distance falloff and pan as the one-shot overloads, with pitch fixed
            // at 0.
            float pan = MathHelper.Clamp(vecPan.X, -1f, 1f);

            if (soundList.ContainsKey(soundName))
            {
                try
                {
                    instance = soundList[soundName].CreateInstance();
                    instance.Pan = pan;
                    instance.Volume = volume;
                    instance.Pitch = 0f;
                    if (instance != null)
                    {
                        instance.IsLooped = looped;
                        instance.Play();
                    }
                }
                catch (InstancePlayLimitException)
                {

                }
            }
        }
    }
}
