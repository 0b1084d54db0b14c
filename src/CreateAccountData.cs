/*
 * Plain data holder for a user ID, a user name and a birthday.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

class CreateAccountData
{
    public string UserID;
    public string userName;
    public string birthDay;
}
