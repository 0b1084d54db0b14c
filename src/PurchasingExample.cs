/*
 * Empty subclass that adds nothing and inherits all of PurchasingEngine's behaviour.
 */
using NetworkManagement;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PurchasingExample : PurchasingEngine
{
}
