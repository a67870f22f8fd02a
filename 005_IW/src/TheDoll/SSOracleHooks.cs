/*
 * Replaces the oracle behaviour in story sessions played as Plugin.IWName. Hook registers three
 * handlers. Seeing the player starts the MeetDoll_Init action; the NewAction handler maps the doll
 * actions onto the SSOracleMeetDoll sub-behaviour and switches to it; the AddEvents handler fills
 * the Pebbles_Doll conversation. SSOracleMeetDoll keeps the player in the room until the first
 * conversation ends, then counts it in SSaiConversationsHad. That count decides between the long
 * first-meeting dialogue and a single repeat line on later visits. Other characters and other
 * conversation IDs fall through to the original methods.
 */
using UnityEngine;
using static SSOracleBehavior;

namespace TheDoll
{
    public class SSOracleHooks
    {
        public SSOracleHooks() { }

        /// <summary>
        /// Call once; each call adds all three handlers again.
        /// </summary>
        public void Hook()
        {
            On.SSOracleBehavior.SeePlayer += SSOracleBehavior_SeePlayer;
            On.SSOracleBehavior.NewAction += SSOracleBehavior_NewAction;
            On.SSOracleBehavior.PebblesConversation.AddEvents += PebblesConversation_AddEvents;
        }

        /// <summary>
        /// Only the Pebbles_Doll ID is handled here, and orig is then skipped entirely, so the
        /// events list holds only what this method adds. If the oracle has no room, the
        /// conversation gets no events at all.
        /// </summary>
        private void PebblesConversation_AddEvents(On.SSOracleBehavior.PebblesConversation.orig_AddEvents orig, SSOracleBehavior.PebblesConversation self)
        {
            if (self.id == IWEnums.Pebbles_Doll)
            {
                if (self.owner.oracle.room != null)
                {
                    // A count of zero means the first meeting, so the long scripted dialogue is
                    // queued. The trailing number of each TextEvent grows with line length, from
                    // 20 for short lines to 80 for the longest. WaitEvents add pauses between
                    // topics.
                    if (self.owner.oracle.room.game.GetStorySession.saveState.miscWorldSaveData.SSaiConversationsHad == 0)
                    {
                        self.events.Add(new Conversation.TextEvent(self, 0, self.Translate(". . ."), 20));
                        self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("This is...unbelievable."), 20));
                        self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("Despite your vivid appearance, obviously you are not the same being as us."), 40));
                        self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("Sorry for my cutting to the chase. Who is your creator,<LINE>and what's the intention of your journey?"), 60));
                        self.events.Add(new Conversation.WaitEvent(self, 80));
                        self.events.Add(new Conversation.TextEvent(self, 0, self.Translate(". . ."), 20));
                        self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("I see. Not surprising that you chose an advanced non-vocal mean of communication."), 40));
                        self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("I have to admit that you are an incredible creation, but your offensive behavior is unignorable.<LINE>I have been aware of your existence ever since receiving the recent break-in record<LINE>from the frontier gate of my territory."), 80));
                        self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("I'm occupied with a vital experiment, which is probably the only known method of releasing us from endless cycles.<LINE>So I need to avoid as much of unnecessary disruption as possible. I hope you could understand."), 80));
                        self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("I hope you wouldn't be another one pushing me into the nadir."), 40));
                        self.events.Add(new Conversation.WaitEvent(self, 40));
                        self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("From the glimpses I've been shown of your journey so far, it's apperent<LINE>you have an enthusiasm of pearl analysis and intense conflicts with scavengers."), 60));
                        self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("I recommend you have a visit to my roof structure, where you may discover some useful data.<LINE>Since breaking into those sealed gate seems to be a piece of cake to you, there's no need to<LINE>waste time resyncing your data to my structure."), 80));
                        self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("By the way, I would appreciate it if you could help wipe out the scavengers there,<LINE>since they have been causing progressive damage to my roof structures."), 60));
                        self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("I need to get back to work now. Whatever you have done, I respect you persistence to your work seeking the Triple Affirmations.<LINE>You are free to stay or ask for help as long as you wouldn't commit any severe obstructive behavior."), 80));
                        self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("Feel free to contact me whenever you find imformative pearls,<LINE>I would be willing to share my information on them."), 60));
                    }
                    else
                    {
                        // Any meeting after SSOracleMeetDoll.Update has raised the count gets only
                        // this one line.
                        self.events.Add(new Conversation.TextEvent(self, 0, self.Translate("I'm sorry, but I have no more valuable information for you currently."), 20));
                    }
                }
                else
                    return;
            }
            else
                orig(self);
        }

        private void SSOracleBehavior_NewAction(On.SSOracleBehavior.orig_NewAction orig, SSOracleBehavior self, SSOracleBehavior.Action nextAction)
        {
            // Only story sessions played as the IW character take this path; all others run the
            // original NewAction.
            if (self.oracle.room != null && self.oracle.room.game.GetStorySession.characterStats.name == Plugin.IWName)
            {
                // Asking for the current action again does nothing: inActionCounter is not reset
                // and the sub-behaviour is not told.
                if (nextAction == self.action)
                {
                    return;
                }
                // f is the sub-behaviour the new action belongs to. General means none of the
                // handled actions, and the current sub-behaviour stays in place. Example:
                // MeetDoll_Talking while MeetDoll is current gives f equal to its ID, so there is
                // no switch and only the counter and the action change.
                SubBehavior.SubBehavID f = SubBehavior.SubBehavID.General;
                if (nextAction == IWEnums.MeetDoll_Init || nextAction == IWEnums.MeetDoll_Talking)
                    f = IWEnums.MeetDoll;
                if (nextAction == MoreSlugcats.MoreSlugcatsEnums.SSOracleBehaviorAction.Pebbles_SlumberParty)
                    f = MoreSlugcats.MoreSlugcatsEnums.SSOracleBehaviorSubBehavID.SlumberParty;
                // The current sub-behaviour is told about the change before any switch, so the one
                // being left still sees its own transition.
                self.currSubBehavior.NewAction(self.action, nextAction);
                if (f != SubBehavior.SubBehavID.General && f != self.currSubBehavior.ID)
                {
                    SubBehavior subBehavior = null;
                    for (int i = 0; i < self.allSubBehaviors.Count; i++)
                    {
                        if (self.allSubBehaviors[i].ID == f)
                        {
                            subBehavior = self.allSubBehaviors[i];
                            break;
                        }
                    }
                    // With MSC active, both known IDs always get a fresh instance that is appended
                    // to allSubBehaviors. The search result above only stands when MSC is off and
                    // it found one.
                    if ((ModManager.MSC || subBehavior == null) && f == IWEnums.MeetDoll)
                        subBehavior = new SSOracleMeetDoll(self);
                    else if ((ModManager.MSC || subBehavior == null) && f == MoreSlugcats.MoreSlugcatsEnums.SSOracleBehaviorSubBehavID.SlumberParty)
                        subBehavior = new SSSleepoverBehavior(self);
                    self.allSubBehaviors.Add(subBehavior);
                    // Deactivate runs on the outgoing sub-behaviour. The log's "from" value is
                    // also that one's ID, because currSubBehavior is replaced only on the next
                    // line.
                    self.currSubBehavior.Deactivate();
                    Debug.Log("Switching subbehavior to: " + subBehavior.ID.ToString() + " from: " + self.currSubBehavior.ID.ToString());
                    self.currSubBehavior = subBehavior;
                }
                // The counter restarts at 0 on every real action change, so steps timed by
                // inActionCounter count from the start of the new action.
                self.inActionCounter = 0;
                self.action = nextAction;
            }
            else
                orig(self, nextAction);
        }

        private void SSOracleBehavior_SeePlayer(On.SSOracleBehavior.orig_SeePlayer orig, SSOracleBehavior self)
        {
            if (self.oracle.room.game.GetStorySession.characterStats.name == Plugin.IWName)
            {
                // For the IW character, the first sighting starts MeetDoll_Init, which the
                // NewAction handler routes to SSOracleMeetDoll.
                self.NewAction(IWEnums.MeetDoll_Init);
            }
            else
                orig(self);
        }
        /// <summary>
        /// Sub-behaviour for the doll meeting. It holds the player in the room, starts the
        /// Pebbles_Doll conversation and, once that ends, records it and releases the shortcuts.
        /// </summary>
        public class SSOracleMeetDoll : ConversationBehavior
        {
            private bool startedConversation;
            /// <summary>
            /// Own cached player, separate from the base class's player that Update checks first.
            /// </summary>
            private Player player;
            /// <summary>
            /// Set by Deactivate. Once true, Update only keeps the shortcuts unlocked and drops the
            /// conversation while a pearl is being inspected.
            /// </summary>
            private bool finishedFlag;
            private SSOracleBehavior self;

            /// <summary>
            /// Music is turned off as soon as the sub-behaviour is created, which the NewAction
            /// handler does when switching to MeetDoll.
            /// </summary>
            public SSOracleMeetDoll(SSOracleBehavior owner) : base(owner, IWEnums.MeetDoll, Conversation.ID.None)
            {
                owner.TurnOffSSMusic(true);
                self = owner;
            }

            public override bool CurrentlyCommunicating => false;

            /// <summary>
            /// Does not detach the sub-behaviour; it only unlocks shortcuts and sets finishedFlag.
            /// The NewAction handler also calls it when switching away.
            /// </summary>
            public override void Deactivate()
            {
                owner.UnlockShortcuts();
                finishedFlag = true;
            }

            /// <summary>
            /// Searches every physicalObjects layer for a data pearl whose type is not PebblesPearl
            /// and does not contain Misc. The break leaves only the inner loop, so a match in a
            /// later layer replaces an earlier one: the result is the first match in the last layer
            /// that has one. With no match, inspectPearl keeps its old value.
            /// </summary>
            public void GetInspectPearl()
            {
                for (int x = 0; x < self.oracle.room.physicalObjects.Length; x++)
                {
                    if (self.oracle.room.physicalObjects[x].Count > 0)
                    {
                        foreach (PhysicalObject item in self.oracle.room.physicalObjects[x])
                        {
                            if (item.abstractPhysicalObject.type.value == "DataPearl")
                            {
                                if ((item as DataPearl).AbstractPearl.type.value != "PebblesPearl" && !(item as DataPearl).AbstractPearl.type.value.Contains("Misc"))
                                {
                                    self.inspectPearl = item as DataPearl;
                                    break;
                                }
                            }

                        }
                    }
                }
            }

           

            public override void Update()
            {
                base.Update();
                // Nothing runs until the base class has a player.
                if (base.player == null) return;

                if (finishedFlag)
                {
                    owner.UnlockShortcuts();
                    if (self.inspectPearl != null)
                    {
                        self.conversation = null;
                    }
                }
                else
                {
                    
                    // Before the first conversation, the shortcuts stay locked and the marbles
                    // orbit, both reasserted each tick. On later visits Deactivate runs at once,
                    // yet the rest of this tick still runs.
                    if (oracle.room.game.GetStorySession.saveState.miscWorldSaveData.SSaiConversationsHad == 0)
                    {
                        owner.LockShortcuts();
                        oracle.marbleOrbiting = true;
                    }
                    else
                        Deactivate();

                    // The cached player is the session's first player, looked up only once.
                    if (player == null)
                    {
                        player = oracle.room.game.session.Players[0].realizedCreature as Player;
                    }
                    if (player.room == oracle.room)
                    {
                        // Clearing enteringShortCut every tick stops the player leaving through a
                        // shortcut while in the oracle's room.
                        player.enteringShortCut = null;
                        if (oracle.room.game.GetStorySession.saveState.miscWorldSaveData.SSaiConversationsHad == 0)
                        {
                            // First meeting: the oracle keeps its distance at counter 0. At 100 it
                            // moves to MeetDoll_Talking and opens the conversation, and
                            // startedConversation keeps it from being opened twice.
                            if (inActionCounter == 0)
                            {
                                owner.movementBehavior = SSOracleBehavior.MovementBehavior.KeepDistance;
                            }
                            if (inActionCounter == 100)
                            {
                                owner.NewAction(IWEnums.MeetDoll_Talking);
                                if (!startedConversation && inActionCounter == 100)
                                {
                                    owner.movementBehavior = SSOracleBehavior.MovementBehavior.Talk;
                                    owner.InitateConversation(IWEnums.Pebbles_Doll, this);
                                    startedConversation = true;
                                }
                            }
                        }
                        else
                        {
                            // Later visits: at counter 0 the repeat conversation starts and the
                            // sub-behaviour finishes in the same tick, with afterGiveMarkAction
                            // set to MeetDoll_Talking. Because finishedFlag is then true, later
                            // ticks take the finished branch.
                            if (inActionCounter == 0)
                            {
                                oracle.marbleOrbiting = false;
                                startedConversation = true;
                                finishedFlag = true;
                                owner.movementBehavior = SSOracleBehavior.MovementBehavior.KeepDistance;
                                owner.afterGiveMarkAction = IWEnums.MeetDoll_Talking;
                                owner.InitateConversation(IWEnums.Pebbles_Doll, this);
                                Deactivate();
                            }
                        }
                        // Once the started conversation is slated for deletion, the marbles stop
                        // and SSaiConversationsHad rises by one, so AddEvents and this Update take
                        // the repeat path next time. The sub-behaviour then finishes.
                        if (startedConversation && owner.conversation.slatedForDeletion)
                        {
                            oracle.marbleOrbiting = false;
                            oracle.room.game.GetStorySession.saveState.miscWorldSaveData.SSaiConversationsHad++;
                            Deactivate();
                        }
                    }
                }
            }
        }
    }
}
