/*
 * Simulates and draws one ship. The static LoadContent must run first: it copies each ship type's
 * speed, turn and shield into tables indexed by Variation, and it loads the shared texture and
 * effect templates that Initialize deep-copies per ship. Each Update turns the ship toward the
 * left stick at a capped rate and eases velocity toward the target speed. It also ticks and fires
 * all three weapons, prunes dead projectiles, recharges the shield and drives the engine effect
 * and sound. Damage and Die keep shield, life, kill credit, deaths and the respawn timer.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury;
using ProjectMercury.Renderers;

namespace DalvaVo
{
    /// <summary>
    /// A player's ship, steered by its ShipInput: the left stick turns and thrusts, the right
    /// stick aims and fires the primary weapon, the mine buttons lay and detonate mines. Damage
    /// takes the shield first and then the life; the World kills the ship once its life is
    /// below zero.
    /// </summary>
    public class Ship : GameplayObject
    {
        #region Ship definitions

        /// <summary>
        /// Eighteen colours, one per team; the same colours as the scoreboard.
        /// </summary>
        public static readonly Color[] ShipColors = WorldRules.BoardColors;

        /// <summary>
        /// There are eighteen names, one per team, like ShipColors.
        /// </summary>
        public static readonly string[] TeamNames = new[]
        {
            "Wheat Wing", "Ivory Guard", "Fuchsia Fury", "Lime Lancers", "Sea Serpents", "Grey Ghosts",
            "Gold Rush", "Aqua Aces", "Orange Blaze", "Pink Panic", "Lavender Haze", "Red Raiders",
            "Plum Pilots", "Tan Titans", "Green Hornets", "Azure Arrows", "Cyan Comets", "Salmon Run"
        };

        /// <summary>
        /// The speed, turn and shield of each ship type of WorldRules.shipList, indexed by
        /// Variation; filled by LoadContent.
        /// </summary>
        public static float[] fullSpeed = new float[10];
        public static float[] rotationRadiansPerSecond = new float[10];
        public static float[] shieldMaximum = new float[10];

        /// <summary>
        /// The most baubles a ship can carry.
        /// </summary>
        public const float MaximumBaubleCount = 6f;

        public const float LifeMaximum = 25f;
        /// <summary>
        /// This is the fraction of the gap between current and target velocity closed per second;
        /// see the velocity step in Update.
        /// </summary>
        const float accelerationPerSecond = 3f;
        const float turboBoostFactor = 1.5f;
        /// <summary>
        /// This is the number of seconds after the latest hit before the shield starts to refill.
        /// Damage resets shieldRechargeTimer to this value.
        /// </summary>
        const float shieldRechargeDelay = 3f;
        /// <summary>
        /// Shield points regained per second, so refilling 20 points takes 2 seconds.
        /// </summary>
        const float shieldRechargePerSecond = 10f;
        const float respawnTime = 5f;
        /// <summary>
        /// The right stick must be longer than 0.5 to fire, since 0.5 squared is 0.25. Comparing
        /// squares avoids a square root.
        /// </summary>
        const float fireThresholdSquared = .25f;
        const float ghostAlpha = 0f;
        const float localGhostAlpha = .3f;

        #endregion

        #region Content

        /// <summary>
        /// This must be set from outside for RenderFX to draw anything. While it is null, effects
        /// are still updated but never rendered.
        /// </summary>
        public static Renderer FXRenderer;

        static ContentManager content;
        static Texture2D shieldTexture;
        static ParticleEffect[] effectTemplates = new ParticleEffect[2];
        /// <summary>
        /// Templates are loaded into effectTemplates in this order, so index 0 is powerUpEffect and
        /// index 1 is engineEffect.
        /// </summary>
        static readonly string[] effectNames = { "EffectLibrary/PowerUp", "EffectLibrary/RocketEngineEffect" };

        const int powerUpEffect = 0;
        const int engineEffect = 1;

        #endregion

        #region Fields

        protected ShipInput shipInput = ShipInput.Empty;
        /// <summary>
        /// Dead projectiles are queued during the Update loop and removed after it, so indices stay
        /// valid while iterating.
        /// </summary>
        BatchRemovalCollection<Projectile> projectiles = new BatchRemovalCollection<Projectile>();
        Weapon weapon;
        Weapon mineWeapon;
        Weapon superMineWeapon;
        float shieldRechargeTimer = 0f;
        ParticleEffect[] effects;
        SoundEffectInstance engineSound;

        public ShipInput ShipInput
        {
            get { return shipInput; }
            set { shipInput = value; }
        }

        public BatchRemovalCollection<Projectile> Projectiles
        {
            get { return projectiles; }
        }

        /// <summary>
        /// The primary weapon; a new weapon sets WeaponIndex as it is made.
        /// </summary>
        public Weapon Weapon
        {
            get { return weapon; }
            set { weapon = value; }
        }

        public int WeaponIndex { get; set; }
        public float BaubleCount { get; set; }
        public Color Color { get; set; }
        public int Variation { get; set; }
        public int UniqueIndex { get; set; }
        public string ShipString { get; set; }
        public bool IsArtificial { get; set; }
        public bool IsAttacking { get; set; }
        public bool IsLocal { get; set; }
        public bool Spawnable { get; set; }
        public int Score { get; set; }
        public int Deaths { get; set; }
        public float Life { get; set; }
        public float Shield { get; set; }
        public float RespawnTimer { get; set; }
        public GameplayObject LastDamagedBy { get; set; }

        #endregion

        #region Initialization

        public Ship()
        {
            radius = 24f;
            mass = 32f;
            Color = ShipColors[0];
            ShipString = String.Empty;
        }

        /// <summary>
        /// Reads the ship definitions and loads the ship graphics and effects.
        /// </summary>
        public static void LoadContent(ContentManager contentManager)
        {
            if (contentManager == null)
            {
                throw new ArgumentNullException("contentManager");
            }
            // The loop is bounded by both the list and the ten-slot tables. Types past the tenth
            // are ignored, and slots with no type keep zero speed, turn and shield.
            for (int i = 0; i < WorldRules.shipList.Count && i < fullSpeed.Length; i++)
            {
                fullSpeed[i] = WorldRules.shipList[i].fullSpeed;
                rotationRadiansPerSecond[i] = WorldRules.shipList[i].turn;
                shieldMaximum[i] = WorldRules.shipList[i].fullShield;
            }
            // Ship graphics are loaded only while the first primary texture slot is still empty,
            // so repeated calls skip them.
            if (WorldRules.primaryShipTextures[0] == null)
            {
                WorldRules.loadShipAndRankGraphics(contentManager);
            }
            content = contentManager;
            shieldTexture = contentManager.Load<Texture2D>("Textures/Powerups/powerupBubble");
            for (int i = 0; i < effectTemplates.Length; i++)
            {
                effectTemplates[i] = contentManager.Load<ParticleEffect>(effectNames[i]);
            }
        }

        /// <summary>
        /// This clears only the static texture and templates. The ship tables, and the effects
        /// already copied into ships, stay as they are.
        /// </summary>
        public static void UnloadContent()
        {
            shieldTexture = null;
            for (int i = 0; i < effectTemplates.Length; i++)
            {
                effectTemplates[i] = null;
            }
        }

        /// <summary>
        /// Brings the ship (back) into the arena with full life and shield and a plain laser.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Life = LifeMaximum;
            // Variation must already be set, within 0 to 9, because it indexes the ten-slot tables
            // here and in Update and Draw.
            Shield = shieldMaximum[Variation];
            RespawnTimer = 0f;
            LastDamagedBy = null;
            velocity = Vector2.Zero;
            shieldRechargeTimer = 0f;
            // Clearing the input stops a stale stick or button from steering or firing the freshly
            // spawned ship.
            shipInput = ShipInput.Empty;
            // A respawn always starts with a plain laser, dropping any power-up weapon held
            // before.
            weapon = new LaserWeapon(this);
            mineWeapon = new MineWeapon(this);
            superMineWeapon = new SuperMineWeapon(this);

            // Effects are copied once per ship and kept across respawns. If the templates were
            // never loaded, effects stay null and every effect method does nothing.
            if (effects == null && effectTemplates[0] != null)
            {
                effects = new ParticleEffect[effectTemplates.Length];
                for (int i = 0; i < effects.Length; i++)
                {
                    effects[i] = effectTemplates[i].DeepCopy();
                    effects[i].LoadContent(content);
                    effects[i].Initialise();
                }
            }
        }

        #endregion

        #region Updating

        public override void Update(float elapsedTime)
        {
            // Artificial ships steer with world directions; a stick points up with positive Y.
            Vector2 stick = shipInput.LeftStick;
            if (!IsArtificial)
            {
                stick.Y = -stick.Y;
            }
            // Stick deflection is clamped to 1, so a diagonal of (0.8, 0.8), with a length of
            // about 1.13, gives full thrust.
            float thrust = Math.Min(stick.Length(), 1f);
            if (thrust > 0f)
            {
                // Atan2(X, -Y) measures the stick angle clockwise from up, matching forward =
                // (sin, -cos), so a stick straight right gives π/2. WrapAngle keeps the difference
                // within ±π, so the ship turns the short way.
                float turn = MathHelper.WrapAngle((float)Math.Atan2(stick.X, -stick.Y) - rotation);
                // This caps the turn per frame. For example, 4 radians per second over 1/60 s
                // allows about 0.067 radians.
                float maximumTurn = rotationRadiansPerSecond[Variation] * elapsedTime;
                rotation = MathHelper.WrapAngle(rotation + MathHelper.Clamp(turn, -maximumTurn, maximumTurn));
            }
            Vector2 forward = new Vector2((float)Math.Sin(rotation), -(float)Math.Cos(rotation));
            float speed = fullSpeed[Variation];
            if (WeaponIndex == (int)Weapon.WeaponID.TurboBoost)
            {
                speed *= turboBoostFactor;
            }
            // Velocity moves toward the target by a share of the gap. At 1/60 s that share is 3 ×
            // 1/60 = 0.05, or 5% per frame, and Math.Min stops a long frame from overshooting.
            // With no thrust the target is zero.
            velocity += (forward * (speed * thrust) - velocity) * Math.Min(1f, accelerationPerSecond * elapsedTime);

            // Fire
            weapon.Update(elapsedTime);
            mineWeapon.Update(elapsedTime);
            superMineWeapon.Update(elapsedTime);
            if (shipInput.RightStick.LengthSquared() > fireThresholdSquared)
            {
                weapon.Fire(Vector2.Normalize(shipInput.RightStick));
            }
            if (shipInput.MineFired)
            {
                // Mines go out behind the ship. Holding at least superMinesThreshold baubles lays
                // a super mine instead of a normal one.
                if (BaubleCount >= WorldRules.superMinesThreshold)
                    superMineWeapon.Fire(-forward);
                else
                    mineWeapon.Fire(-forward);
            }
            for (int i = 0; i < projectiles.Count; i++)
            {
                if (projectiles[i].Active)
                {
                    // Detonate ends every live mine of this ship with a non-cleanup Die instead of
                    // updating it. Other projectiles keep flying.
                    if (shipInput.MineDetonate && (projectiles[i] is MineProjectile || projectiles[i] is SuperMineProjectile))
                        projectiles[i].Die(null, false);
                    else
                        projectiles[i].Update(elapsedTime);
                }
                // This is checked after the update, so projectiles that died this frame, including
                // detonated mines, are queued at once.
                if (!projectiles[i].Active)
                {
                    projectiles.QueuePendingRemoval(projectiles[i]);
                }
            }
            projectiles.ApplyPendingRemovals();

            // Recharge the shield once the ship has not been hit for a while
            if (shieldRechargeTimer > 0f)
            {
                // The timer counts down after a hit. Recharge begins on the first frame after it
                // reaches zero or below.
                shieldRechargeTimer -= elapsedTime;
            }
            else
            {
                Shield = Math.Min(Shield + shieldRechargePerSecond * elapsedTime, shieldMaximum[Variation]);
            }

            // Engine
            if (thrust > 0f)
            {
                // The engine effect is triggered one radius behind the ship's centre, 24 units
                // with the default radius.
                TriggerPFX(position - forward * radius, engineEffect);
                // The looping sound starts once and keeps playing while thrust lasts. KillSound
                // stops it when the stick is released.
                if (engineSound == null)
                {
                    AudioManager.PlaySoundEffect("ShipEngine", true, out engineSound, position);
                }
            }
            else
            {
                KillSound();
            }
            if (!IsLocal)
            {
                UpdateFXALL(elapsedTime);
            }

            base.Update(elapsedTime);
        }

        /// <summary>
        /// The shield takes the damage first, then the life.
        /// </summary>
        public void Damage(GameplayObject source, float damageAmount)
        {
            // Inactive ships and zero or negative damage are ignored, so neither resets the
            // recharge delay or changes LastDamagedBy.
            if (active == false || damageAmount <= 0f)
            {
                return;
            }
            LastDamagedBy = source;
            shieldRechargeTimer = shieldRechargeDelay;
            // The shield absorbs at most the damage. With a shield of 10, damage of 15 takes the
            // shield to 0 and life down by 5, while damage of 4 takes only 4 from the shield.
            float absorbed = MathHelper.Clamp(Shield, 0f, damageAmount);
            Shield -= absorbed;
            Life -= damageAmount - absorbed;
        }

        /// <summary>
        /// Without cleanupOnly the ship counts a death, scores a kill for the ship that killed it
        /// (or fired what did) and waits respawnTime before it may spawn again. Either way its
        /// projectiles and baubles are gone.
        /// </summary>
        public override void Die(GameplayObject source, bool cleanupOnly)
        {
            if (active == true)
            {
                if (!cleanupOnly)
                {
                    // Kill credit goes to the ship itself, or to the owner of a projectile. A null
                    // source or a self-kill scores nothing.
                    Ship killer = source as Ship;
                    if (source is Projectile)
                    {
                        killer = ((Projectile)source).Owner;
                    }
                    if (killer != null && killer != this)
                    {
                        killer.Score++;
                    }
                    Deaths++;
                    RespawnTimer = respawnTime;

                    AudioManager.PlaySoundEffect("explosion_large", Position);
                    TriggerPooledEffect(WorldRules.RocketExplosionVFX, ref WorldRules.RocketExplosionVFXFiredThisFrame);
                }
                // Projectiles are ended with cleanupOnly set on both paths before the list is
                // emptied.
                for (int i = 0; i < projectiles.Count; i++)
                {
                    projectiles[i].Die(null, true);
                }
                projectiles.Clear();
                BaubleCount = 0;
                Spawnable = true;
                KillSound();
            }
            base.Die(source, cleanupOnly);
        }

        /// <summary>
        /// Stops the engine sound.
        /// </summary>
        public void KillSound()
        {
            if (engineSound != null)
            {
                engineSound.Stop();
                engineSound.Dispose();
                engineSound = null;
            }
        }

        #endregion

        #region Effects

        /// <summary>
        /// Triggers one of the ship's own effects at the position: 0 is the power-up flash.
        /// </summary>
        public void TriggerPFX(Vector2 position, int effect)
        {
            // This does nothing when effects were never loaded or particle effects are turned off
            // globally.
            if (effects != null && WorldRules.ParticleEffectsEnabled)
            {
                effects[effect].Trigger(position);
            }
        }

        public void UpdateFXALL(float elapsedTime)
        {
            if (effects != null)
            {
                for (int i = 0; i < effects.Length; i++)
                {
                    effects[i].Update(elapsedTime);
                }
            }
        }

        public void RenderFX(float elapsedTime)
        {
            if (effects != null && FXRenderer != null && active)
            {
                for (int i = 0; i < effects.Length; i++)
                {
                    FXRenderer.RenderEffect(effects[i], ref WorldRules.globalCameraTransform);
                }
            }
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Draws the hull, the overlay in the ship's colour and the shield. A ghost is unseen by
        /// others, and faint to its own player, until it fires.
        /// </summary>
        public override void Draw(float elapsedTime, SpriteBatch spriteBatch)
        {
            float alpha = 1f;
            // The ship turns faint again only once every projectile has left its list.
            if (WeaponIndex == (int)Weapon.WeaponID.Ghost && projectiles.Count == 0)
            {
                alpha = IsLocal ? localGhostAlpha : ghostAlpha;
            }
            base.Draw(elapsedTime, spriteBatch, WorldRules.primaryShipTextures[Variation], null, Color.White * alpha);
            base.Draw(elapsedTime, spriteBatch, WorldRules.overlayShipTextures[Variation], null, Color * alpha);
            // The shield overlay's alpha is half the shield fraction, so a half-full shield draws
            // at 0.25. The maximum check avoids dividing by zero for types with no shield.
            if (Shield > 0f && shieldMaximum[Variation] > 0f)
            {
                DrawFixedRotationScaled(elapsedTime, spriteBatch, shieldTexture, null, 0f, 1.3f,
                    Color * (alpha * .5f * Shield / shieldMaximum[Variation]));
            }
        }

        public void DrawProjectiles(float elapsedTime, SpriteBatch spriteBatch)
        {
            for (int i = 0; i < projectiles.Count; i++)
            {
                if (projectiles[i].Active)
                {
                    projectiles[i].Draw(elapsedTime, spriteBatch);
                }
            }
        }

        #endregion
    }
}
