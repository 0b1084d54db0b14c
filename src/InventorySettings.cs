/*
 * Maps an inventory table name and its stat values to a Firestore document; [FirestoreData] lets
 * the SDK convert documents to and from this class.
 */
using Firebase.Firestore;

[FirestoreData]
public class InventorySettings
{
    /// <summary>
    /// Each attributed property maps to a document field of the same name, so casing such as
    /// stamina and luck must match the stored fields.
    /// </summary>
    [FirestorePropertyAttribute]
    public string TableName
    {
        get;
        set;
    }
    
    [FirestorePropertyAttribute]
    public int stamina
    {
        get;
        set;
    }
    
    [FirestorePropertyAttribute]
    public int Accuracy
    {
        get;
        set;
    }
    
    [FirestorePropertyAttribute]
    public int Control
    {
        get;
        set;
    }
    
    [FirestorePropertyAttribute]
    public int Consistency
    {
        get;
        set;
    }
    [FirestorePropertyAttribute]
    public int luck
    {
        get;
        set;
    }
}
