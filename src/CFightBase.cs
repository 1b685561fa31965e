/*
 * Runs a turn-based battle between the player's saved critter and the hostile critter at
 * m_CurrentHostileCritter: Update advances it each frame and Draw shows it. Update freezes while
 * Globe.gWaiting is set or an attack image is on screen, and ends the fight when the player's
 * critter has no health. Otherwise it waits out m_WaitingTimer, then either lets the hostile act
 * or routes pad input to SelectOption or SelectAttack according to m_CurrentOption. Both sides
 * attack through AttackLogic, which rolls for misses, applies status effects through HandleEffect
 * and posts results to the chat as messages. DrawCritterAttacks fills the player's attack list and
 * count, and SelectAttack and PlayerCritterAttack read both, so drawing must come before the
 * player can attack.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace norviNix
{
    public class CFightBase
    {
        /// <summary>
        /// Shared outgoing message; each send overwrites sData and keeps whatever eType was last
        /// assigned to it.
        /// </summary>
        protected SMessage m_Msg = new SMessage();
        protected eFightType m_FightType;
        /// <summary>
        /// Pause between turns. It is static so the m_WaitingTimer initializer below can read it,
        /// and since TimeSpan is a struct each assignment copies it.
        /// </summary>
        private static TimeSpan m_WaitingTimeReset = TimeSpan.FromSeconds(0.3);
        protected CCritter m_PlayerCritter;
        /// <summary>
        /// Up to seven hostile slots; only the one at m_CurrentHostileCritter fights, is drawn and
        /// is attacked.
        /// </summary>
        protected CCritter[] m_HostileCritters = new CCritter[7];
        protected int m_CurrentHostileCritter = 0;

        /// <summary>
        /// Pad state from the previous frame, so a button counts only on the frame it goes from
        /// released to pressed.
        /// </summary>
        private GamePadState m_LastGamePadState;
        /// <summary>
        /// Left stick as read by the latest SelectOption or SelectAttack call; Update also reads
        /// it, so there it holds the previous frame's value.
        /// </summary>
        private Vector2 m_MoveControl;
        /// <summary>
        /// Counts down on the player's turn. Stick moves are accepted only once it reaches zero,
        /// and each one resets it to m_MenuDelay, so a held stick steps once every 0.3 s.
        /// </summary>
        private TimeSpan m_MenuTick;
        protected eOptions m_CurrentOption = eOptions.Options;
        /// <summary>
        /// True while the player chooses; HostileAttack sets it and PlayerCritterAttack clears it.
        /// </summary>
        protected bool m_PlayerTurn;
        /// <summary>
        /// Top-level menu labels; null entries are skipped when counting and drawing.
        /// </summary>
        protected string[] m_Options = new string[4];
        private TimeSpan m_MenuDelay = TimeSpan.FromSeconds(0.3);
        protected int m_OptionSelected = 0;
        /// <summary>
        /// Refilled from the player critter every time the attack row is drawn.
        /// </summary>
        private Attack[] m_PlayerAttacks = new Attack[4];
        /// <summary>
        /// Filled by SetupHostileAttackCount from the current hostile's attacks.
        /// </summary>
        private Attack[] m_HostileAttacks = new Attack[4];
        /// <summary>
        /// Copies the current hostile's non-null attacks into m_HostileAttacks and records how many
        /// slots were filled, up to four. A fifth or later attack overwrites a random slot among 0,
        /// 1 and 2, because Random.Next excludes its upper bound. It has to run for the current
        /// hostile before HostileAttack picks from the list.
        /// </summary>
        protected void SetupHostileAttackCount()
        {
            int NumbCounter = 0;

            foreach (var item in m_HostileCritters[m_CurrentHostileCritter].CurrentAttacks)
            {
                if (item != null)
                {
                    if (NumbCounter < 4)
                    {
                        m_HostileAttacks[NumbCounter] = item;
                        NumbCounter++;
                    }
                    else
                    {
                        m_HostileAttacks[Globe.gRandy.Next(0, 3)] = item;
                    }
                }
            }

            // Example: six attacks give a count of 4, and the last two each replace one of the
            // first three slots.
            m_HostileAttackCount = NumbCounter;
        }
        private int m_HostileAttackCount = 0;
        private int m_PlayerAttackCount = 0;
        private int m_CurrentSubOption = 0;
        /// <summary>
        /// Starts full, so the fight waits 0.3 s before the first turn.
        /// </summary>
        private TimeSpan m_WaitingTimer = m_WaitingTimeReset;
        private int m_OptionCount = 0;
        private Texture2D m_FightBG;
        /// <summary>
        /// X is the spacing between entries in a menu row, and Y is how far the attack row sits
        /// below the options row. Both are scaled once by Globe.gRatio at construction.
        /// </summary>
        private Vector2 m_Ofset = new Vector2(150 / Globe.gRatio, 75 / Globe.gRatio);
        /// <summary>
        /// Drawing divides this by Globe.gRatio again, so the rendered text scale is 0.9 / gRatio²;
        /// at a ratio of 2 that is 0.225.
        /// </summary>
        private float m_StringSize = 0.9f / Globe.gRatio;
        /// <summary>
        /// Source rectangle the size of one grid cell on the attack sheet; DrawCritterAttack moves
        /// it to the cell for each effect.
        /// </summary>
        private Rectangle rectangle = new Rectangle(0, 0, (int)Globe.gGridSize, (int)Globe.gGridSize);
        /// <summary>
        /// Only the Attack option is set here. m_OptionCount stays 0 until SetupPlayerCritterCount
        /// runs, and while it is 0 moving right cannot leave option 0.
        /// </summary>
        public CFightBase()
        {
            SetupPlayerCritter();

            m_Options[0] = "Attack";
            m_FightBG = Globe.gContentManager.Load<Texture2D>("Backgrounds/FightBG");
        }
        /// <summary>
        /// Adds one to m_OptionCount for each non-null entry in m_Options without resetting it
        /// first, so each call adds again. With only "Attack" set, one call makes the count 1.
        /// </summary>
        protected void SetupPlayerCritterCount()
        {
            foreach (var item in m_Options)
            {
                if (item != null)
                {
                    m_OptionCount++;
                }
            }
        }
        /// <summary>
        /// Takes the critter stored in Globe.gSaveData as the player's fighter, prepares it with
        /// SetUpCritter(false) and turns on experience gain. Update reads the saved critter's
        /// health to detect defeat.
        /// </summary>
        protected void SetupPlayerCritter()
        {
            m_PlayerCritter = Globe.gSaveData.Critter;
            m_PlayerCritter.SetUpCritter(false);
            m_PlayerCritter.SetGainEXP(true);
        }
        /// <summary>
        /// Acts on the highlighted option and is virtual; only index 0 is handled here. Choosing
        /// Attack restarts m_WaitingTimer, and because Update routes input only after that timer
        /// runs out, the attack row gets no input for 0.3 s.
        /// </summary>
        protected virtual void SelectOptionOver()
        {
            switch (m_OptionSelected)
            {
                case 0:
                    m_WaitingTimer = m_WaitingTimeReset;
                    m_CurrentOption = eOptions.Attack;
                    break;
            }
        }
        /// <summary>
        /// Handles input on the top-level menu. Left and right move the highlight within
        /// 0..m_OptionCount-1 with a sound, down or A confirms, and B goes back to the options
        /// while the player critter still has health.
        /// </summary>
        protected void SelectOption()
        {
            m_MoveControl = GamePad.GetState(Globe.gControllingPlayer).ThumbSticks.Left;
            // Stick moves are rate-limited by m_MenuTick. D-pad presses count only on the frame
            // the button goes down, so holding it moves once. The tick is reset even when the
            // highlight is already at the edge.
            if ((m_MoveControl.X < 0 && m_MenuTick <= TimeSpan.Zero) || (GamePad.GetState(Globe.gControllingPlayer).DPad.Left == ButtonState.Pressed && m_LastGamePadState.DPad.Left == ButtonState.Released))
            {
                if (m_OptionSelected > 0)
                {
                    m_OptionSelected--;
                    Globe.gSoundManager.PlaySound(Globe.Sounds.UpGradeTower.ToString());
                }
                m_MenuTick = m_MenuDelay;
            }
            if ((m_MoveControl.X > 0 && m_MenuTick <= TimeSpan.Zero) || (GamePad.GetState(Globe.gControllingPlayer).DPad.Right == ButtonState.Pressed && m_LastGamePadState.DPad.Right == ButtonState.Released))
            {
                if (m_OptionSelected < (m_OptionCount - 1))
                {
                    m_OptionSelected++;
                    Globe.gSoundManager.PlaySound(Globe.Sounds.UpGradeTower.ToString());

                }
                m_MenuTick = m_MenuDelay;
            }
            // Thumbstick Y is negative when the stick is pushed down, so pushing down also
            // confirms.
            if ((m_MoveControl.Y < 0 && m_MenuTick <= TimeSpan.Zero) || (GamePad.GetState(Globe.gControllingPlayer).DPad.Down == ButtonState.Pressed && m_LastGamePadState.DPad.Down == ButtonState.Released) || (GamePad.GetState(Globe.gControllingPlayer).Buttons.A == ButtonState.Pressed && m_LastGamePadState.Buttons.A == ButtonState.Released))
            {
                SelectOptionOver();
            }

            // At zero health B does nothing and the menu stays as it is.
            if (GamePad.GetState(Globe.gControllingPlayer).Buttons.B == ButtonState.Pressed && m_LastGamePadState.Buttons.B == ButtonState.Released)
            {
                if (m_PlayerCritter.CurrentHealth > 0)
                {
                    m_CurrentOption = eOptions.Options;
                }

            }

        }
        /// <summary>
        /// Handles input on the attack row. Left and right move m_CurrentSubOption within the
        /// m_PlayerAttackCount entries counted by the last draw, up returns to the options row, and
        /// a new A press launches the highlighted attack.
        /// </summary>
        protected void SelectAttack()
        {
            m_MoveControl = GamePad.GetState(Globe.gControllingPlayer).ThumbSticks.Left;
            if ((m_MoveControl.X < 0 && m_MenuTick <= TimeSpan.Zero) || (GamePad.GetState(Globe.gControllingPlayer).DPad.Left == ButtonState.Pressed && m_LastGamePadState.DPad.Left == ButtonState.Released))
            {
                if (m_CurrentSubOption > 0)
                {
                    m_CurrentSubOption--;
                    Globe.gSoundManager.PlaySound(Globe.Sounds.UpGradeTower.ToString());
                }
                m_MenuTick = m_MenuDelay;
            }
            if ((m_MoveControl.X > 0 && m_MenuTick <= TimeSpan.Zero) || (GamePad.GetState(Globe.gControllingPlayer).DPad.Right == ButtonState.Pressed && m_LastGamePadState.DPad.Right == ButtonState.Released))
            {
                if (m_CurrentSubOption < (m_PlayerAttackCount - 1))
                {
                    m_CurrentSubOption++;
                    Globe.gSoundManager.PlaySound(Globe.Sounds.UpGradeTower.ToString());
                }
                m_MenuTick = m_MenuDelay;
            }
            // Here Y > 0 is the stick pushed up, the opposite of the confirm direction in
            // SelectOption.
            if ((m_MoveControl.Y > 0 && m_MenuTick <= TimeSpan.Zero) || (GamePad.GetState(Globe.gControllingPlayer).DPad.Up == ButtonState.Pressed && m_LastGamePadState.DPad.Up == ButtonState.Released))
            {
                m_CurrentOption = eOptions.Options;
                m_CurrentSubOption = 0;
                m_MenuTick = m_MenuDelay;
            }

            if (GamePad.GetState(Globe.gControllingPlayer).Buttons.A == ButtonState.Pressed && m_LastGamePadState.Buttons.A == ButtonState.Released)
            {
                // Update only calls this once m_WaitingTimer has run out, so this check matches
                // that gate.
                if (m_WaitingTimer <= TimeSpan.Zero)
                {
                    PlayerCritterAttack();
                }

            }
        }
        protected virtual void CritterDefeated()
        {
        }
        /// <summary>
        /// How long the current attack image stays up; AttackLogic sets it to 1.3 s.
        /// </summary>
        private TimeSpan m_DisplayAttackImageTimer;
        private bool m_DisplayAttackImages;
        private Attack m_AttackImageType;
        /// <summary>
        /// 0 draws the attack image on the left (player) side, 1 on the right (hostile) side.
        /// </summary>
        private int m_CritterToDisplay = 0;
        /// <summary>
        /// Per-frame battle step, and the order matters. The image timer runs down first. All turn
        /// logic is then skipped while the game waits or an image shows. The pad state is stored
        /// last so the next frame can detect new presses.
        /// </summary>
        public virtual void Update(GameTime UpdateTime)
        {
            if (this.m_DisplayAttackImages)
            {
                this.m_DisplayAttackImageTimer -= UpdateTime.ElapsedGameTime;
                if (this.m_DisplayAttackImageTimer <= TimeSpan.Zero)
                {
                    this.m_DisplayAttackImages = false;
                }
            }

            if (Globe.gWaiting || this.m_DisplayAttackImages)
            {
            }
            else
            {
                // Defeat: the saved critter at zero health sends the fainted message to the chat
                // and to the player, costs 50 score, plays a grunt and switches to the main game
                // scene. Execution continues, so the turn logic below still runs on this frame.
                if (Globe.gSaveData.Critter.CurrentHealth <= 0)
                {
                    Globe.gSoundManager.PlaySong(Globe.Sounds.theme1ccby3.ToString());

                    m_Msg.eType = EMessageType.Msg_Hit;


                    m_Msg.sData = "Ow knowww" + "\n" + "All your critters fainted";
                    Messanger.kMessanger.SendMessage(Globe.gChatUID, m_Msg);

                    m_Msg.eType = EMessageType.Msg_Hit;
                    Messanger.kMessanger.SendMessage(Globe.gPlayer.GetUID(), m_Msg);

                    Globe.gSaveData.HighScore -= 50;

                    Globe.gSoundManager.PlaySound(Globe.Sounds.cut_grunt2.ToString());

                    Globe.gCurrentState = Globe.Scene.MainGame;
                }

                // fight logic (turn switching)
                if (Globe.gResponce == 1)
                {
                    // While Globe.gResponce is 1 the timer is put back to its full value every
                    // frame, so turns stay paused.
                    this.m_WaitingTimer = m_WaitingTimeReset;
                }

                // Counts down the pause that follows each attack or each menu confirm.
                this.m_WaitingTimer -= UpdateTime.ElapsedGameTime;

                // Turns advance only while the hostile is alive; this method does nothing when it
                // is defeated.
                if (m_HostileCritters[m_CurrentHostileCritter].CurrentHealth > 0 && m_WaitingTimer <= TimeSpan.Zero)
                {


                    // The hostile acts as soon as the pause ends, without any input.
                    if (!this.m_PlayerTurn)
                    {
                        this.HostileAttack();
                    }
                    else
                    {
                        this.m_PlayerCritter.SetGainEXP(true);
                        // Stick up or a new B press returns to the top-level menu.
                        if ((this.m_MoveControl.Y > 0 && this.m_MenuTick <= TimeSpan.Zero) || (GamePad.GetState(Globe.gControllingPlayer).Buttons.B == ButtonState.Pressed && this.m_LastGamePadState.Buttons.B == ButtonState.Released))
                        {
                            this.m_CurrentOption = eOptions.Options;
                            this.m_CurrentSubOption = 0;
                            this.m_MenuTick = this.m_MenuDelay;
                        }

                        // The menu repeat delay counts down only on the player's turn once the
                        // pause has ended.
                        this.m_MenuTick -= UpdateTime.ElapsedGameTime;

                        switch (this.m_CurrentOption)
                        {
                            case eOptions.Options:
                                this.SelectOption();
                                break;
                            case eOptions.Attack:
                                this.SelectAttack();
                                break;
                        }
                    }
                }
            }

            // Kept every frame, waits included, so a press counts once, on the frame it starts.
            m_LastGamePadState = GamePad.GetState(Globe.gControllingPlayer);
        }
        /// <summary>
        /// Applies the acting critter's status effect at the start of its action and returns
        /// whether it may still act. Stun and Sleep use one turn of the counter and return false,
        /// even on the turn a spent counter clears the state. Poison costs 3 health per turn and
        /// lets the critter act. Confusion flips a coin: an odd roll lets it act normally, while an
        /// even roll either clears a spent state or makes it hurt itself for its level, and both of
        /// those cost the action. Any other state returns true.
        /// </summary>
        protected bool HandleEffect(CCritter friendlyCritter)
        {
            switch (friendlyCritter.GetExtraState())
            {
                case ExtraDetails.Stun:
                    {
                        // Example: a stun value of 2 skips two turns with a message, counting down
                        // to 0, and the third turn clears the state and is skipped as well.
                        if (friendlyCritter.GetExtraValue() <= 0)
                        {
                            friendlyCritter.SetExtraState(ExtraDetails.None);
                        }
                        else
                        {
                            m_Msg.sData = friendlyCritter.Name + " Is Stuned";
                            Messanger.kMessanger.SendMessage(Globe.gChatUID, m_Msg);

                            friendlyCritter.SetExtraValue(friendlyCritter.GetExtraValue() - 1);
                        }
                    }
                    return false;
                case ExtraDetails.Sleep:
                    {
                        if (friendlyCritter.GetExtraValue() <= 0)
                        {
                            friendlyCritter.SetExtraState(ExtraDetails.None);
                        }
                        else
                        {
                            m_Msg.sData = friendlyCritter.Name + " Is sleeping\nzzZZzZ";
                            Messanger.kMessanger.SendMessage(Globe.gChatUID, m_Msg);

                            friendlyCritter.SetExtraValue(friendlyCritter.GetExtraValue() - 1);
                        }
                    }
                    return false;
                case ExtraDetails.Poision:
                    {
                        if (friendlyCritter.GetExtraValue() <= 0)
                        {
                            friendlyCritter.SetExtraState(ExtraDetails.None);
                        }
                        else
                        {
                            m_Msg.sData = friendlyCritter.Name + " Looses health\nfrom the posion";

                          
                            // Damage lands before the message is sent; AttackLogic then checks
                            // whether it knocked the critter out.
                            friendlyCritter.DecreaseHealth(3);
                            Messanger.kMessanger.SendMessage(Globe.gChatUID, m_Msg);
                            friendlyCritter.SetExtraValue(friendlyCritter.GetExtraValue() - 1);
                        }
                    }
                    return true;
                case ExtraDetails.Confusion:
                    {
                        // Next(0, 100) yields 0..99, which holds 50 even and 50 odd values, so
                        // each outcome is 50%.
                        int Coinflip = Globe.gRandy.Next(0, 100);

                        if (Coinflip % 2 == 0)
                        {
                            if (friendlyCritter.GetExtraValue() <= 0)
                            {
                                friendlyCritter.SetExtraState(ExtraDetails.None);
                            }
                            else
                            {
                                m_Msg.sData = friendlyCritter.Name + " Is Confused" + "\n" + friendlyCritter.Name + " hurt its self";
                                friendlyCritter.DecreaseHealth(friendlyCritter.Level);
                                Messanger.kMessanger.SendMessage(Globe.gChatUID, m_Msg);
                                friendlyCritter.SetExtraValue(friendlyCritter.GetExtraValue() - 1);
                            }
                            return false;
                        }
                    }
                    return true;
            }
            return true;
        }
        /// <summary>
        /// Picks a random index in 0..m_HostileAttackCount-1 and has the current hostile use that
        /// attack on the player critter. It then restarts the pause and hands the turn to the
        /// player.
        /// </summary>
        protected virtual void HostileAttack()
        {
            int Hostileatk = Globe.gRandy.Next(0, m_HostileAttackCount);
            Attack myatk = m_HostileAttacks[Hostileatk];
            this.AttackLogic(this.m_PlayerCritter, this.m_HostileCritters[this.m_CurrentHostileCritter], myatk);
            this.m_WaitingTimer = m_WaitingTimeReset;
            this.m_PlayerTurn = true;
        }
        /// <summary>
        /// Uses the highlighted attack from the list DrawCritterAttacks built, restarts the pause,
        /// gives the turn to the hostile and moves the highlight back to the first attack.
        /// </summary>
        protected virtual void PlayerCritterAttack()
        {
            this.AttackLogic(this.m_HostileCritters[this.m_CurrentHostileCritter], this.m_PlayerCritter, this.m_PlayerAttacks[this.m_CurrentSubOption]);
            this.m_WaitingTimer = m_WaitingTimeReset;
            this.m_PlayerTurn = false;
            this.m_CurrentSubOption = 0;
        }
        /// <summary>
        /// Resolves one attack by friendlyCritter, the attacker, against enemyCritter, the target;
        /// HostileAttack passes the player as the target. A miss posts a message and ends the
        /// action. Otherwise HandleEffect may cancel the action. If the attacker survives its own
        /// effect, damaging and status attacks hit the target, and boosts and heals apply to the
        /// attacker, each showing a 1.3 s image. Exceptions are swallowed, so the caller still
        /// passes the turn.
        /// </summary>
        protected void AttackLogic(CCritter enemyCritter, CCritter friendlyCritter, Attack attack)
        {
            try
            {
                // Pstr prefixes the target's name in the hit message; on the player's turn the
                // target is the hostile, labelled "Wild".
                string Pstr = " ";
                if (this.m_PlayerTurn)
                    Pstr = "Wild";
                bool miss = false;
                // The speed roll happens only when the target is slower than the attacker.
                // Example: an attacker at 20 and a target at 10 give diff 10; Next(0, 10) yields
                // 0..9, and only 8 or 9 exceed 7, so 20% of attacks miss.
                if (enemyCritter.GetSpeed() < friendlyCritter.GetSpeed())
                {
                    float diff = friendlyCritter.GetSpeed() - enemyCritter.GetSpeed();
                    if (Globe.gRandy.Next(0, (int)diff) > diff * 0.7f)
                    {
                        miss = true;
                    }
                }
                // Accuracy roll, made on every attack: with an AttackHitChance of 90, rolls of
                // 90..99 miss, which is 10%. Either roll alone can cause the miss.
                if (Globe.gRandy.Next(0, 100) >= attack.AttackHitChance)
                {
                    miss = true;
                }

                if (miss)
                {
                    m_Msg.sData = friendlyCritter.Name + "\n" + "Attack Missed";
                    Messanger.kMessanger.SendMessage(Globe.gChatUID, m_Msg);
                }
                else
                {
                    // HandleEffect runs only when the attack lands, so a missed turn neither
                    // counts down nor triggers the attacker's status.
                    if (this.HandleEffect(friendlyCritter))
                    {

                        // A critter that keeps acting while affected, such as a poisoned one,
                        // attacks, unless its effect has just knocked it out.
                        if (friendlyCritter.CurrentHealth <= 0)
                        {
                        }
                        else
                        {
                            switch (attack.AttackExtraType)
                            {
                                case ExtraDetails.None:
                                case ExtraDetails.Poision:
                                case ExtraDetails.Burn:
                                case ExtraDetails.Confusion:
                                case ExtraDetails.Sleep:
                                case ExtraDetails.Stun:
                                    {
                                        // The image goes over the target: the hostile (1) on the
                                        // player's turn, the player (0) on the hostile's turn.
                                        if (this.m_PlayerTurn)
                                        {
                                            this.m_CritterToDisplay = 1;
                                        }
                                        else
                                        {
                                            this.m_CritterToDisplay = 0;
                                        }
                                        this.m_DisplayAttackImageTimer = TimeSpan.FromSeconds(1.3);
                                        this.m_AttackImageType = attack;
                                        this.m_DisplayAttackImages = true;
                                        this.m_Msg.sData = attack.AttackName + "\nHits " + Pstr + " " + enemyCritter.Name;
                                        // The attacker's level and the attack are passed to the
                                        // target's Hit, which applies the result.
                                        enemyCritter.Hit(friendlyCritter.Level, attack);
                                        Messanger.kMessanger.SendMessage(Globe.gChatUID, m_Msg);
                                    }
                                    break;
                                case ExtraDetails.IncreaseDefence:
                                case ExtraDetails.IncreaseDMG:
                                case ExtraDetails.IncreaseSpeed:
                                case ExtraDetails.IncreaseSpDMG:
                                case ExtraDetails.Heal:
                                    {

                                        // Boosts and heals act on the attacker itself, so the
                                        // image goes on the attacker's side and Pstr is relabelled
                                        // for the side that is acting.
                                        if (!this.m_PlayerTurn)
                                        {
                                            Pstr = "Hostile ";
                                            this.m_CritterToDisplay = 1;
                                        }
                                        else
                                        {
                                            Pstr = " ";
                                            this.m_CritterToDisplay = 0;
                                        }
                                        this.m_DisplayAttackImageTimer = TimeSpan.FromSeconds(1.3);
                                        this.m_AttackImageType = attack;
                                        this.m_DisplayAttackImages = true;
                                        this.m_Msg.sData = Pstr + " \n" + friendlyCritter.Name + " " + attack.AttackName;
                                        friendlyCritter.SpecialStatBoost(attack);
                                        Messanger.kMessanger.SendMessage(Globe.gChatUID, m_Msg);
                                    }
                                    break;
                            }
                        }
                    }
                }

            }
            catch { }
        }
        /// <summary>
        /// Draws a critter's name, level and HP text, with its sprite 30/gRatio below at a scale of
        /// 2/gRatio. Facing 0 uses the top-left corner; any other value uses the top-right corner,
        /// a mirrored sprite and yellow text. It also draws the active attack image while one is
        /// showing.
        /// </summary>
        protected void DrawCritterDetails(SpriteBatch theSpriteBatch, CCritter critter, int iFacingDirection)
        {
            float DrawDepth = 0.1f;
            string str;

            str = critter.Name + " " + critter.Level + "\n";
            str = str + "HP: " + critter.CurrentHealth + " / " + critter.GetMaxHealth() + "\n";

            if (m_DisplayAttackImages)
            {
                DrawCritterAttack(theSpriteBatch);
            }
            if (iFacingDirection == 0)
            {


                theSpriteBatch.Draw(Globe.gEntMan.GetCrittermonTexture(critter.Name), new Vector2(Globe.TopLeft.X, Globe.TopLeft.Y + 30 / Globe.gRatio), null, Color.Wheat, 0.0f, new Vector2(0.0f, 0.0f), new Vector2(2 / Globe.gRatio, 2 / Globe.gRatio), SpriteEffects.None, DrawDepth);

                theSpriteBatch.DrawString(Globe.gFont, str, Globe.TopLeft, Color.Wheat, 0.0f, new Vector2(0.0f, 0.0f), m_StringSize / Globe.gRatio, SpriteEffects.None, 0.1f);
            }
            else
            {
                theSpriteBatch.Draw(Globe.gEntMan.GetCrittermonTexture(critter.Name), new Vector2(Globe.TopRight.X, Globe.TopRight.Y + 30 / Globe.gRatio), null, Color.Wheat, 0.0f, new Vector2(0.0f, 0.0f), new Vector2(2 / Globe.gRatio, 2 / Globe.gRatio), SpriteEffects.FlipHorizontally, DrawDepth);
                theSpriteBatch.DrawString(Globe.gFont, str, Globe.TopRight, Color.Yellow, 0.0f, new Vector2(0.0f, 0.0f), m_StringSize / Globe.gRatio, SpriteEffects.None, 0.1f);
            }
        }
        /// <summary>
        /// Picks the cell on the attack sheet for the current attack's effect type and draws it at
        /// a scale of 4/gRatio over the critter chosen by m_CritterToDisplay, mirrored or plain
        /// depending on the timer's seconds. Nothing is drawn while Globe.gWaiting is set.
        /// </summary>
        protected void DrawCritterAttack(SpriteBatch theSpriteBatch)
        {
            if (!Globe.gWaiting)
            {
                Vector2 offsetPos = new Vector2();
                switch (m_AttackImageType.AttackExtraType)
                {
                    case ExtraDetails.None:
                        offsetPos.X = 0;
                        offsetPos.Y = 0;
                        break;
                    case ExtraDetails.Poision:
                        offsetPos.X = 1;
                        offsetPos.Y = 0;
                        break;
                    case ExtraDetails.Burn:
                        offsetPos.X = 2;
                        offsetPos.Y = 0;
                        break;
                    case ExtraDetails.Confusion:
                        offsetPos.X = 3;
                        offsetPos.Y = 0;
                        break;
                    case ExtraDetails.Stun:
                        offsetPos.X = 0;
                        offsetPos.Y = 2;
                        break;
                    case ExtraDetails.Heal:
                        offsetPos.X = 1;
                        offsetPos.Y = 1;
                        break;
                    case ExtraDetails.IncreaseDMG:
                        offsetPos.X = 2;
                        offsetPos.Y = 1;
                        break;
                    case ExtraDetails.IncreaseSpDMG:
                        offsetPos.X = 2;
                        offsetPos.Y = 1;
                        break;
                    case ExtraDetails.IncreaseSpeed:
                        offsetPos.X = 3;
                        offsetPos.Y = 1;
                        break;
                    case ExtraDetails.IncreaseDefence:
                        offsetPos.X = 0;
                        offsetPos.Y = 1;
                        break;
                    case ExtraDetails.Sleep:
                        offsetPos.X = 1;
                        offsetPos.Y = 2;
                        break;
                    default:
                        offsetPos.X = 0;
                        offsetPos.Y = 0;
                        break;

                }
                // Example: Poison maps to column 1, row 0, so the source rectangle starts one grid
                // width in, on the top row of the sheet.
                this.rectangle.X = (int)offsetPos.X * (int)Globe.gGridSize;
                this.rectangle.Y = (int)offsetPos.Y * (int)Globe.gGridSize;

                if (m_AttackImageType != null)
                {
                    float DrawDepth = 0.2f;
                    if (this.m_CritterToDisplay == 0)
                    {
                        // The timer starts at 1.3 s. Its Seconds part is 1 for the first 0.3 s,
                        // which draws the mirrored image, and 0 for the last second, which draws
                        // the plain one.
                        if (this.m_DisplayAttackImageTimer.Seconds % 2 == 0)
                        {
                            theSpriteBatch.Draw(CritterHolder.GetAttackTextureSheet(), new Vector2(Globe.TopLeft.X, Globe.TopLeft.Y + 30 / Globe.gRatio), rectangle, Color.Wheat, 0.0f, new Vector2(0.0f, 0.0f), new Vector2(4 / Globe.gRatio, 4 / Globe.gRatio), SpriteEffects.None, DrawDepth);
                        }
                        else
                        {
                            theSpriteBatch.Draw(CritterHolder.GetAttackTextureSheet(), new Vector2(Globe.TopLeft.X, Globe.TopLeft.Y + 30 / Globe.gRatio), rectangle, Color.Wheat, 0.0f, new Vector2(0.0f, 0.0f), new Vector2(4 / Globe.gRatio, 4 / Globe.gRatio), SpriteEffects.FlipHorizontally, DrawDepth);
                        }
                    }
                    else
                    {
                        // Seconds is 0 or 1 within the 1.3 s display, so % 4 gives the same
                        // mirrored-then-plain sequence as % 2 above.
                        if (this.m_DisplayAttackImageTimer.Seconds % 4 == 0)
                        {
                            theSpriteBatch.Draw(CritterHolder.GetAttackTextureSheet(), new Vector2(Globe.TopRight.X, Globe.TopRight.Y + 30 / Globe.gRatio), rectangle, Color.Wheat, 0.0f, new Vector2(0.0f, 0.0f), new Vector2(4 / Globe.gRatio, 4 / Globe.gRatio), SpriteEffects.None, DrawDepth);
                        }
                        else
                        {
                            theSpriteBatch.Draw(CritterHolder.GetAttackTextureSheet(), new Vector2(Globe.TopRight.X, Globe.TopRight.Y + 30 / Globe.gRatio), rectangle, Color.Wheat, 0.0f, new Vector2(0.0f, 0.0f), new Vector2(4 / Globe.gRatio, 4 / Globe.gRatio), SpriteEffects.FlipHorizontally, DrawDepth);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds m_PlayerAttacks and m_PlayerAttackCount from the critter on every call, then
        /// draws the attacks in a row below the options, with the highlighted one in yellow.
        /// SelectAttack and PlayerCritterAttack read these fields, so they match the last frame
        /// that drew this row.
        /// </summary>
        protected void DrawCritterAttacks(SpriteBatch theSpriteBatch, CCritter critter)
        {
            int AtkCounter = 0;
            m_PlayerAttackCount = 0;
            foreach (var item in critter.CurrentAttacks)
            {
                if (item != null)
                {
                    // Each attack keeps its slot index from CurrentAttacks, while the count
                    // includes only the non-null ones.
                    m_PlayerAttacks[AtkCounter] = item;
                    m_PlayerAttackCount++;
                }
                AtkCounter++;
            }

            for (int i = 0; i < m_PlayerAttackCount; i++)
            {
                if (i == m_CurrentSubOption)
                {
                    // x is the left edge plus spacing × index plus the name length in pixels. At
                    // index 2 with a gRatio of 1 that is 300 plus the length past BottomLeft.X,
                    // and the row sits m_Ofset.Y below the options.
                    theSpriteBatch.DrawString(Globe.gFont, m_PlayerAttacks[i].AttackName, new Vector2(Globe.BottomLeft.X + m_Ofset.X * i + m_PlayerAttacks[i].AttackName.Length, Globe.BottomLeft.Y + m_Ofset.Y), Color.Yellow, 0.0f, new Vector2(0.0f, 0.0f), this.m_StringSize / Globe.gRatio, SpriteEffects.None, 0.1f);
                }
                else
                {
                    if (m_PlayerAttacks[i] != null)
                    {
                        theSpriteBatch.DrawString(Globe.gFont, m_PlayerAttacks[i].AttackName, new Vector2(Globe.BottomLeft.X + m_Ofset.X * i + m_PlayerAttacks[i].AttackName.Length, Globe.BottomLeft.Y + m_Ofset.Y), Color.White, 0.0f, new Vector2(0.0f, 0.0f), this.m_StringSize / Globe.gRatio, SpriteEffects.None, 0.1f);
                    }
                }
            }



        }
        /// <summary>
        /// Draws the non-null options in a row along the bottom left, with m_OptionSelected in
        /// yellow. i counts only drawn entries, so null slots leave no gap and the positions line
        /// up with SelectOption's indices.
        /// </summary>
        protected void DrawCombatOptions(SpriteBatch theSpriteBatch)
        {
            int i = 0;
            foreach (string str in m_Options)
            {

                if (str != null)
                {
                    if (i == m_OptionSelected)
                    {
                        theSpriteBatch.DrawString(Globe.gFont, str, new Vector2(Globe.BottomLeft.X + m_Ofset.X * i + str.Length, Globe.BottomLeft.Y), Color.Yellow, 0.0f, new Vector2(0.0f, 0.0f), this.m_StringSize / Globe.gRatio, SpriteEffects.None, 0.1f);
                    }
                    else
                    {

                        theSpriteBatch.DrawString(Globe.gFont, str, new Vector2(Globe.BottomLeft.X + m_Ofset.X * i + str.Length, Globe.BottomLeft.Y), Color.White, 0.0f, new Vector2(0.0f, 0.0f), this.m_StringSize / Globe.gRatio, SpriteEffects.None, 0.1f);
                    }
                    i++;


                }
            }
        }

        /// <summary>
        /// Draws both critters' panels, then the options row unless the game is waiting, then the
        /// background centred on Globe.gFocalPoint, and finally the attack row while on the Attack
        /// menu during the player's turn. Which item ends up on top depends on the layer depths and
        /// on the sprite batch's sort mode.
        /// </summary>
        public virtual void Draw(SpriteBatch theSpriteBatch)
        {
            // player critter info

            DrawCritterDetails(theSpriteBatch, m_PlayerCritter, 0);



            DrawCritterDetails(theSpriteBatch, m_HostileCritters[m_CurrentHostileCritter], 1);

            if (!Globe.gWaiting)
            {
                DrawCombatOptions(theSpriteBatch);
            }

            // Centring example: an 800-pixel-wide background with a focal X of 400 is drawn from X
            // 0.
            theSpriteBatch.Draw(m_FightBG, new Vector2((Globe.gFocalPoint.X - m_FightBG.Width / 2), (Globe.gFocalPoint.Y - m_FightBG.Height / 2)), Color.White);

            switch (m_CurrentOption)
            {
                case eOptions.Attack:

                    // Hiding the row on the hostile's turn also stops m_PlayerAttacks from being
                    // refreshed during that turn.
                    if (m_PlayerTurn && !Globe.gWaiting)
                    {
                        DrawCritterAttacks(theSpriteBatch, m_PlayerCritter);
                    }

                    break;
            }
        }
    }
}
