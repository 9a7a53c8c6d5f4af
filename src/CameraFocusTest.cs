/*
 * Shows the TestFloatingUI menu found on the assigned ui through the shared GameCamera when
 * tapped.
 */
using UnityEngine;

public class CameraFocusTest : MonoBehaviour, IClickable
{

    [SerializeField]
    private Transform ui;

	public void OnTap(){
		GameCamera.instance.Show(ui.GetComponent<TestFloatingUI>().menu);
	}

    void Update () {
        // The Z key triggers the same path as a tap.
        if(Input.GetKeyDown(KeyCode.Z)){
            OnTap();
        }
    }
}
