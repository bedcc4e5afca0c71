/*
 * Hit-tests pointer clicks against the link regions of a TextMeshPro text and logs when one is
 * hit. Init must run first to bind the UI camera and build the text mesh.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(TextMeshProUGUI))]
public class ChatLogClick : MonoBehaviour, IPointerClickHandler
{
    [SerializeField] TextMeshProUGUI txtClick;
    [SerializeField] Canvas canvasUI;
    [SerializeField] UnityEngine.Camera cameraUI;
    #region Click EventHandle
    public void Init(Canvas canvasui, UnityEngine.Camera cameraui)
    {
        canvasUI = canvasui;
        cameraUI = cameraui;
        // Builds textInfo now, so link lookups work straight away.
        txtClick = GetComponent<TextMeshProUGUI>();
        txtClick.ForceMeshUpdate();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Gives -1 when the pointer is over no link.
        var index = TMP_TextUtilities.FindIntersectingLink(txtClick, Input.mousePosition, cameraUI);
        if (index != -1)
        {
            var linkInfo = txtClick.textInfo.linkInfo[index];
            try
            {
                Debug.Log("Click");
            }
            catch
            {

            }
        }
    }
    #endregion
}
