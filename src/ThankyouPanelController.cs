/*
 * Shows or hides its own GameObject, and with it all child objects.
 */
using UnityEngine;

public class ThankyouPanelController:MonoBehaviour
{

    public void show()
    {
        this.gameObject.SetActive(true);
    }

    public void dismiss()
    {
        this.gameObject.SetActive(false);
    }


}
