using Photon.Pun;
using UnityEngine;

public class AvatarLoad : MonoBehaviour
{
    public void LoadAvatar(Vector3 pos)
    {
        object[] spawnData = new object[3];
        spawnData[0] = 0;
        spawnData[1] = 0;
        spawnData[2] = true;
        // A room object belongs to the room rather than the calling player; the spawn data is read
        // on the spawned object.
        PhotonNetwork.InstantiateRoomObject("PlayerAvatar", pos, Quaternion.identity, 0, spawnData);
    }
}
