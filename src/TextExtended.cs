/*
 * Subclass of UI Text with no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextExtended : Text {

}
