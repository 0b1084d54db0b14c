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
        // The avatar belongs to the calling player; the spawn data is read
        // on the spawned object.
        PhotonNetwork.Instantiate("PlayerAvatar", pos, Quaternion.identity, 0, spawnData);
    }
}
