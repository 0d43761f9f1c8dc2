/*
 * Stand-in for Photon PUN, the game's networking, written for SquadKits to run outside the game:
 * which client owns an object. There is one client here; the host may say it owns nobody.
 */
using UnityEngine;

namespace Photon.Pun
{
    public class PhotonView : MonoBehaviour
    {
        public bool IsMine { get; set; } = true;
    }
}
