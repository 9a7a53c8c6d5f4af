/*
 * MonoBehaviour that only holds the ThisObjectOnly flag and has no behaviour of its own.
 */
using UnityEngine;

public class LanguageFontSwapperException : MonoBehaviour
{
    public bool ThisObjectOnly;
}
