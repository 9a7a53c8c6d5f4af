/*
 * Shows one order slot: Active toggles the whole line object, and Ready toggles its mark.
 */
using UnityEngine;

public class OrderLine : MonoBehaviour {

    [SerializeField] private GameObject mark;

    public bool Active {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public bool Ready {
        get { return mark.activeSelf; }
        set { mark.SetActive(value); }
    }

}
