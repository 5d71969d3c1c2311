/*
 * Names AI states as integers counting up from kNone = 0, with kUnknown fixed apart at 999.
 */
using UnityEngine;
using Battle;

namespace Games {
    public enum AI_STATE {
        kNone = 0,
        kBegin,
        kHunting,
        kAttacking,
        kPreparing,
        kPerforming,
        kReposition,
        kMesmerizing,
        kBuffImpacting,
        kBuffRecoverHP,
        kDealDamage,
        kThinking,
        KPerformAILogicEnd,

        kEnd,
        kUnknown = 999,
    }
}
