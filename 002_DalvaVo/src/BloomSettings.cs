/*
 * Holds one fixed set of bloom parameters, plus a static table of named presets to choose from.
 * Values are set once in the constructor, and the readonly fields keep them fixed afterwards.
 */
namespace DalvaVo
{
    public class BloomSettings
    {
        /// <summary>
        /// A label only; nothing in this class reads it.
        /// </summary>
        public readonly string Name;

        public readonly float BloomThreshold;
        public readonly float BlurAmount;
        public readonly float BloomIntensity;
        public readonly float BaseIntensity;                   
        public readonly float BloomSaturation;
        public readonly float BaseSaturation;


        public BloomSettings(string name,
            float bloomThreshold, float blurAmount, float bloomIntensity, float baseIntensity,
            float bloomSaturation, float baseSaturation)
        {
            Name = name;
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;        
        }

        #region preset setups
        /// <summary>
        /// Presets run from mild to extreme: from NetRumble to Crazy10, the threshold drops from
        /// 0.25 to 0, blur amount rises from 4 to 10 and bloom intensity rises from 1.25 to 4,
        /// while base intensity and both saturations stay at 1. Entries are picked by index, so
        /// PresetSettings[0] is NetRumble and PresetSettings[10] is Crazy10.
        /// </summary>
        public static BloomSettings[] PresetSettings =
        {
            //                  Name           Thresh  Blur Bloom  Base Bloom	Base	
            //                                         Amount Intens Intens Sat  Sat
            new BloomSettings("NetRumble",     0.25f, 4, 1.25f, 1, 1, 1),        
            new BloomSettings("Crazy1",        0.23f, 4.2f, 1.3f, 1, 1, 1),        
            new BloomSettings("Crazy2",        0.20f, 4.4f, 1.4f, 1, 1, 1),        
            new BloomSettings("Crazy3",        0.18f, 4.6f, 1.5f, 1, 1, 1),        
            new BloomSettings("Crazy4",        0.15f, 4.8f, 2, 1, 1, 1),       
            new BloomSettings("Crazy5",        0.12f, 5, 2.5f, 1, 1, 1),       
            new BloomSettings("Crazy6",        0.10f, 6, 3, 1, 1, 1),       
            new BloomSettings("Crazy7",        0.08f, 7, 3.2f, 1, 1, 1),       
            new BloomSettings("Crazy8",        0.04f, 8, 3.7f, 1, 1, 1),       
            new BloomSettings("Crazy9",        0.02f, 9, 3.8f, 1, 1, 1),       
            new BloomSettings("Crazy10",       0.00f, 10, 4.0f, 1, 1, 1),       
        };


        #endregion
    }
}
