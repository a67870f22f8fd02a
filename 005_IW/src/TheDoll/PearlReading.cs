/*
 * Handles a data pearl while it sits in the player's stomach. Awake runs the per-call logic in
 * Reading_Init and then moves the icon anchor points to either side above the body. On the first
 * call with a pearl, its type is recorded in the death-persistent save list. Then either a
 * PearlReadConversation starts at once, or two ReadingIcons are spawned: left and right input pick
 * a reader and jump starts the reading. While the pearl stays, the conversation is updated on
 * every call. Once it leaves the stomach, the state is cleared, "Reading ended." is shown and the
 * icons fade and are destroyed.
 */
using CustomSaveTx;
using Music;
using System.Collections.Generic;
using UnityEngine;
using IW;
using static DataPearl.AbstractDataPearl;

namespace TheDoll
{
    public class PearlReading : Conversation.IOwnAConversation
    {
        /// <summary>
        /// The constructor does all the work: it shows messages for the "HI" pearl type only and
        /// does nothing for any other type.
        /// </summary>
        public class ReadingConv : UpdatableAndDeletable
        {
            private DataPearlType type;

            private string typeVal;

            private RoomCamera rCam;

            public ReadingConv(DataPearlType type, RoomCamera roomCamera)
            {
                this.type = type;
                rCam = roomCamera;
                SelectConv();
            }

            public void SelectConv()
            {
                if (type != null)
                {
                    ConvMessage();
                }
            }

            public void ConvMessage()
            {
                if (type != null)
                {
                    typeVal = type.value; 
                    if (typeVal == "HI")
                    {
                        HUD.DialogBox dialogBox = rCam.hud.InitDialogBox();
                        dialogBox.NewMessage("It's a production record from a mask factory called Side House. ", 20);
                        dialogBox.NewMessage("Second sentence.", 20);
                    }
                }
            }
        }

        public Player self;

        public DataPearlType type;

        /// <summary>
        /// Keys are DataPearlType.value strings, and "Misc2" shares the Doll_Misc conversation.
        /// StartReadingConversation falls back to Conversation.ID.None for any key not listed here.
        /// </summary>
        public Dictionary<string, Conversation.ID> selectConvId = new Dictionary<string, Conversation.ID>() { 
    { "HI", IWEnums.Doll_HI }, 
    { "CC", IWEnums.Doll_CC }, 
    { "SI_west", IWEnums.Doll_SI_west }, 
    { "SI_top", IWEnums.Doll_SI_top }, 
    { "LF_west", IWEnums.Doll_LF_west }, 
    { "LF_bottom", IWEnums.Doll_LF_bottom }, 
    { "SH", IWEnums.Doll_SH }, 
    { "DS", IWEnums.Doll_DS }, 
    { "SB_filtration", IWEnums.Doll_SB_filtration },
    { "SB_ravine", IWEnums.Doll_SB_ravine }, 
    { "GW", IWEnums.Doll_GW }, 
    { "SL_bridge", IWEnums.Doll_SL_bridge }, 
    { "SU", IWEnums.Doll_SU }, 
    { "UW", IWEnums.Doll_UW }, 
    { "SL_chimney", IWEnums.Doll_SL_chimney },
    { "SU_filt", IWEnums.Doll_SU_filt }, 
    { "SI_chat3", IWEnums.Doll_SI_chat3 }, 
    { "SI_chat4", IWEnums.Doll_SI_chat4 }, 
    { "SI_chat5", IWEnums.Doll_SI_chat5 }, 
    { "LC", IWEnums.Doll_LC }, 
    { "LC_second", IWEnums.Doll_LC_second }, 
    { "OE", IWEnums.Doll_OE }, 
    { "VS", IWEnums.Doll_VS }, 
    { "BroadcastMisc", IWEnums.Doll_BroadcastMisc }, 
    { "Misc", IWEnums.Doll_Misc }, 
    { "Misc2", IWEnums.Doll_Misc }, 
        };

        public bool added;

        public PearlReadConversation currentConversation;

        /// <summary>
        /// false means the player reads and true means pebbles reads. The field is static, so it is
        /// shared by every instance, and each constructor resets it.
        /// </summary>
        public static bool reader;

        public static AbstractPhysicalObject currentPearl;

        public static int pebblesAnnoyance;

        public ReadingIcon iwIcon;

        public ReadingIcon pebblesIcon;

        /// <summary>
        /// Set by Awake to 50 units to the left of and 25 above the main body chunk; IconPos2
        /// mirrors it on the right.
        /// </summary>
        public Vector2 IconPos1;

        public Vector2 IconPos2;

        public PearlReading(Player player)
        {
            self = player;
            reader = false;
            pebblesAnnoyance = 0;
        }

        public void Awake()
        {
            // Runs before the positions are recomputed, so icons placed or moved in this call use
            // the positions from the previous call.
            Reading_Init(self);
            IconPos1 = self.mainBodyChunk.pos + new Vector2(-50, 25);
            IconPos2 = self.mainBodyChunk.pos + new Vector2(50, 25);
        }

        /// <summary>
        /// Returns the text unchanged.
        /// </summary>
        public string ReplaceParts(string s)
        {
            return s;
        }

        public void SpecialEvent(string specialEvent)
        {
        }

        /// <summary>
        /// Requires the player to be in a room.
        /// </summary>
        public RainWorld rainWorld
        {
            get
            {
                return self.room.game.rainWorld;
            }
        }

        public string Translate(string s)
        {
            return self.room.game.rainWorld.inGameTranslator.Translate(s);
        }

        private void StartReadingConversation(DataPearlType pearlType, bool reader)
        {
            // Does nothing without a room.
            if (self.room == null) return;
            Conversation.ID convId = Conversation.ID.None;
            if (selectConvId.ContainsKey(pearlType.value))
            {
                convId = selectConvId[pearlType.value];
            }

            else
            {
                convId = Conversation.ID.None;
            }
            // Creates the first camera's dialog box if it is missing, because the conversation is
            // built around it.
            if (self.room.game.cameras[0].hud.dialogBox == null)
            {
                self.room.game.cameras[0].hud.InitDialogBox();
            }
            // Replaces any earlier conversation reference.
            currentConversation = new PearlReadConversation(convId, this, self.room.game.cameras[0].hud.dialogBox, pearlType, reader);
        }

        private void SelectReader(DataPearlType pearlType)
        {
            // Acts only while both icons exist and no conversation has started yet.
            if (iwIcon != null && pebblesIcon != null)
            {
                if (currentConversation == null)
                {
                    // The guards on reader mean the sound plays only when the choice actually
                    // changes: right picks pebbles and left picks the player.
                    if (self.input[0].x > 0 && !reader)
                    {
                        Debug.Log("[The Seeker]Let pebbles read?");
                        reader = true;
                        self.room.PlaySound(SoundID.MENU_Next_Slugcat, 0, 1, 1);
                    }

                    if (self.input[0].x < 0 && reader)
                    {
                        Debug.Log("[The Seeker]Let seeker read?");
                        reader = false;
                        self.room.PlaySound(SoundID.MENU_Next_Slugcat, 0, 1, 1);
                    }

                    // Jump is ignored while either icon is fading. Starting the reading fades both
                    // icons, and the chosen reader is passed on.
                    if (self.input[0].jmp&& !iwIcon.shallFade && !pebblesIcon.shallFade)
                    {
                        Debug.Log("[The Seeker]Reader is set, start reading.");
                        self.room.PlaySound(SoundID.MENU_Button_Standard_Button_Pressed, 0, 1, 1);
                        iwIcon.shallFade = true;
                        pebblesIcon.shallFade = true;
                        StartReadingConversation(pearlType, reader);
                    }
                }
            }
        }

        private void IconUpdate()
        {
            if (iwIcon != null && pebblesIcon != null)
            {
                iwIcon.setPos = IconPos1;
                pebblesIcon.setPos = IconPos2;
            }
        }

        private void Reading_Init(Player self)
        {
            // Returns early for a missing player or room, a dead player or an arena session.
            if (self == null || self.room == null) return;
            if (self.dead)
            {
                return;
            }
            if (self.room.game.IsArenaSession)
            {
                return;
            }

            if (self.objectInStomach != null && self.objectInStomach.type == AbstractPhysicalObject.AbstractObjectType.DataPearl)
            {
                IconUpdate();

                // added latches for as long as the pearl stays swallowed, so recording and logging
                // happen once per swallow.
                if (!added)
                {
                    added = true;
                    type = (self.objectInStomach as DataPearl.AbstractDataPearl).dataPearlType;
                    currentPearl = self.objectInStomach;
                    // A null pearlList counts as unread and is made before the Add. Misc pearls
                    // are never recorded, so they always count as new.
                    if ((DeathPersistentSaveDataRx.GetTreatmentOfType<PearlReadSession>().pearlList == null || !DeathPersistentSaveDataRx.GetTreatmentOfType<PearlReadSession>().pearlList.Contains(type)) && type.value != "Misc" && type.value != "Misc2")
                    {
                        Debug.Log("[The Seeker] New Pearl Record:" + type.value);
                        (DeathPersistentSaveDataRx.GetTreatmentOfType<PearlReadSession>().pearlList ??= new List<DataPearlType>()).Add(type);
                    }

                    else
                    {
                        Debug.Log("[The Seeker] Already read this pearl:" + type.value);
                    }
                }
            }

            else
            {
                // Runs on every call without a pearl, but the message is only shown and added only
                // cleared when a pearl had been registered.
                currentConversation = null;
                type = null;
                if (added) //珍珠读取 
                {
                    HUD.DialogBox dialogBox = self.room.game.cameras[0].hud.InitDialogBox();
                    // Interrupt replaces whatever the dialog box was showing.
                    dialogBox.Interrupt(Translate("Reading ended."), 0);
                    added = false;
                }
            }

            if (type != null)
            {
                if (currentConversation == null)
                {
                    // Starts the reading at once, with the player as reader, when no conversation
                    // with the SS AI has been had yet or the campaign is not IW's. Otherwise the
                    // reader is chosen through the icons.
                    if (self.room.game.GetStorySession.saveState.miscWorldSaveData.SSaiConversationsHad == 0 || self.room.game.GetStorySession.saveStateNumber != Plugin.IWName)
                    {
                        StartReadingConversation(type, false);
                    }

                    else
                    {
                        // Icons are created lazily and added to the room, one on each side of the
                        // player.
                        if (iwIcon == null)
                        {
                            iwIcon = new ReadingIcon(IconPos1, false);
                            iwIcon.shallFade = false;
                            iwIcon.slatedForDeletetion = false;
                            self.room.AddObject(iwIcon);
                        }
                        if (pebblesIcon == null)
                        {
                            pebblesIcon = new ReadingIcon(IconPos2, true);
                            pebblesIcon.shallFade = false;
                            pebblesIcon.slatedForDeletetion = false;
                            self.room.AddObject(pebblesIcon);
                        }
                        // Only iwIcon's state is checked, and both icons are faded on a deleted
                        // icon or a room change. They are destroyed and nulled only once slated
                        // for deletion, so the next call makes new ones.
                        if (iwIcon.slatedForDeletetion || iwIcon.room != self.room)
                        {
                            iwIcon.shallFade = true;
                            pebblesIcon.shallFade = true;
                            if (iwIcon.slatedForDeletetion)
                            {
                                Debug.Log("[The Seeker]Destroying icons");
                                iwIcon.Destroy();
                                pebblesIcon.Destroy();
                                pebblesIcon = null;
                                iwIcon = null;
                            }
                        }
                        SelectReader(type);
                    }
                }

                // Also runs in the same call that started the conversation.
                if (currentConversation != null)
                {
                    currentConversation.Update();
                }
            }

            else
            {
                if (iwIcon != null)
                {
                    // pebblesIcon is always created and cleared together with iwIcon, so it is
                    // non-null here too.
                    iwIcon.shallFade = true;
                    pebblesIcon.shallFade = true;
                    if (iwIcon.slatedForDeletetion)
                    {
                        Debug.Log("[The Seeker]Destroying icons");
                        iwIcon.Destroy();
                        pebblesIcon.Destroy();
                        pebblesIcon = null;
                        iwIcon = null;
                    }
                }
            }
        }

        /// <summary>
        /// Built by StartReadingConversation; it needs a story session because it reads the save
        /// slot name.
        /// </summary>
        public class PearlReadConversation : Conversation
        {
            public PearlReading readingBehavior;

            public DataPearlType type;

            public Conversation.ID id = Conversation.ID.None;

            public bool IsPebblesReader;

            public SlugcatStats.Name ArtyState = MoreSlugcats.MoreSlugcatsEnums.SlugcatStatsName.Artificer;

            public PearlReadConversation(Conversation.ID id, PearlReading pearlReading, HUD.DialogBox dialogBox, DataPearlType dataPearl, bool reader)
              : base(pearlReading, id, dialogBox)
            {
                readingBehavior = pearlReading;
                this.id = id;
                type = dataPearl;
                // Takes the save slot from the story session, so this fails outside story mode.
                currentSaveFile = pearlReading.self.room.game.GetStorySession.saveStateNumber;
                IsPebblesReader = reader;
                // Runs last, after type, id and IsPebblesReader are set.
                AddEvents();
            }

            private string Translate(string s)
            {
                return readingBehavior.Translate(s);
            }

            public void SpecialConv()
            {
            }
        }
    }
}
