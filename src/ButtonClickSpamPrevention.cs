/*
 * Stops repeated clicks on a button under a CanvasGroup. Each click turns off the group's
 * interaction and raycast blocking, and an Invoke turns both back on after clickIgnoreDuration
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class ButtonClickSpamPrevention : MonoBehaviour
{
    private CanvasGroup canvasGroup;

    public float clickIgnoreDuration = 0.3f;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        // Only the first Button found on this object or its children is hooked up.
        var button = GetComponentInChildren<Button>();
        if(button != null)
        {
            button.onClick.AddListener(OnClick);
        }
    }
    private void OnEnable()
    {
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    private void OnDisable()
    {
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;

        // Cancels any pending restore; OnEnable turns interaction back on directly.
        CancelInvoke("SetInteractable");
    }

    public void OnClick()
    {
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;

        Invoke("SetInteractable", clickIgnoreDuration);
    }

	private void SetInteractable()
    {
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }
}
