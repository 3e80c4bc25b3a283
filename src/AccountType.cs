/*
 * Lists account kinds with fixed integer values; the numbered TYPE entries run 11 to 20, so values
 * 7 to 10 are unassigned.
 */
using UnityEngine;

public enum AccountType
{
    ANONYMOUS   = 0,
    REGISTERED  = 1,
    SINA_WEIBO  = 2,
    QQ          = 3,
    QQ_WEIBO    = 4,
    ND91        = 5,
    WEIXIN      = 6,
    TYPE1       = 11,
    TYPE2       = 12,
    TYPE3       = 13,
    TYPE4       = 14,
    TYPE5       = 15,
    TYPE6       = 16,
    TYPE7       = 17,
    TYPE8       = 18,
    TYPE9       = 19,
    TYPE10      = 20,
}
