/*
 * Holds the custom oracle sub-behaviour, action and conversation IDs, which RegisterValues creates
 * together and UnregisterValues releases. The static isReg flag turns either call into a no-op
 * when the values are already in the requested state, so a repeated init or disable does not act
 * twice. Each value is created with register set to true. All but Doll_BroadcastMisc are named
 * after their field through nameof, so renaming a field changes its registered name. Before
 * RegisterValues runs, these fields are null.
 */
using System;

namespace TheDoll;

public class IWEnums
{
    /// <summary>
    /// True from a RegisterValues call until the next UnregisterValues. It is the only guard
    /// against registering twice.
    /// </summary>
    public static bool isReg;
    public static SSOracleBehavior.SubBehavior.SubBehavID MeetDoll;
    public static SSOracleBehavior.Action MeetDoll_Init;
    public static SSOracleBehavior.Action MeetDoll_Talking;
    public static Conversation.ID Pebbles_Doll;
    public static Conversation.ID Doll_CC;
    public static Conversation.ID Doll_SI_west;
    public static Conversation.ID Doll_SI_top;
    public static Conversation.ID Doll_LF_west;
    public static Conversation.ID Doll_LF_bottom;
    public static Conversation.ID Doll_HI;
    public static Conversation.ID Doll_SH;
    public static Conversation.ID Doll_DS;
    public static Conversation.ID Doll_SB_filtration;
    public static Conversation.ID Doll_SB_ravine;
    public static Conversation.ID Doll_GW;
    public static Conversation.ID Doll_SL_bridge;
    public static Conversation.ID Doll_SU;
    public static Conversation.ID Doll_UW;
    public static Conversation.ID Doll_SL_chimney;
    public static Conversation.ID Doll_SU_filt;
    public static Conversation.ID Doll_SI_chat3;
    public static Conversation.ID Doll_SI_chat4;
    public static Conversation.ID Doll_SI_chat5;
    public static Conversation.ID Doll_LC;
    public static Conversation.ID Doll_OE;
    public static Conversation.ID Doll_LC_second;
    public static Conversation.ID Doll_VS;
    public static Conversation.ID Doll_Misc;
    public static Conversation.ID Doll_BroadcastMisc;

    public static void RegisterValues()
    {
        if (!isReg)
        {
            // Values are created in this order, not in field declaration order. nameof ties each
            // registered name to its field name.
            MeetDoll = new SSOracleBehavior.SubBehavior.SubBehavID(nameof(MeetDoll), true);
            MeetDoll_Init = new SSOracleBehavior.Action(nameof(MeetDoll_Init), true);
            MeetDoll_Talking = new SSOracleBehavior.Action(nameof(MeetDoll_Talking), true);
            Pebbles_Doll = new Conversation.ID(nameof(Pebbles_Doll), true);
            Doll_CC = new Conversation.ID(nameof(Doll_CC), true);
            Doll_DS = new Conversation.ID(nameof(Doll_DS), true);
            Doll_GW = new Conversation.ID(nameof(Doll_GW), true);
            Doll_HI = new Conversation.ID(nameof(Doll_HI), true);
            Doll_LC = new Conversation.ID(nameof(Doll_LC), true);
            Doll_LC_second = new Conversation.ID(nameof(Doll_LC_second), true);
            Doll_LF_bottom = new Conversation.ID(nameof(Doll_LF_bottom), true);
            Doll_LF_west = new Conversation.ID(nameof(Doll_LF_west), true);
            Doll_OE = new Conversation.ID(nameof(Doll_OE), true);
            Doll_SB_filtration = new Conversation.ID(nameof(Doll_SB_filtration), true);
            Doll_SB_ravine = new Conversation.ID(nameof(Doll_SB_ravine), true);
            Doll_SH = new Conversation.ID(nameof(Doll_SH), true);
            Doll_SI_chat3 = new Conversation.ID(nameof(Doll_SI_chat3), true);
            Doll_SI_chat4 = new Conversation.ID(nameof(Doll_SI_chat4), true);
            Doll_SI_chat5 = new Conversation.ID(nameof(Doll_SI_chat5), true);
            Doll_SI_top = new Conversation.ID(nameof(Doll_SI_top), true);
            Doll_SI_west = new Conversation.ID(nameof(Doll_SI_west), true);
            Doll_SL_bridge = new Conversation.ID(nameof(Doll_SL_bridge), true);
            Doll_SL_chimney = new Conversation.ID(nameof(Doll_SL_chimney), true);
            Doll_SU = new Conversation.ID(nameof(Doll_SU), true);
            Doll_SU_filt = new Conversation.ID(nameof(Doll_SU_filt), true);
            Doll_UW = new Conversation.ID(nameof(Doll_UW), true);
            Doll_VS = new Conversation.ID(nameof(Doll_VS), true);
            Doll_Misc = new Conversation.ID(nameof(Doll_Misc), true);
            // Registered under "BroadcastMisc" rather than its field name, so any lookup by name
            // has to use that string.
            Doll_BroadcastMisc = new Conversation.ID("BroadcastMisc", true);

            isReg = true;
        }
    }
    public static void UnregisterValues()
    {
        if (isReg)
        {
            // The null-conditional calls skip any field that was never assigned.
            MeetDoll?.Unregister();
            MeetDoll_Init?.Unregister();
            MeetDoll_Talking?.Unregister();
            Pebbles_Doll?.Unregister();
            Doll_CC?.Unregister();
            Doll_DS?.Unregister();
            Doll_GW?.Unregister();
            Doll_HI?.Unregister();
            Doll_LC?.Unregister();
            Doll_LC_second?.Unregister();
            Doll_LF_bottom?.Unregister();
            Doll_LF_west?.Unregister();
            Doll_OE?.Unregister();
            Doll_SB_filtration?.Unregister();
            Doll_SB_ravine?.Unregister();
            Doll_SH?.Unregister();
            Doll_SI_chat3?.Unregister();
            Doll_SI_chat4?.Unregister();
            Doll_SI_chat5?.Unregister();
            Doll_SI_top?.Unregister();
            Doll_SI_west?.Unregister();
            Doll_SL_bridge?.Unregister();
            Doll_SL_chimney?.Unregister();
            Doll_SU?.Unregister();
            Doll_SU_filt?.Unregister();
            Doll_UW?.Unregister();
            Doll_VS?.Unregister();
            Doll_Misc?.Unregister();
            Doll_BroadcastMisc?.Unregister();

            // Clearing the flag lets a later RegisterValues call create fresh values. Until then
            // the fields still hold the released objects.
            isReg = false;
        }
    }
}
