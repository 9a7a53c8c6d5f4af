/*
 * Analytics event tags, each stored as a fixed unsigned number. Related events share a numeric
 * range, for example the session events 0x65 to 0x68 and the build events 0xc9 to 0xcb.
 */
using System;

[Serializable]
public enum AnalyticsTag : uint
{
    NONE = 0,
    STUCK = 0x0b,
    VOTE_REQUEST = 12,
    VOTE_FOLLOW = 13,
    LOADING_BEGIN = 14,
    LOADING_END = 15,
    SESSION_BEGIN = 0x65,
    SESSION_END = 0x66,
    SESSION_PAUSED = 0x67,
    SESSION_CONTINUE = 0x68,
    BUILD_START = 0xc9,
    BUILD_COMPLETE = 0xca,
    BUILD_SALE = 0xcb,
    LEVELUP = 0x12d,
    RENAMED = 0x12e,
    STORAGE_UP = 0x12f,
    DONATE = 0x130,
    TUTORIAL_STAGE_BEGIN = 0x191,
    TUTORIAL_STAGE_END = 0x192,
    QUEST_BEGIN = 0x193,
    QUEST_END = 0x194,
    CITIZEN_OFFER = 0x195,
    ORDER_DONE = 0x196,
    ORDER_CANCEL = 0x197,
    REPAIRED = 0x1fc
}
