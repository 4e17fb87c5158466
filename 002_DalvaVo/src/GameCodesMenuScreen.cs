using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DalvaVo
{
    /// <summary>
    /// Get More in the full game: a code typed in unlocks all the ships or all the arenas at once.
    /// Each code belongs to one gamertag and one of the two, as UnlockCodeProvider checks it.
    /// </summary>
    public class GameCodesMenuScreen : MenuScreen
    {
        #region Fields

        private const string developerSecret = "GameCodes";

        /// <summary>
        /// What a code can unlock, in the order of the menu entries after the code entry.
        /// </summary>
        private static readonly AchievementType[] unlockables = { AchievementType.Ships, AchievementType.Arenas };

        private string code = "";

        private Texture2D titleTexture;

        #endregion

        public GameCodesMenuScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            MenuEntries.Add("Code: _");
            foreach (AchievementType type in unlockables)
                MenuEntries.Add("Unlock All " + type);
            MenuEntries.Add("Exit");
        }

        public override void LoadContent()
        {
            titleTexture = ScreenManager.Game.Content.Load<Texture2D>("Textures/Headers/MainMenuHeader01");

            base.LoadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            menuYOffset = -200;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Letters and digits type the code, Back takes the last one away.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            for (Keys key = Keys.A; key <= Keys.Z; key++)
            {
                if (input.IsNewKeyPress(key))
                    code += key.ToString();
            }

            for (Keys key = Keys.D0; key <= Keys.D9; key++)
            {
                if (input.IsNewKeyPress(key))
                    code += (char)('0' + (key - Keys.D0));
            }

            if (input.IsNewKeyPress(Keys.Back) && code.Length > 0)
                code = code.Substring(0, code.Length - 1);

            MenuEntries[0] = "Code: " + code + "_";

            base.HandleInput(input);
        }

        protected override void OnSelectEntry(int entryIndex)
        {
            if (entryIndex == MenuEntries.Count - 1)
            {
                OnCancel();
                return;
            }

            if (entryIndex == 0)
                return;

            AchievementType type = unlockables[entryIndex - 1];
            SignedInGamer gamer = Gamer.SignedInGamers[WorldRules.controllingPlayer];

            // Codes are for the full game only.
            if (Guide.IsTrialMode || gamer == null ||
                !new UnlockCodeProvider(developerSecret, gamer.Gamertag).Validate(type.ToString(), code))
            {
                ScreenManager.AddScreen(new MessageBoxScreen("That code is not valid."));
                return;
            }

            int count = (type == AchievementType.Ships) ? WorldRules.ShipNames.Length : WorldRules.levelIconTextures.Length;

            while (DalvaVo._achievementManager.CountUnlockedItems(type) < count)
                DalvaVo._achievementManager.RegisterEvent(type);
            DalvaVo._achievementManager.SaveAchievementValues(gamer);

            code = "";
        }

        protected override void OnCancel()
        {
            ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            DrawHeader(titleTexture);
            base.Draw(gameTime);
        }
    }
}
