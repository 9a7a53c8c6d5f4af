/*
 * Order slot that shows its state by enabling its two sprite renderers, leaving its own GameObject
 * active.
 */
using UnityEngine;

public class OrderPrefab : MonoBehaviour {

    [SerializeField]public SpriteRenderer ready;
    [SerializeField]private SpriteRenderer active;

    public bool Active {
        get { return active.enabled; }
        set{ active.enabled  = value; }
    }

    public bool Ready {
        get { return ready.enabled; }
        set{ ready.enabled  = value; }
    }
}
