/*
 * Holds a static delegate field, whose type takes three integers, that other code can subscribe to
 * or invoke.
 */
using Firebase.Firestore;
using Newtonsoft.Json;
using UnityEngine;

public class NFTAttributeUpdater : MonoBehaviour
{
    public static NftUpdateNeeded OnNftUpdateNeeded;
    public delegate void NftUpdateNeeded(int s, int a, int c);
}
