/*
 * While enabled, shows infoCanvasItems and calls HideDimm(1.5) with an empty callback; disabling
 * hides them again.
 */
using UnityEngine;

public class InfoController : MonoBehaviour
{
    public GameObject infoCanvasItems;

    private void OnEnable()
    {
        infoCanvasItems.SetActive(true);
        MainController.i.HideDimm(1.5f, () => { });
    }

    private void OnDisable()
    {
        infoCanvasItems.SetActive(false);
    }
}
