/*
 * Enumerations for media kind, display ad format and request server, each ending in an unknown or
 * undefined fallback member.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;

namespace CrossPromotion
{
    public enum MediaType
    {
        media_video,
        media_image,
        media_unknown
    }


    public enum CPAdFormat
    {
        square,
        interstitial,
        native,
        unknown
    }

    public enum REQUEST_SERVER
    {
        PROD,
        PREPROD,
        UNDEFINED
    }
}
