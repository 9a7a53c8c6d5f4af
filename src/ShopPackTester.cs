/*
 * Declares an empty Unity component with no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShopPackTester : MonoBehaviour {
}
