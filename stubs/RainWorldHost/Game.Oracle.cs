// Stand-in for the game's assembly (Rain World Downpour, Assembly-CSharp): conversations and the Five Pebbles
// oracle behaviour with its sub-behaviours. Plain objects: the oracle's own lines and moves are not here.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a conversation as a queue of dialogue events, and SSOracleBehavior owns it: each frame it
/// steps the current sub-behaviour, raises inActionCounter and steps any conversation.
/// InitateConversation reaches the first camera's HUD through oracle.room, so the oracle must be in
/// a room of a running game.
/// </summary>
public class Conversation
{
    public interface IOwnAConversation
    {
        RainWorld rainWorld { get; }
        string ReplaceParts(string s);
        void SpecialEvent(string eventName);
    }

    public class ID : ExtEnum<ID>
    {
        public ID(string value, bool register = false) : base(value, register) { }
        public static readonly ID None = new ID("None", true);
    }

    public abstract class DialogueEvent
    {
        public Conversation owner;
        public int initialWait;
        protected DialogueEvent(Conversation owner, int initialWait) { this.owner = owner; this.initialWait = initialWait; }
        public virtual void Activate() { }
    }

    public class TextEvent : DialogueEvent
    {
        public string text;
        public int textLinger;
        public TextEvent(Conversation owner, int initialWait, string text, int textLinger) : base(owner, initialWait) { this.text = text; this.textLinger = textLinger; }
        public override void Activate() => owner.dialogBox.NewMessage(owner.interfaceOwner.ReplaceParts(text), textLinger);
    }

    public class WaitEvent : DialogueEvent
    {
        public WaitEvent(Conversation owner, int initialWait) : base(owner, initialWait) { }
    }

    public IOwnAConversation interfaceOwner;
    public ID id;
    public HUD.DialogBox dialogBox;
    public List<DialogueEvent> events = new List<DialogueEvent>();
    public SlugcatStats.Name currentSaveFile;
    public bool slatedForDeletion;

    public Conversation(IOwnAConversation interfaceOwner, ID id, HUD.DialogBox dialogBox) { this.interfaceOwner = interfaceOwner; this.id = id; this.dialogBox = dialogBox; }

    protected virtual void AddEvents() { }

    public string Translate(string s) => interfaceOwner.rainWorld.inGameTranslator.Translate(s);

    /// <summary>One step: the next event is shown; with none left the conversation ends.</summary>
    public void Update()
    {
        // One event fires per call, and initialWait and textLinger do not delay it here; the
        // game's conversation holds each event for its wait before moving on.
        if (events.Count == 0) { slatedForDeletion = true; return; }
        events[0].Activate();
        events.RemoveAt(0);
    }
}

public class Oracle : PhysicalObject
{
    public bool marbleOrbiting;
    public Oracle(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject) { }
}

public class SSOracleBehavior : Conversation.IOwnAConversation
{
    public class Action : ExtEnum<Action>
    {
        public Action(string value, bool register = false) : base(value, register) { }
        public static readonly Action General_Idle = new Action("General_Idle", true);
    }

    public class MovementBehavior : ExtEnum<MovementBehavior>
    {
        public MovementBehavior(string value, bool register = false) : base(value, register) { }
        public static readonly MovementBehavior Idle = new MovementBehavior("Idle", true);
        public static readonly MovementBehavior KeepDistance = new MovementBehavior("KeepDistance", true);
        public static readonly MovementBehavior Talk = new MovementBehavior("Talk", true);
    }

    public class SubBehavior
    {
        public class SubBehavID : ExtEnum<SubBehavID>
        {
            public SubBehavID(string value, bool register = false) : base(value, register) { }
            public static readonly SubBehavID General = new SubBehavID("General", true);
        }

        public SSOracleBehavior owner;
        public SubBehavID ID;
        public SubBehavior(SSOracleBehavior owner, SubBehavID ID) { this.owner = owner; this.ID = ID; }

        public Oracle oracle => owner.oracle;
        public Player player => owner.player;
        public int inActionCounter => owner.inActionCounter;
        public virtual bool CurrentlyCommunicating => false;
        public virtual void Update() { }
        public virtual void NewAction(Action oldAction, Action newAction) { }
        public virtual void Deactivate() { }
    }

    public class TalkBehavior : SubBehavior
    {
        public TalkBehavior(SSOracleBehavior owner, SubBehavID ID) : base(owner, ID) { }
    }

    public class ConversationBehavior : TalkBehavior
    {
        public Conversation.ID convoID;
        public ConversationBehavior(SSOracleBehavior owner, SubBehavID ID, Conversation.ID convoID) : base(owner, ID) { this.convoID = convoID; }
    }

    public class PebblesConversation : Conversation
    {
        public SSOracleBehavior owner;
        public ConversationBehavior convBehav;

        public PebblesConversation(SSOracleBehavior owner, ConversationBehavior convBehav, ID id, HUD.DialogBox dialogBox) : base(owner, id, dialogBox)
        {
            this.owner = owner;
            this.convBehav = convBehav;
            AddEvents();
        }

        protected override void AddEvents() => On.SSOracleBehavior.PebblesConversation.Wrap_AddEvents(self => { })(this);
    }

    public Oracle oracle;
    public Player player;
    public Action action = Action.General_Idle;
    public Action afterGiveMarkAction;
    public MovementBehavior movementBehavior = MovementBehavior.Idle;
    public SubBehavior currSubBehavior;
    public List<SubBehavior> allSubBehaviors = new List<SubBehavior>();
    public int inActionCounter;
    public DataPearl inspectPearl;
    public PebblesConversation conversation;
    public bool shortcutsLocked, ssMusicOff;

    public SSOracleBehavior(Oracle oracle)
    {
        this.oracle = oracle;
        currSubBehavior = new SubBehavior(this, SubBehavior.SubBehavID.General);
        allSubBehaviors.Add(currSubBehavior);
    }

    public RainWorld rainWorld => oracle.room.game.rainWorld;
    public string ReplaceParts(string s) => s;
    public void SpecialEvent(string eventName) { }

    /// <summary>One frame: the sub-behaviour, then the counter, then the conversation.</summary>
    public void Update(bool eu)
    {
        currSubBehavior.Update();
        inActionCounter++;
        conversation?.Update();
    }

    public void SeePlayer() => On.SSOracleBehavior.Wrap_SeePlayer(self => self.NewAction(Action.General_Idle))(this);

    public void NewAction(Action nextAction) => On.SSOracleBehavior.Wrap_NewAction((self, next) =>
    {
        self.inActionCounter = 0;
        self.action = next;
    })(this, nextAction);

    public void InitateConversation(Conversation.ID convoId, ConversationBehavior convBehav)
    {
        HUD.HUD hud = oracle.room.game.cameras[0].hud;
        conversation = new PebblesConversation(this, convBehav, convoId, hud.dialogBox ?? hud.InitDialogBox());
    }

    public void TurnOffSSMusic(bool abruptEnd) => ssMusicOff = true;
    public void LockShortcuts() => shortcutsLocked = true;
    public void UnlockShortcuts() => shortcutsLocked = false;
}

public class SSSleepoverBehavior : SSOracleBehavior.ConversationBehavior
{
    public SSSleepoverBehavior(SSOracleBehavior owner) : base(owner, MoreSlugcats.MoreSlugcatsEnums.SSOracleBehaviorSubBehavID.SlumberParty, Conversation.ID.None) { }
}
