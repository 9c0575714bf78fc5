/*
 * Serializable response identifiers numbered 0 to 32. Most conditions come in pairs in which the
 * _ND name is one lower than its partner, but IS_RQ_FUTURE_ISSUE (19) and IS_RQ_FUTURE_ISSUE_ND
 * (20) are in the reverse order. INFO_NOT_AVAIL, IS_IN_DISTRIBUTED_STATUS, FAILED_MOD10,
 * NOT_10_DIGITS and SUCCESS have no partner, so pairs cannot be mapped by adding or subtracting
 * one without checking.
 */
using System;

namespace UOClientLib
{
    [Serializable]
    public enum HcvResponseId
    {
        INFO_NOT_AVAIL = 0,
        LOST_STATE_ND = 1,
        LOST_STATE = 2,
        DAMAGED_STATE_ND = 3,
        DAMAGED_STATE = 4,
        IS_VOID_NEVER_ISS_ND = 5,
        IS_VOID_NEVER_ISS = 6,
        IS_CANCELLED_OR_VOIDED_ND = 7,
        IS_CANCELLED_OR_VOIDED = 8,
        IS_STOLEN_ND = 9,
        IS_STOLEN = 10,
        INVALID_VERSION_CODE_ND = 11,
        INVALID_VERSION_CODE = 12,
        RETURNED_MAIL_ND = 13,
        RETURNED_MAIL = 14,
        IS_THC_ND = 15,
        IS_THC = 16,
        IS_RQ_HAS_EXPIRED_ND = 17,
        IS_RQ_HAS_EXPIRED = 18,
        IS_RQ_FUTURE_ISSUE = 19,
        IS_RQ_FUTURE_ISSUE_ND = 20,
        HAS_NOTICE_ND = 21,
        HAS_NOTICE = 22,
        IS_ON_ACTIVE_ROSTER_ND = 23,
        IS_ON_ACTIVE_ROSTER = 24,
        NOT_ON_ACTIVE_ROSTER_ND = 25,
        NOT_ON_ACTIVE_ROSTER = 26,
        IS_NOT_ELIGIBLE_ND = 27,
        IS_NOT_ELIGIBLE = 28,
        IS_IN_DISTRIBUTED_STATUS = 29,
        FAILED_MOD10 = 30,
        NOT_10_DIGITS = 31,
        SUCCESS = 32
    }
}
