/*
 * Bit flags for unit status effects; each member is a distinct power of two, so effects combine
 * with bitwise OR.
 */
using System;

namespace TrollsModel.Rules
{
    [Flags]
    public enum StatusEffectMask
    {
        None = 0,

        Freeze = 1,
        Shield = 2,
        Vulnerable = 4,

        DebuffDEPRECATED = 8,

        PoisonDEPRECATED = 16,

        LightningStroke = 32,
        Stun = 64,
        BuffImmune = 128,
        Untargetable = 256,
        Invisible = 512,
    }
}
